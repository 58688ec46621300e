/*
 * Tests the laser turret, whose beams spin until one lines up with an entity of the other team,
 * hold, fire about half a tick later and then spin again. Turret spawns one and keeps its beam
 * child, and Angle reads that child's z rotation. Dummy makes a bare combat entity with a collider
 * on a given team to check who a firing hurts.
 */
using Headless;
using UnityEngine;
using Xunit;

public class TurretTests : MonsterTest
{
    Transform beam;

    LaserTurret Turret()
    {
        var t = Spawn(Scene.Turret, 0, 0);
        // Child 2 of the turret is the beam transform.
        beam = t.transform.GetChild(2);
        return t;
    }

    float Angle => beam.eulerAngles.z;

    CombatEntity Dummy(CombatEntity.CombatTeam team, Vector3 at)
    {
        var e = new GameObject("Dummy").AddComponent<CombatEntity>();
        e.gameObject.AddComponent<CircleCollider2D>();
        e.transform.position = at;
        e.Team = team;
        return e;
    }

    [Fact]
    public void BeamsSpinStopOnAnEnemyAndFireHalfATickLater()
    {
        Turret();
        // The player is 4 units out, 45° from the beam's starting direction.
        Scene.Player.transform.position = Quaternion.Euler(0, 0, 45) * beam.up * 4f;
        Host.Run(0.2f);
        float a;
        int frames = 0;
        // Steps until the angle stops changing, up to 200 frames. At least 5 frames shows the
        // beams really spun first.
        do { a = Angle; Host.Step(); frames++; } while (a != Angle && frames < 200);
        Assert.InRange(frames, 5, 199);
        // Taking the angle modulo 90 lets any beam at a right angle to beam.up count; within 25°
        // of a line counts as aimed.
        float off = Vector2.Angle(beam.up, Scene.Player.transform.position) % 90f;
        Assert.True(off < 25f || off > 65f, $"{off}");
        // 0.44 s later the beams still hold and have not fired; the hit comes within the next 0.1
        // s.
        Host.Run(0.44f);
        Assert.Equal(a, Angle);
        Assert.Equal(5, Scene.Player.CurrentHP);
        Host.Run(0.1f);
        Assert.Equal(4, Scene.Player.CurrentHP);
        Host.Run(0.5f);
        Assert.NotEqual(a, Angle);
    }

    [Fact]
    public void BeamsHurtEveryoneOfTheOtherTeamOnTheirLinesAndHoldWhilePaused()
    {
        Turret();
        Scene.Player.transform.position = beam.up * 4f;
        // The foe is opposite the player on the beam's line, and the ally is on the perpendicular
        // line.
        var foe = Dummy(CombatEntity.CombatTeam.Player, beam.up * -4f);
        var ally = Dummy(CombatEntity.CombatTeam.Enemy, beam.right * 4f);
        var onTwo = Dummy(CombatEntity.CombatTeam.Player, (beam.up + beam.right) * 1.2f);
        Host.Run(0.2f);
        // The 1 s pause does not count towards firing: 0.6 s of play passes without damage, and
        // the hit lands by 0.8 s.
        GameManager.Pause(this);
        Host.Run(1f);
        GameManager.Unpause(this);
        Host.Run(0.4f);
        Assert.Equal(5, Scene.Player.CurrentHP);
        Assert.Equal(100, foe.CurrentHP);
        Host.Run(0.2f);
        Assert.Equal(4, Scene.Player.CurrentHP);
        Assert.Equal(99, foe.CurrentHP);
        // This entity is hit once per firing, taking 1 damage. The same-team ally is untouched.
        Assert.Equal(99, onTwo.CurrentHP);
        Assert.Equal(100, ally.CurrentHP);
    }
}
