// The host's part of a headless round: builds the scene, then plays with simulated input only and
// prints what there is to see.
using System;
using System.Linq;
using Headless;
using InControl;
using UnityEngine;

public static class Program
{
    static ArenaScene scene;
    static UIManager.Screen shownScreen;
    /// <summary>
    /// The last printed values, so Frames prints only changes. shownWave starts at 1, so wave 1 is
    /// never printed; shownHP starts at 0, so the first positive HP is printed.
    /// </summary>
    static int shownWave = 1, shownScore, shownHP;
    static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    /// <summary>
    /// The scheduled wall-clock end of the last stepped frame, in seconds measured on clock.
    /// </summary>
    static double frameEnd;

    public static void Main()
    {
        // A fixed seed, so UnityEngine.Random gives the same sequence on each run.
        UnityEngine.Random.InitState(7);
        scene = ArenaScene.Build();
        shownScreen = scene.UI.CurrentScreen;
        Console.WriteLine("Screen: " + shownScreen);

        Frames(0.2f);
        SimInput.ConnectController(InputDeviceStyle.XboxOne);
        Tap(Key.Return);

        // Aim at the nearest monster and hold fire for a while, then let the monsters end the round.
        SimInput.SetControl(InputControlType.RightTrigger, 1f);
        // At most 150 steps of 0.02 s, ending early once the player's HP reaches 0.
        for (float t = 0f; t < 3f && scene.Player.CurrentHP > 0; t += 0.02f)
        {
            var player = scene.Player.transform.position;
            // Picks the nearest monster by squared distance. With none left, FirstOrDefault gives
            // null and the stick is centred.
            var target = scene.Monsters.AllMonsters.OrderBy(m => (m.transform.position - player).sqrMagnitude).FirstOrDefault();
            SimInput.SetRightStick(target == null ? Vector2.zero : ((Vector2)(target.transform.position - player)).normalized);
            Frames(0.02f);
        }
        Console.WriteLine("Stops firing");
        SimInput.SetControl(InputControlType.RightTrigger, 0f);
        SimInput.SetRightStick(Vector2.zero);
        // Waits up to 300 s of frames for the EndGame screen, then runs one more second.
        for (float t = 0f; t < 300f && shownScreen != UIManager.Screen.EndGame; t += 0.02f) Frames(0.02f);
        Frames(1f);
        Console.WriteLine("Round over: TotalScore " + FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.TotalScore)
            + ", LastScore " + FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.LastScore));

        Tap(Key.Return);
        Frames(1f);

        // Sends LastScore. On success it fetches the leaderboards and prints them; otherwise it
        // prints that the score was not sent.
        FancyPlayFab.SubmitScore("Headless", FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.LastScore),
            () => FancyPlayFab.UpdateLeaderboards(PrintLeaderboard, () => Console.WriteLine("Leaderboard offline")),
            () => Console.WriteLine("Score not sent"));
        Frames(0.1f);

        // The Reload screen loads the scene again: the title screen of the next round.
        Tap(Key.Return);
        Frames(1f);
        // scene still holds the rebuilt objects, since the reload ran Create on this same
        // instance.
        Console.WriteLine("Next round: TotalScore " + FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.TotalScore)
            + ", unlocked " + string.Join(", ", scene.Weapons.Weapons.Where(scene.Weapons.IsUnlocked).Select(w => w.DisplayName)));
    }

    static void PrintLeaderboard()
    {
        Console.WriteLine("Leaderboard:");
        foreach (var entry in FancyPlayFab.TopList)
            Console.WriteLine("  " + (entry.Position + 1) + ". " + entry.DisplayName + " " + entry.StatValue);
        foreach (var entry in FancyPlayFab.LocalList)
            Console.WriteLine("  You: " + (entry.Position + 1) + ". " + entry.DisplayName + " " + entry.StatValue);
    }

    static void Tap(Key key)
    {
        SimInput.Press(key);
        Frames(0.02f);
        SimInput.Release(key);
        Frames(0.02f);
    }

    /// <summary>Steps frames in real time for the given time, printing what changed.</summary>
    static void Frames(float seconds)
    {
        // The tolerance keeps float sums from adding a step. Ten additions of 0.02 may land just
        // under 0.2, which would otherwise allow an eleventh step in Frames(0.2).
        for (float t = 0f; t < seconds - 1e-4f; t += 0.02f)
        {
            Host.Step();
            frameEnd += 0.02;
            // Sleeps only when ahead of the wall clock. When stepping ran late there is no sleep,
            // so the following frames catch up instead of drifting.
            var wait = frameEnd - clock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
            if (scene.UI.CurrentScreen != shownScreen)
            {
                shownScreen = scene.UI.CurrentScreen;
                Console.WriteLine("Screen: " + shownScreen);
            }
            if (scene.Game.WaveNumber != shownWave)
            {
                shownWave = scene.Game.WaveNumber;
                Console.WriteLine("Wave " + shownWave);
            }
            if (scene.Monsters.Score != shownScore)
            {
                shownScore = scene.Monsters.Score;
                Console.WriteLine("Score " + shownScore);
            }
            // HP is printed only while it is positive and the player object is active, so the drop
            // to 0 on death is not printed.
            if (scene.Player.CurrentHP != shownHP && scene.Player.CurrentHP > 0 && scene.Player.gameObject.activeSelf)
            {
                shownHP = scene.Player.CurrentHP;
                Console.WriteLine("Player HP " + shownHP);
            }
        }
    }
}
