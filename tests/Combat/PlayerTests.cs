using Headless;
using InControl;
using UnityEngine;
using Xunit;

public class PlayerTests : CombatTest
{
    void Vel(float x, float y) { Host.Step(); Assert.Equal(new Vector2(x, y), P.PhysicsBody.velocity); }
    void Dash() { SimInput.Release(Key.Space); Host.Step(); SimInput.Press(Key.Space); Host.Step(); }

    [Fact]
    public void MovesByKeysStickAndDPadSlowerWhileFiringPlusKnockback()
    {
        Play();
        SimInput.Press(Key.D); Vel(5, 0);
        SimInput.ReleaseAll(); SimInput.Press(Key.UpArrow); Vel(0, 5);
        SimInput.ReleaseAll(); SimInput.ConnectController(InputDeviceStyle.XboxOne);
        SimInput.SetLeftStick(Vector2.left); Vel(-5, 0);
        SimInput.ReleaseAll(); SimInput.SetControl(InputControlType.DPadDown, 1); Vel(0, -5);
        SimInput.Press(Mouse.LeftButton); Vel(0, -2.5f);
        SimInput.ReleaseAll(); P.AddKnockback(new Vector2(3, 0)); Vel(3, 0);
        Host.Run(0.5f);
        Assert.True(P.PhysicsBody.velocity.magnitude < 0.1f);
    }

    [Fact]
    public void AimsByRightStickPastDeadZoneSmoothlyOrByMouseReticleFollows()
    {
        Play();
        SimInput.ConnectController(InputDeviceStyle.XboxOne);
        SimInput.SetRightStick(new Vector2(0.15f, 0)); Host.Run(0.3f);
        Assert.Equal(Vector2.up, P.Aim);
        SimInput.SetRightStick(Vector2.right); Host.Step();
        Assert.True(P.Aim.y > 0.5f);
        Host.Run(0.5f);
        Assert.Equal(0f, P.Aim.y, 2);
        Assert.Equal(0f, Vector3.Angle(P.Aim, P.Reticle.up), 1);
        SimInput.MousePosition = new Vector3(Screen.width / 2f, Screen.height); Host.Run(0.04f);
        Assert.Equal(0f, P.Aim.x, 3);
        Assert.Equal(10 * System.Math.Tan(System.Math.PI / 6), P.Aim.y, 3);
    }

    [Fact]
    public void AimAssistTurnsOnlyToAnEnemyInTheCastAndAngle()
    {
        Play();
        Foe(-0.8f, 0); Foe(3, 7); Foe(4, -1.5f, CombatEntity.CombatTeam.Player);
        SimInput.ConnectController(InputDeviceStyle.XboxOne);
        SimInput.SetRightStick(Vector2.right); Host.Run(0.5f);
        Assert.Equal(0f, P.Aim.y, 2);
        Foe(4, 1.5f); Host.Run(0.5f);
        Assert.Equal(Vector2.Angle(Vector2.right, new Vector2(4, 1.5f)), Vector2.Angle(Vector2.right, P.Aim), 0);
    }

    [Fact]
    public void DashesAlongMoveUnhurtThroughEnemiesThenCoolsDown()
    {
        Play();
        int p = LayerMask.NameToLayer("Player"), e = LayerMask.NameToLayer("Enemy");
        SimInput.Press(Key.D); SimInput.Press(Key.Space); Host.Step();
        Assert.True(P.IsDashing);
        Vel(P.DashSpeed, 0);
        Assert.True(Physics2D.GetIgnoreLayerCollision(p, e) && Physics2D.GetIgnoreLayerCollision(p, LayerMask.NameToLayer("Projectiles")));
        P.Damage(1, Foe(3, 0));
        Assert.Equal(5, P.CurrentHP);
        Host.Run(0.5f);
        Assert.False(P.IsDashing || Physics2D.GetIgnoreLayerCollision(p, e));
        Dash();
        Assert.False(P.IsDashing);
        Host.Run(0.5f); Dash();
        Assert.True(P.IsDashing);
    }

    [Fact]
    public void NoDashUnlessAllowedAndMovingAndStandingStillSpendsNoCooldown()
    {
        Play();
        Dash();
        Assert.False(P.IsDashing);
        SimInput.Press(Key.D); P.DashAllowed = false; Dash();
        Assert.False(P.IsDashing);
        P.DashAllowed = true; Dash();
        Assert.True(P.IsDashing);
    }

    [Fact]
    public void FiresOnPressRepeatsWhileHeldStopsOnReleaseAndDashReleases()
    {
        Play();
        SimInput.Press(Mouse.LeftButton); Host.Step();
        Assert.Single(Shots);
        Host.Run(0.3f);
        Assert.Equal(2, Shots.Count);
        SimInput.Release(Mouse.LeftButton); Host.Run(0.4f);
        Assert.Empty(Shots);
        P.SetWeapon(Scene.Laser);
        var laser = (LaserWeapon)P.Weapon;
        SimInput.ConnectController(InputDeviceStyle.XboxOne);
        SimInput.SetControl(InputControlType.RightTrigger, 1); SimInput.Press(Key.D); Host.Run(0.2f);
        Assert.True(laser.LeftIndicator.color.a > 0f);
        SimInput.Press(Key.Space); Host.Step();
        Assert.Equal(0f, laser.LeftIndicator.color.a);
    }

    [Fact]
    public void HitShakesPlayerAndCameraDeathEndsRound()
    {
        Play();
        var cam = Camera.main.transform.position;
        var foe = Foe(3, 0);
        P.Damage(1, foe); Host.Step();
        Assert.NotEqual(Vector3.one, P.transform.localScale);
        Assert.NotEqual(cam, Camera.main.transform.position);
        P.Damage(4, foe); Host.Step();
        Assert.False(P.gameObject.activeSelf);
        Assert.True(Time.timeScale < 1f);
    }

    [Fact]
    public void SetWeaponReplacesWeaponUnderWeaponParent()
    {
        Play();
        var old = P.Weapon;
        P.SetWeapon(Scene.Shotgun); Host.Step();
        Assert.False(old);
        Assert.IsType<Shotgun>(P.Weapon);
        Assert.Same(P.Weapon.transform, P.WeaponParent.GetChild(0));
        Assert.Equal(1, P.WeaponParent.childCount);
        Assert.Same(P, P.Weapon.Owner);
    }
}
