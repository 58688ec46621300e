/*
 * Checks CombatDamageDealer and CombatEntity through the headless host. A player bullet takes 10
 * of a foe's 100 HP and is destroyed on contact. Dealers pass allies, triggers and undamageable
 * targets. Damage, heal and death events fire as counted, and a heart pickup restores one player
 * HP.
 */
using static Headless.Host;
using UnityEngine;
using Xunit;
using static CombatEntity.CombatTeam;

public class CombatTests : CombatTest
{
    [Fact]
    public void DealerHurtsAndGoes()
    {
        Play();
        var foe = Foe(3, 0); int hits = 0;
        var d = CombatDamageDealer.Spawn(Scene.PlayerBullet, P);
        d.SpawnOnHit = Scene.Heart.gameObject;
        d.HitEntity.AddListener((_, e) => hits++);
        d.transform.position = new Vector3(2, 0); d.transform.up = Vector3.right; Run(0.1f);
        // 100 minus the bullet's 10 leaves 90, and both the HitEntity listener and SpawnOnHit ran
        // once for the single contact.
        Assert.Equal((90, 1, 1), (foe.CurrentHP, hits, HeartPickup.AllHeartPickups.Count));
        Assert.False(d);
        // A dealer takes its team from the owner passed to Spawn, here the foe's Enemy team.
        Assert.Equal(Enemy, CombatDamageDealer.Spawn(Scene.PlayerBullet, foe).Team);
    }

    [Fact]
    public void DealerSkipsAndDestroyRules()
    {
        Play();
        var ally = Foe(2, 0, Player); var ghost = Foe(3, 0); var tough = Foe(4, 0); var a = Foe(5, 0); var b = Foe(6, 0);
        ghost.GetComponent<Collider2D>().isTrigger = true; tough.Hurtable = false;
        var d = CombatDamageDealer.Spawn(Scene.PlayerBullet, P);
        // With DestroyOnHitEntity off, the bullet crosses all five probes in 0.8 s. Only the
        // hurtable, solid enemies a and b lose 10 each, and the player keeps its 5.
        d.DestroyOnHitEntity = false; d.transform.up = Vector3.right; Run(0.8f);
        Assert.Equal(new[] { 5, 100, 100, 100, 90, 90 }, new[] { P.CurrentHP, ally.CurrentHP, ghost.CurrentHP, tough.CurrentHP, a.CurrentHP, b.CurrentHP });
        Assert.False(d);
        d = CombatDamageDealer.Spawn(Scene.PlayerBullet, P); int any = 0;
        // DestroyOnHitAnything off keeps this dealer alive after the one HitAnything event counted
        // in any.
        d.DestroyOnHitAnything = false; d.HitAnything.AddListener((_, c) => any++); Run(0.8f);
        Assert.True(d); Assert.Equal(1, any);
        d = CombatDamageDealer.Spawn(Scene.EnemyBullet, null);
        // An ownerless enemy bullet from (0,-2) passes the Enemy-team probe at (0,-1) untouched
        // and takes the player from 5 to 4.
        d.transform.position = new Vector3(0, -2); var c = Foe(0, -1); Run(0.4f);
        Assert.Equal((4, 100), (P.CurrentHP, c.CurrentHP));
    }

    [Fact]
    public void DamageThenDiesOnce()
    {
        var e = Foe(3, 0); int hurt = 0, died = 0;
        e.HitSFX = P.HitSFX; e.SpawnOnDeath = Scene.Heart.gameObject;
        e.OnDamage.AddListener(_ => hurt++); e.OnDie.AddListener(_ => died++);
        e.Damage(60, P);
        // 60 of 100 leaves 40. OnDamage fires and OnDie does not.
        Assert.Equal((40, 1, 0), (e.CurrentHP, hurt, died));
        Assert.Same(P.HitSFX, Object.FindObjectOfType<AudioSource>().clip);
        e.Damage(60, P); e.Damage(10, P);
        // The second 60 drops HP to -20 and fires OnDie and the heart spawn once. The further 10
        // changes neither HP nor the hurt count.
        Assert.Equal((-20, 2, 1, 1), (e.CurrentHP, hurt, died, HeartPickup.AllHeartPickups.Count));
        // The dead entity is gone only after one more step.
        Step();
        Assert.False(e);
    }

    [Fact]
    public void DamageRulesHealAndKill()
    {
        var e = Foe(3, 0); int died = 0, healed = 0;
        e.SpawnOnDeath = Scene.Heart.gameObject;
        e.OnDie.AddListener(_ => died++); e.OnHealed.AddListener(_ => healed++);
        // Damage from another Enemy-team probe is ignored, as is damage while CanDamage returns
        // false.
        e.Damage(30, Foe(0, 3));
        e.Hurtable = false; e.Damage(30, P);
        Assert.Equal(100, e.CurrentHP);
        e.Hurtable = true; e.Damage(30, P); e.Heal(50, P);
        // After 30 damage leaves 70, the 50 heal is cut to the 30 missing, so OnHeal receives 30
        // and HP is back at 100.
        Assert.Equal((100, 30, 1), (e.CurrentHP, e.Healed, healed));
        e.Damage(100, P); e.Hurtable = false; e.Kill();
        // Damage to exactly 0 counts as a death. Kill then fires OnDie a second time despite
        // CanDamage being false, but no second heart appears.
        Assert.Equal((0, 2, 1), (e.CurrentHP, died, HeartPickup.AllHeartPickups.Count));
    }

    [Fact]
    public void HeartHealsPlayer()
    {
        Play(); P.CurrentHP = 3;
        var h = Object.Instantiate(Scene.Heart, Vector3.zero, Quaternion.identity); Step();
        // Three HP plus the heart's one gives 4, and the pickup is consumed within the single
        // step.
        Assert.Equal(4, P.CurrentHP);
        Assert.False(h);
    }
}
