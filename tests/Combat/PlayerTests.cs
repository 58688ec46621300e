/*
 * Drives TwinstickPlayer through simulated keyboard, mouse, stick and trigger input, then checks
 * its velocity, aim, dash, firing, reaction to damage and weapon swap. Vel steps one frame before
 * reading the body's velocity. Dash releases Space and then presses it on separate frames, so each
 * call is a fresh press.
 */
using static Headless.Host;
using static Headless.SimInput;
using InControl;
using UnityEngine;
using Xunit;

public class PlayerTests : CombatTest
{
    void Vel(float x, float y) { Step(); Assert.Equal(new Vector2(x, y), P.PhysicsBody.velocity); }
    void Dash() { Release(Key.Space); Step(); Press(Key.Space); Step(); }

    [Fact]
    public void MovesSlowerWhileFiringPlusKnockback()
    {
        Play();
        // Every input source gives speed 5 along its axis. Holding fire halves that to 2.5, and
        // knockback alone sets the velocity and then decays to under 0.1 within half a second.
        Press(Key.D); Vel(5, 0);
        ReleaseAll(); Press(Key.UpArrow); Vel(0, 5);
        ReleaseAll(); SetLeftStick(Vector2.left); Vel(-5, 0);
        ReleaseAll(); SetControl(InputControlType.DPadDown, 1); Vel(0, -5);
        Press(Mouse.LeftButton); Vel(0, -2.5f);
        ReleaseAll(); P.AddKnockback(new Vector2(3, 0)); Vel(3, 0);
        Run(0.5f);
        Assert.True(P.PhysicsBody.velocity.magnitude < 0.1f);
    }

    [Fact]
    public void AimsByStickPastDeadZoneOrMouse()
    {
        Play();
        SetRightStick(new Vector2(0.15f, 0)); Run(0.3f);
        // A 0.15 push on the stick is ignored, so aim keeps its default of straight up.
        Assert.Equal(Vector2.up, P.Aim);
        SetRightStick(Vector2.right); Step();
        // Aim turns toward the stick over time: one frame after pointing right it is still mostly
        // up, and after 0.5 s it is level with the reticle matching.
        Assert.True(P.Aim.y > 0.5f);
        Run(0.5f);
        Assert.Equal(0f, P.Aim.y, 2);
        Assert.Equal(0f, Vector3.Angle(P.Aim, P.Reticle.up), 1);
        MousePosition = new Vector3(Screen.width / 2f, Screen.height); Run(0.04f);
        Assert.Equal(0f, P.Aim.x, 3);
        // Mouse aim is not a unit vector. A cursor at the top centre of the screen gives x 0 and y
        // 10·tan(π/6), about 5.774.
        Assert.Equal(10 * System.Math.Tan(System.Math.PI / 6), P.Aim.y, 3);
    }

    [Fact]
    public void AimAssistOnlyToEnemyInCastAndAngle()
    {
        Play();
        // None of these pulls aim off the right. The first is just behind the player, the second
        // lies far outside the aim angle, and the third shares the player's team.
        Foe(-0.8f, 0); Foe(3, 7); Foe(4, -1.5f, P.Team);
        SetRightStick(Vector2.right); Run(0.5f);
        Assert.Equal(0f, P.Aim.y, 2);
        Foe(4, 1.5f); Run(0.5f);
        // An enemy at (4,1.5), about 20.6° above the stick direction, draws aim to its angle, to
        // the nearest degree.
        Assert.Equal(Vector2.Angle(Vector2.right, new Vector2(4, 1.5f)), Vector2.Angle(Vector2.right, P.Aim), 0);
    }

    [Fact]
    public void DashesUnhurtThroughEnemiesThenCoolsDown()
    {
        Play();
        int p = LayerMask.NameToLayer("Player"), e = LayerMask.NameToLayer("Enemy");
        // A dash needs a move direction, so D is held before Space. The velocity becomes DashSpeed
        // on x, and the Player layer ignores the Enemy and Projectiles layers.
        Press(Key.D); Press(Key.Space); Step();
        Vel(P.DashSpeed, 0);
        Assert.True(Physics2D.GetIgnoreLayerCollision(p, e) && Physics2D.GetIgnoreLayerCollision(p, LayerMask.NameToLayer("Projectiles")));
        P.Damage(1, Foe(3, 0));
        // Damage during a dash is ignored, so HP stays at its starting 5.
        Assert.Equal(5, P.CurrentHP);
        Run(0.5f);
        Assert.False(P.IsDashing || Physics2D.GetIgnoreLayerCollision(p, e));
        // By 0.5 s the dash has ended and collisions are restored. A dash straight away fails on
        // cooldown, and one after a further 0.5 s succeeds.
        Dash();
        Assert.False(P.IsDashing);
        Run(0.5f); Dash();
        Assert.True(P.IsDashing);
    }

    [Fact]
    public void NoDashUnlessAllowedAndMoving()
    {
        Play();
        Dash();
        Assert.False(P.IsDashing);
        // Standing still blocks a dash, and so does DashAllowed being false even while moving.
        Press(Key.D); P.DashAllowed = false; Dash();
        Assert.False(P.IsDashing);
        P.DashAllowed = true; Dash();
        Assert.True(P.IsDashing);
    }

    [Fact]
    public void FiresWhileHeldDashReleases()
    {
        Play();
        Press(Mouse.LeftButton); Step();
        // One press gives one shot, and 0.4 s after release no projectiles remain.
        Assert.Single(Shots);
        Release(Mouse.LeftButton); Run(0.4f);
        Assert.Empty(Shots);
        P.SetWeapon(Scene.Laser);
        var laser = (LaserWeapon)P.Weapon;
        SetControl(InputControlType.RightTrigger, 1); Press(Key.D); Run(0.2f);
        // With the laser held on the right trigger while moving, its indicator fades in. Starting
        // a dash sets it back to fully transparent.
        Assert.True(laser.LeftIndicator.color.a > 0f);
        Press(Key.Space); Step();
        Assert.Equal(0f, laser.LeftIndicator.color.a);
    }

    [Fact]
    public void HitShakesDeathEndsRound()
    {
        Play();
        var cam = Camera.main.transform.position;
        var foe = Foe(3, 0);
        P.Damage(1, foe); Step();
        // One point of damage leaves the player alive but changes its scale and moves the camera.
        // The remaining 4 take HP from 5 to 0, which deactivates the player and slows time.
        Assert.NotEqual(Vector3.one, P.transform.localScale);
        Assert.NotEqual(cam, Camera.main.transform.position);
        P.Damage(4, foe); Step();
        Assert.False(P.gameObject.activeSelf);
        Assert.True(Time.timeScale < 1f);
    }

    [Fact]
    public void SetWeaponReplacesWeapon()
    {
        Play();
        var old = P.Weapon;
        // After a step the old weapon is destroyed, and the new one is the first child of
        // WeaponParent with the player as its owner.
        P.SetWeapon(Scene.Shotgun); Step();
        Assert.False(old);
        Assert.IsType<Shotgun>(P.Weapon);
        Assert.Same(P.Weapon.transform, P.WeaponParent.GetChild(0));
        Assert.Same(P, P.Weapon.Owner);
    }
}
