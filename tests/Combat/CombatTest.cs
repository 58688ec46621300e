/*
 * Shared base for the combat tests. Probe is a CombatEntity whose damageability the test sets and
 * whose heals it records. Foe places a Probe with full HP, a body and a collider at a point. Play
 * starts a round with no monsters and a simulated controller, so tests then drive time through
 * Host.
 */
using System.Collections.Generic;
using System.Reflection;
using Headless;
using IxviRen;
using UnityEngine;

public class Probe : CombatEntity
{
    public bool Hurtable = true;
    public int Healed;
    public override bool CanDamage() => Hurtable;
    protected override void OnHeal(int amount) => Healed += amount;
}

public abstract class CombatTest : SceneTest
{
    protected TwinstickPlayer P => Scene.Player;
    /// <summary>
    /// Reads ClearableProjectile's private static AllProjectiles list by reflection, so tests see
    /// the live projectiles. If that field is renamed, GetField returns null and this throws.
    /// </summary>
    protected static List<ClearableProjectile> Shots => (List<ClearableProjectile>)typeof(ClearableProjectile)
        .GetField("AllProjectiles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>A round with no monsters and a controller, a second in.</summary>
    protected void Play(WeaponBase weapon = null)
    {
        Scene.Monsters.MaxMonsters = 0;
        SimInput.ConnectController(InControl.InputDeviceStyle.XboxOne);
        PressPlay();
        if (weapon) P.SetWeapon(weapon);
        Host.Run(0.2f);
    }

    protected static Probe Foe(float x, float y, CombatEntity.CombatTeam team = CombatEntity.CombatTeam.Enemy)
    {
        var e = new GameObject("Foe").AddComponent<Probe>();
        e.gameObject.layer = LayerMask.NameToLayer("Enemy");
        e.Team = team;
        e.CurrentHP = e.MaxHP;
        e.gameObject.AddComponent<Rigidbody2D>();
        e.gameObject.AddComponent<CircleCollider2D>();
        e.transform.position = new Vector3(x, y);
        return e;
    }
}
