/*
 * Tests monster behaviour driven by the monster manager's shared tick. The MonsterTest helpers do
 * the following: Spawn trims the manager's weighted list to one template, caps the wave, presses
 * play and places the first monster. V reads a body's velocity, and Near compares vectors within
 * 0.01. Shots finds homing bullets overlapping a monster and checks which way they face. Around
 * gives n evenly spaced directions starting at +x. Facts step the host in one-second frames and
 * check velocities and shots after each one.
 */
using System.Linq;
using Headless;
using UnityEngine;
using Xunit;

public abstract class MonsterTest : SceneTest
{
    /// <summary>The manager's first wave, with only this template to pick; then the round starts.</summary>
    protected T Spawn<T>(T template, float x, float y, int count = 1) where T : Monster
    {
        // The scene's list is changed in place, so only entries whose monster is the template
        // stay.
        Scene.Monsters.MonsterPrefabs.RemoveAll(w => w.monster != template);
        Scene.Monsters.MaxMonsters = count;
        PressPlay();
        // Only the first monster is moved; any others stay at their spawn points.
        var m = (T)Scene.Monsters.AllMonsters[0];
        m.transform.position = new Vector3(x, y);
        return m;
    }

    protected static Vector2 V(Monster m) => m.GetComponent<Rigidbody2D>().velocity;

    protected static void Near(Vector2 expected, Vector2 actual) =>
        Assert.True(Vector2.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

    /// <summary>The bullets still on the monster, fired this frame, point along these directions.</summary>
    protected static void Shots(Monster m, params Vector2[] dirs)
    {
        // A zero-radius, zero-distance cast collects the colliders at the monster's position. Each
        // bullet's direction is its transform.up.
        var ups = Physics2D.CircleCastAll(m.transform.position, 0f, Vector2.up, 0f)
            .Select(h => h.collider.GetComponent<HomingBullet>()).Where(b => b != null).Select(b => (Vector2)b.transform.up).ToList();
        // The count must match exactly, so an extra or missing bullet fails. Each expected
        // direction is normalised before matching.
        Assert.Equal(dirs.Length, ups.Count);
        foreach (var d in dirs) Assert.Contains(ups, u => Vector2.Distance(u, d.normalized) < 0.01f);
    }

    /// <summary>
    /// For example, n = 4 gives right, up, left and down.
    /// </summary>
    protected static Vector2[] Around(int n) => Enumerable.Range(0, n).Select(k => (Vector2)(Quaternion.Euler(0, 0, k * 360f / n) * Vector3.right)).ToArray();
}

public class MonsterTests : MonsterTest
{
    [Fact]
    public void ShooterRunsItsActionsInTurnOnTheSharedTick()
    {
        var m = Spawn(Scene.Shooter, 6, 0);
        var p = Scene.Player.transform;
        Host.Step(1f); // each 1 s frame is one tick; tick 1 finds it growing
        Host.Step(1f); // tick 2 runs Actions[2], Wander
        // Wander moves at speed 1.5.
        Assert.Equal(1.5f, V(m).magnitude, 3);
        Host.Step(1f);
        Near(Vector2.zero, V(m));
        // A four-way ring. The 0.1 s run that follows lets the bullets leave, so the next tick's
        // check sees only new shots.
        Shots(m, Around(4));
        Host.Run(0.1f); // the bullets leave
        Host.Step(1f);
        Shots(m);
        Host.Step(1f);
        // An eight-way ring, then a move towards the player at 1.5, then a stop with one shot
        // aimed at the player.
        Shots(m, Around(8));
        Host.Step(1f);
        Near((p.position - m.transform.position).normalized * 1.5f, V(m));
        Host.Step(1f);
        Near(Vector2.zero, V(m));
        Shots(m, p.position - m.transform.position);
    }

    [Fact]
    public void SpawningMonsterSkipsItsTicksUntilGrownUnlessHit()
    {
        Spawn(Scene.Chaser, 0, 0, 2);
        // A 0.5 s tick makes the 0.52 s run cover one tick of wave 2.
        Scene.Monsters.TickTime = 0.5f;
        Scene.Monsters.AllMonsters.ToList().ForEach(m => m.Kill());
        Host.Step(); // wave 2's first tick
        var (a, b) = (Scene.Monsters.AllMonsters[0], Scene.Monsters.AllMonsters[1]);
        a.transform.position = new Vector3(4, 0);
        b.transform.position = new Vector3(-4, 0);
        // Only b is hit while growing, so after one tick b chases towards the origin at speed 2
        // while a stays still.
        b.Damage(1, Scene.Player);
        Host.Run(0.52f);
        Near(Vector2.zero, V(a));
        Near(new Vector2(2, 0), V(b));
        // By the later tick a has grown and chases at speed 2.
        Host.Run(0.6f);
        Near(new Vector2(-2, 0), V(a));
    }

    [Fact]
    public void WanderTurnsBackFromAWallOrEntityAheadButNotFromItself()
    {
        Scene.Shooter.Actions.Clear();
        Scene.Shooter.Actions.Add(Monster.Action.Wander);
        var m = Spawn(Scene.Shooter, 0, 3);
        Host.Step(1f);
        int seed = 0;
        Vector2 d;
        // Finds the first seed whose random unit direction points mostly along +x. Tick re-seeds
        // with it before each step so each tick sees the same random state.
        do { Random.InitState(++seed); d = Random.insideUnitCircle.normalized; } while (d.x < 0.9f);
        void Tick(Vector2 expected) { Random.InitState(seed); Host.Step(1f); Near(expected * 1.5f, V(m)); }

        Tick(d);
        // The player is 3.5 units ahead along d, so Wander turns to -d.
        Scene.Player.transform.position = m.transform.position + (Vector3)(d * 3.5f);
        Tick(-d);
        // At x = 9 the right wall is close: the arena's half width is about 10.26, from
        // ArenaTests. That turns the monster back too, while the first tick shows it ignores its
        // own collider.
        m.transform.position = new Vector3(9, 3);
        Tick(-d);
        // MoveAway heads directly away from the player at speed 1.5.
        m.Actions[0] = Monster.Action.MoveAway;
        Host.Step(1f);
        Near((m.transform.position - Scene.Player.transform.position).normalized * 1.5f, V(m));
    }

    [Fact]
    public void ChaserThatTouchesThePlayerHurtsItAndDies()
    {
        var c = Spawn(Scene.Chaser, 3, 0);
        Host.Step(1f);
        Host.Step(1f);
        // The chaser at x = 3 moves towards the player at speed 2.
        Near(new Vector2(-2, 0), V(c));
        Host.Step(1f);
        Assert.Equal(4, Scene.Player.CurrentHP);
        // Touching the player takes it to 4 HP and destroys the chaser, which compares equal to
        // null.
        Assert.True(c == null);
    }

    ChargingMonster Signalled()
    {
        var c = Spawn(Scene.Charger, 8, 0);
        Host.Step(1f);
        Host.Step(1f);
        c.transform.position = new Vector3(4, 0);
        Host.Step(1f);
        // Within range at x = 4 the charger shrinks to half scale and stops.
        Assert.Equal(0.5f, c.ShrinkTransform.localScale.x, 3);
        Near(Vector2.zero, V(c));
        return c;
    }

    [Fact]
    public void ChargerInRangeShrinksAndStopsThenLunges()
    {
        var c = Signalled();
        // On the next tick it is full size again and lunges at speed 8.
        Host.Step(1f);
        Assert.Equal(1f, c.ShrinkTransform.localScale.x, 3);
        Near(new Vector2(-8, 0), V(c));
    }

    [Fact]
    public void ChargerOutOfRangeResetsItsSignalAndRegrows()
    {
        var c = Signalled();
        // Moved out of range, the charger regrows and walks at speed 2 instead of lunging.
        c.transform.position = new Vector3(9, 0);
        Host.Step(1f);
        Assert.Equal(1f, c.ShrinkTransform.localScale.x, 3);
        Near(new Vector2(-2, 0), V(c));
    }
}
