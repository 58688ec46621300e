/*
 * Fires each weapon, either directly or through simulated input. Checks projectiles, cooldowns,
 * knockback, the laser's charge and damage, the boomerang's return, and the movers, spin and timed
 * destruction that projectiles carry. Projectiles are counted through Shots and foes are Probes
 * with 100 HP, so expected HP values count down from 100.
 */
using System.Linq;
using static Headless.Host;
using static Headless.SimInput;
using InControl;
using IxviRen;
using UnityEngine;
using Xunit;

public class WeaponTests : CombatTest
{
    [Fact]
    public void BlasterShootsPerCooldown()
    {
        Play();
        var gun = (BasicShooter)P.Weapon;
        gun.CameraShake = true; P.Aim = Vector2.right;
        var cam = Camera.main.transform.position;
        gun.FirePressed(); gun.FirePressed();
        // Two presses in the same frame give one shot because of the cooldown. 0.24 s later a
        // third press fires again.
        var s = Assert.Single(Shots);
        Run(0.04f);
        // The bullet flies along Aim, so its up turns to the right, and CameraShake moves the
        // camera.
        Assert.True(s.transform.position.x > 0f && s.transform.up == Vector3.right);
        Assert.NotEqual(cam, Camera.main.transform.position);
        Run(0.2f); gun.FirePressed();
        Assert.Equal(2, Shots.Count);
    }

    [Fact]
    public void ShotgunSpreadsKnocksOnlyPlayerBack()
    {
        Play(Scene.Shotgun);
        P.Aim = Vector2.right;
        P.Weapon.FirePressed(); P.Weapon.FirePressed();
        // Aiming right is z 270 in these angles. The three pellets sit 15° apart at 255, 270 and
        // 285, and the second press in the frame adds none.
        Assert.Equal(new[] { 255, 270, 285 }, Shots.Select(s => Mathf.RoundToInt(s.transform.eulerAngles.z)).OrderBy(a => a));
        // Firing pushes the player back opposite the aim with force 10. A shotgun owned by a foe
        // fires without changing the player's knockback.
        Assert.Equal(new Vector2(-10, 0), P.KnockbackForce);
        var gun = Object.Instantiate(Scene.Shotgun);
        gun.Setup(Foe(0, -3));
        gun.FirePressed();
        Assert.Equal(new Vector2(-10, 0), P.KnockbackForce);
    }

    [Fact]
    public void LaserChargesThenHurtsOtherTeams()
    {
        Play(Scene.Laser);
        var laser = (LaserWeapon)P.Weapon;
        var foe = Foe(0, 4); var ally = Foe(0, 2, P.Team);
        foe.gameObject.AddComponent<BoxCollider2D>();
        Press(Mouse.LeftButton); Run(0.3f);
        // After 0.3 s of holding, the charge is part way: the left indicator is semi-transparent
        // and the right indicator is partly along x.
        Assert.InRange(laser.LeftIndicator.color.a, 0.01f, 0.99f);
        Assert.InRange(laser.RightIndicator.transform.localPosition.x, 0.01f, 1.99f);
        Run(0.3f);
        // By 0.6 s the beam has fired once. It takes 20 from the foe at (0,4) and nothing from the
        // same-team ally between them, and the indicator is cleared again.
        Assert.Equal((80, 100), (foe.CurrentHP, ally.CurrentHP));
        Assert.Equal(0f, laser.LeftIndicator.color.a);
    }

    [Fact]
    public void LaserDealerHitsOnlyOnOwnersRay()
    {
        Play();
        // Builds a trigger-circle LaserDamageDealer owned by the player at a given point.
        LaserDamageDealer Beam(float x, float y)
        {
            var d = new GameObject("Beam").AddComponent<LaserDamageDealer>();
            d.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            d.transform.position = new Vector3(x, y);
            d.Setup(P);
            return d;
        }
        var on = Beam(0, 3); var off = Beam(3, 0);
        on.SpawnOnHit = Scene.Heart.gameObject;
        var part = new GameObject("Part").AddComponent<CircleCollider2D>().transform;
        part.SetParent(Foe(0, 3.8f).transform); part.position = new Vector3(0, 5);
        Foe(3, 0.8f); Step();
        // Each dealer overlaps a foe 0.8 away. Only on, which lies on the player's upward aim,
        // hits and is destroyed, while off at (3,0) survives. One heart spawns even though the foe
        // it hit also carries a child collider.
        Assert.False(on); Assert.True(off);
        Assert.Single(HeartPickup.AllHeartPickups);
    }

    [Fact]
    public void LaserReleaseCancelsCooldownHolds()
    {
        Play(Scene.Laser);
        var foe = Foe(0, 4);
        Press(Mouse.LeftButton); Run(0.3f);
        Release(Mouse.LeftButton); Run(0.5f);
        // Releasing after 0.3 s of charge cancels the shot, so the foe keeps 100.
        Assert.Equal(100, foe.CurrentHP);
        Press(Mouse.LeftButton); Run(1.2f);
        // Holding again, a hit lands within 1.2 s, and holding on repeats it within 0.5 s more:
        // 100 to 80 to 60.
        Assert.Equal(80, foe.CurrentHP);
        Run(0.5f);
        Assert.Equal(60, foe.CurrentHP);
    }

    [Fact]
    public void BoomerangThrownRecalledCaught()
    {
        Play(Scene.Boomerang);
        P.Aim = Vector2.right;
        P.Weapon.FirePressed(); Run(0.3f);
        var b = Shots[0].transform;
        // At speed 10, 0.3 s takes the boomerang about 3 units out.
        Assert.InRange(b.position.x, 2.5f, 3.5f);
        P.Weapon.FirePressed(); Run(0.1f);
        // A second press recalls it at speed 12, and within 0.3 s more it is caught and
        // deactivated.
        Assert.Equal(12f, b.GetComponent<RigidMover>().Speed);
        Assert.True(b.position.x < 2.5f);
        Run(0.3f);
        Assert.False(b.gameObject.activeSelf);
        P.transform.position = new Vector3(20, 0); Run(0.3f);
        P.transform.position = b.position; var cam = Camera.main.transform.position; Run(0.1f);
        // With the player standing where the caught boomerang was, the camera does not move over
        // 0.1 s.
        Assert.Equal(cam, Camera.main.transform.position);
    }

    [Fact]
    public void BoomerangTurnsAtWallAndMaxDistance()
    {
        Play(Scene.Boomerang);
        var gun = (Boomerang)P.Weapon;
        // The rock at (0,2) lies between the player and the foe on the default upward aim. The
        // boomerang is still outbound at speed 10 after 0.4 s and returning at 12 by 0.7 s.
        new GameObject("Rock").AddComponent<BoxCollider2D>().transform.position = new Vector3(0, 2);
        Foe(0, 3);
        gun.FirePressed(); Run(0.4f);
        var m = Shots[0].GetComponent<RigidMover>();
        Assert.Equal(10f, m.Speed);
        Run(0.3f);
        Assert.Equal(12f, m.Speed);
        Run(1f);
        gun.MaxDistance = 3; P.Aim = Vector2.right; gun.FirePressed(); Run(0.25f);
        // m comes from the first throw and its speed changes again here, so the second throw uses
        // the same projectile. At 10, MaxDistance 3 is reached around 0.3 s, between the checks at
        // 0.25 and 0.4 s.
        Assert.Equal(10f, m.Speed);
        Run(0.15f);
        Assert.Equal(12f, m.Speed);
    }

    [Fact]
    public void MoversHomeSpinAndClear()
    {
        Play();
        var h = CombatDamageDealer.Spawn(Scene.EnemyBullet, null).transform;
        h.position = new Vector3(3, 0);
        var s = CombatDamageDealer.Spawn(Scene.Boomerang.Projectile, P).GetComponentInChildren<Spin>().transform;
        Run(0.5f);
        // After 0.5 s the enemy bullet from (3,0) has turned to a heading of about 5° and climbed
        // to y 2.2–2.5.
        Assert.Equal(5f, h.eulerAngles.z, 0);
        Assert.InRange(h.position.y, 2.2f, 2.5f);
        // The Spin child's rotation is exactly Time.time × 720° about the back axis, two full
        // turns per second.
        Assert.True(Quaternion.AngleAxis(Time.time * 720, Vector3.back) == s.rotation);
        ClearableProjectile.ClearAll(); Step();
        // ClearAll removes both projectiles by the next step.
        Assert.False(h); Assert.False(s);
    }

    [Fact]
    public void DestroyInTimeSkipsPausedTime()
    {
        Play();
        var d = CombatDamageDealer.Spawn(Scene.PlayerBullet, P).GetComponent<DestroyInTime>();
        d.SpawnOnDestroy = Scene.Heart.gameObject;
        d.transform.position = new Vector3(3, 0);
        d.GetComponent<RigidMover>().Speed = 0;
        GameManager.Pause(this);
        // The unpause sits in finally, so a throw inside Run still leaves the game unpaused.
        try { Run(3f); } finally { GameManager.Unpause(this); }
        Run(1.9f);
        // The 3 s spent paused do not count. The bullet still exists after 1.9 s of play and is
        // gone, with one heart spawned, after 2.1 s, so its lifetime falls between the two.
        Assert.True(d);
        Assert.Empty(HeartPickup.AllHeartPickups);
        Run(0.2f);
        Assert.False(d);
        Assert.Single(HeartPickup.AllHeartPickups);
    }
}
