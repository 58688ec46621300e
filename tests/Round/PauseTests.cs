/*
 * Tests GameManager's pause. Pausing freezes bodies and player input and frees the cursor, and it
 * is counted per call, so play resumes only when every Pause has been matched by an Unpause. Clock
 * reads the game's private stopwatch so the facts can check that it stops while paused. The last
 * fact checks that Escape or focus loss opens the pausing menu only during play, and that a second
 * Escape resumes.
 */
using System.Linq;
using Headless;
using InControl;
using UnityEngine;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class PauseTests : SceneTest
{
    /// <summary>
    /// Reads the non-public instance field "stopwatch" through reflection.
    /// </summary>
    System.TimeSpan Clock => ((System.Diagnostics.Stopwatch)typeof(GameManager).GetField("stopwatch", BF.NonPublic | BF.Instance).GetValue(Scene.Game)).Elapsed;

    [Fact]
    public void PauseFreezesPlay()
    {
        PressPlay();
        var shot = Object.Instantiate(Scene.PlayerBullet);
        var bodies = Scene.Monsters.AllMonsters.Select(m => m.GetComponent<Rigidbody2D>()).Append(shot.GetComponent<Rigidbody2D>()).ToList();
        // The pause is static, so Unpause runs in finally to keep a failed assertion from leaving
        // it set for later tests.
        GameManager.Pause(this);
        try
        {
            // D is held while paused; the player stays still until unpause, then moves towards +x.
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
        PressPlay();
        GameManager.Pause(this);
        GameManager.Pause(this);
        try
        {
            Host.Step();
            var t = Clock;
            // A real 30 ms sleep would advance a running stopwatch.
            System.Threading.Thread.Sleep(30);
            Host.Step();
            Assert.Equal(t, Clock);
            // Two Pause calls from the same owner need two Unpause calls, so one leaves the game
            // paused.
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
    public void MenuOrFocusLossOpensPausingMenuOnlyDuringPlay()
    {
        Host.Step();
        // Before play, Escape and focus loss push nothing.
        Tap(Key.Escape);
        Host.Focus(false);
        Assert.Equal(0, Scene.UI.StackCount());
        Scene.Monsters.MonsterPrefabs.RemoveAll(w => w.monster != Scene.Chaser);
        PressPlay();
        Host.Run(1.2f);
        Tap(Key.Escape);
        // During play, Escape pushes the menu over the in-game screen and pauses.
        Assert.Equal((UIManager.Screen.MenuMain, 2), (Scene.UI.CurrentScreen, Scene.UI.StackCount()));
        var m = Scene.Monsters.AllMonsters[0].transform;
        Host.Step();
        var (t, at) = (Clock, m.position);
        Host.Run(3f);
        // Focus loss while the menu is open pushes nothing more, and the clock and the monster
        // stay still.
        Host.Focus(false);
        Assert.Equal((t, at, 2), (Clock, m.position, Scene.UI.StackCount()));
        Tap(Key.Escape);
        Host.Run(0.8f);
        // The second Escape pops back after the 0.8 s slide and unpauses.
        Assert.Equal((UIManager.Screen.InGameUI, 1), (Scene.UI.CurrentScreen, Scene.UI.StackCount()));
        Assert.False(GameManager.IsPaused);
        Host.Focus(false);
        Assert.Equal(UIManager.Screen.MenuMain, Scene.UI.CurrentScreen);
    }
}
