using System.Linq;
using Headless;
using InControl;
using UnityEngine;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class PauseTests : SceneTest
{
    System.TimeSpan Clock => ((System.Diagnostics.Stopwatch)typeof(GameManager).GetField("stopwatch", BF.NonPublic | BF.Instance).GetValue(Scene.Game)).Elapsed;

    void Play()
    {
        Host.Step();
        Scene.Game.StartGame();
        Host.Run(0.1f);
    }

    static void Tap(Key key)
    {
        SimInput.Press(key);
        Host.Step();
        SimInput.Release(key);
    }

    [Fact]
    public void PauseFreezesPlay()
    {
        Play();
        var shot = Object.Instantiate(Scene.PlayerBullet);
        var bodies = Scene.Monsters.AllMonsters.Select(m => m.GetComponent<Rigidbody2D>()).Append(shot.GetComponent<Rigidbody2D>()).ToList();
        GameManager.Pause(this);
        try
        {
            SimInput.Press(Key.D);
            Host.Step();
            var before = bodies.Select(b => (b.transform.position, b.velocity)).ToList();
            Host.Run(2.5f);
            Assert.Equal(before, bodies.Select(b => (b.transform.position, b.velocity)));
            Assert.True(shot != null);
            Assert.Equal(Vector2.zero, Scene.Player.PhysicsBody.velocity);
            Assert.True(Cursor.visible);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }
        finally { GameManager.Unpause(this); }
        Host.Step();
        Assert.True(Scene.Player.PhysicsBody.velocity.x > 0f);
    }

    [Fact]
    public void PauseCountsOwnersAndStopsClock()
    {
        Play();
        GameManager.Pause(this);
        GameManager.Pause(this);
        try
        {
            Host.Step();
            var t = Clock;
            System.Threading.Thread.Sleep(30);
            Host.Step();
            Assert.Equal(t, Clock);
            GameManager.Unpause(this);
            Assert.True(GameManager.IsPaused);
        }
        finally { GameManager.Unpause(this); GameManager.Unpause(this); }
        Assert.False(GameManager.IsPaused);
        Host.Step();
        var u = Clock;
        System.Threading.Thread.Sleep(30);
        Assert.True(Clock > u);
    }

    [Fact]
    public void MenuOrFocusLossOpensMenu()
    {
        Play();
        GameManager.Pause(this);
        try
        {
            Tap(Key.Escape);
            Host.Focus(false);
            Host.Step();
            Assert.Equal(0, Scene.UI.StackCount());
        }
        finally { GameManager.Unpause(this); }
        Tap(Key.Escape);
        Assert.Equal(UIManager.Screen.MenuMain, Scene.UI.CurrentScreen);
        Assert.Equal(2, Scene.UI.StackCount());
        Host.Run(1f);
        Scene.UI.PopStack();
        Host.Run(1f);
        Assert.Equal(UIManager.Screen.InGameUI, Scene.UI.CurrentScreen);
        Host.Focus(false);
        Assert.Equal(UIManager.Screen.MenuMain, Scene.UI.CurrentScreen);
    }
}
