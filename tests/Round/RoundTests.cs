/*
 * Tests a round from play to game over: start, wave budgets, spawn points, ticks, scoring, the end
 * screens and weapon unlocks. Only replaces the manager's weighted list, KillAll kills every
 * current monster, and Get reads a saved integer setting. Scores persist in FancyQualitySettings
 * and are read back after Host.ReloadPrefs.
 */
using System.Linq;
using Headless;
using InControl;
using IxviRen;
using UnityEngine;
using Xunit;
using S = FancyQualitySettings.Setting;

public class RoundTests : SceneTest
{
    MonsterManager M => Scene.Monsters;
    int Wave => Scene.Game.WaveNumber;
    static int Get(S s) => FancyQualitySettings.GetVariable<int>(s);

    void Only(params Monster[] monsters)
    {
        M.MonsterPrefabs.Clear();
        // Turrets get weight 100 against 1 for any other monster.
        foreach (var m in monsters) M.MonsterPrefabs.Add(new MonsterManager.WeightedMonster { monster = m, weight = m == Scene.Turret ? 100 : 1 });
    }

    /// <summary>
    /// Kills remove monsters from AllMonsters and the last kill can spawn the next wave, so a copy
    /// is taken first.
    /// </summary>
    void KillAll() => M.AllMonsters.ToList().ForEach(m => m.Kill());

    [Fact]
    public void PlayButtonStartsRound()
    {
        Scene.Audio.PlayMusicTrack(AudioPlayer.MusicTrack.InGame);
        Host.Run(0.1f);
        Assert.Empty(M.AllMonsters);
        SimInput.Press(Key.Return);
        Host.Step();
        var music = Scene.Audio.GetComponent<AudioSource>();
        // Starting play restarts the in-game music from the beginning.
        Assert.True(music.isPlaying && music.time < 0.05f);
        Assert.NotEmpty(M.AllMonsters);
        Assert.Equal(1, Wave);
        Assert.True(Scene.Player.gameObject.activeSelf);
        Assert.Equal(Scene.Player.MaxHP, Scene.Player.CurrentHP);
    }

    [Fact]
    public void WaveSpendsBudgetAtClearPoints()
    {
        PressPlay();
        var ms = M.AllMonsters;
        int spent = ms.Sum(m => m.Score);
        Assert.InRange(ms.Count, 1, 5);
        // A wave keeps adding monsters until it has spent at least 200, so dropping the last one
        // leaves it under 200.
        Assert.True(spent >= 200 && spent - ms.Last().Score < 200);
        Assert.All(ms, m => Assert.Contains(m.transform.position, Scene.Game.ValidSpawnPositions));
        Assert.Equal(ms.Count, ms.Select(m => m.transform.position).Distinct().Count());
    }

    [Fact]
    public void LastDeathStartsNextWave()
    {
        Only(Scene.Chaser);
        PressPlay();
        var shot = Object.Instantiate(Scene.PlayerBullet);
        float hue = ColourPaletteSprite.ColourHValue;
        KillAll();
        Host.Step();
        Assert.Equal(2, Wave);
        Assert.Equal("Wave 2", Scene.Game.WaveLabel.text);
        // Clearing a wave destroys leftover player bullets and re-rolls the palette hue.
        Assert.True(shot == null);
        Assert.NotEqual(hue, ColourPaletteSprite.ColourHValue);
        Assert.Equal(4, M.AllMonsters.Count);
        Host.Run(1f);
        // After 1 s the wave label is larger than 2x scale and fading, and it is hidden after
        // about 2.1 s.
        Assert.True(Scene.Game.WaveLabel.transform.localScale.x > 2f && Scene.Game.WaveLabel.color.a < 1f);
        Host.Run(1.1f);
        Assert.False(Scene.Game.WaveLabel.gameObject.activeSelf);
    }

    [Fact]
    public void TicksRunNextActionAndTopUp()
    {
        Only(Scene.Chaser);
        // An appended Wait adds a still tick to the chaser's cycle.
        Scene.Chaser.Actions.Add(Monster.Action.Wait);
        M.MaxMonsters = 1;
        PressPlay();
        Scene.Player.transform.position = new Vector3(50, 0);
        var body = M.AllMonsters.Single().GetComponent<Rigidbody2D>();
        // Raising the cap lets the next tick top up the wave by one monster.
        M.MaxMonsters = 5;
        Host.Run(1.02f);
        // The player at x = 50 keeps the chaser alive. Once it starts moving, the next tick lands
        // on the Wait, and the tick after that moves it again.
        Assert.Equal(2, M.AllMonsters.Count);
        while (body.velocity == Vector2.zero) Host.Step();
        Host.Run(1.02f);
        Assert.Equal(Vector2.zero, body.velocity);
        Host.Run(1.02f);
        Assert.NotEqual(Vector2.zero, body.velocity);
    }

    [Fact]
    public void PlayerKillAddsScore()
    {
        PressPlay();
        var m = M.AllMonsters[0];
        m.Damage(m.MaxHP, Scene.Player);
        Assert.Equal(m.Score, M.Score);
    }

    [Fact]
    public void OtherKillsAddNoScore()
    {
        Only(Scene.Chaser);
        PressPlay();
        var (a, b) = (M.AllMonsters[0], M.AllMonsters[1]);
        var none = new GameObject().AddComponent<CombatEntity>();
        none.Team = CombatEntity.CombatTeam.None;
        // Damage from the other monster does nothing. Damage from a team-None entity kills a, and
        // Kill ends b, and neither adds score.
        a.Damage(100, b);
        Assert.Equal(a.MaxHP, a.CurrentHP);
        a.Damage(100, none);
        b.Kill();
        Assert.True(a.CurrentHP <= 0 && b.CurrentHP <= 0);
        Assert.Equal(0, M.Score);
    }

    [Fact]
    public void PlayerDeathEndsRound()
    {
        Host.Run(0.1f);
        Scene.PlayButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Host.Run(1f);
        var shot = new GameObject().AddComponent<ClearableProjectile>();
        var m = M.AllMonsters[0];
        m.Damage(m.MaxHP, Scene.Player);
        var o = System.Console.Out;
        var log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        // Passing a monster as a bool skips destroyed ones. Console output is captured to check
        // the points-per-minute line written at death.
        try { Scene.Player.Damage(100, M.AllMonsters.First(x => x)); }
        finally { System.Console.SetOut(o); }
        Assert.Matches(@"Points per minute: \d", log.ToString());
        // Death halves the time scale and stops the music, and 6 s later the time scale is back to
        // 1.
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Scene.Audio.GetComponent<AudioSource>().isPlaying);
        Host.Run(6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(shot == null);
        Host.ReloadPrefs();
        // Reloading the saved settings shows the one kill's score as both the total and the last
        // score.
        Assert.Equal(m.Score, Get(S.TotalScore));
        Assert.Equal(m.Score, Get(S.LastScore));
        Assert.Equal((UIManager.Screen.EndGame, 4), (Scene.UI.CurrentScreen, Scene.UI.StackCount()));
    }

    [Fact]
    public void LeaderboardContinueLoadsTheSceneAgain()
    {
        Only(Scene.Chaser);
        PressPlay();
        M.AllMonsters.ToList().ForEach(m => m.Damage(m.MaxHP, Scene.Player));
        Scene.Player.Damage(100, M.AllMonsters[0]);
        Host.Run(4f);
        for (int i = 0; i < 2; i++)
        {
            Tap(Key.Return);
            Host.Run(0.8f);
        }
        // Two Returns 0.8 s apart lead from the end screens back to a fresh start screen: wave 1,
        // no score, paused and no monsters. The total of 200 survives.
        Assert.Equal((UIManager.Screen.StartGame, 1, 0), (Scene.UI.CurrentScreen, Wave, M.Score));
        Assert.True(GameManager.IsPaused && M.AllMonsters.Count == 0);
        Assert.Equal(200, Get(S.TotalScore));
    }

    [Fact]
    public void UnlocksFollowThresholds()
    {
        FancyQualitySettings.SetVariable(S.TotalScore, 2999);
        // At 2999 only the first two weapons are unlocked, and 3000 unlocks Laser. EnemyGun is not
        // unlocked.
        Assert.Equal(new[] { true, true, false, false }, Scene.Weapons.Weapons.Select(Scene.Weapons.IsUnlocked));
        FancyQualitySettings.SetVariable(S.TotalScore, 3000);
        Assert.True(Scene.Weapons.IsUnlocked(Scene.Laser));
        Assert.False(Scene.Weapons.IsUnlocked(Scene.EnemyGun));
    }

    [Fact]
    public void SpawnSkipsTakenPointsUnlessNoneIsClear()
    {
        // A cap of 0 makes play spawn nothing, so SpawnWave can be tested with only the diagonal
        // points 0, 5, 10 and 15 left.
        M.MaxMonsters = 0;
        Only(Scene.Chaser);
        PressPlay();
        var pts = Scene.Game.ValidSpawnPositions;
        var four = new[] { pts[0], pts[5], pts[10], pts[15] };
        pts.Clear();
        pts.AddRange(four);
        // The player stands on the first point and a heart lies 0.5 from the second, so a wave of
        // 5 uses only the last two points.
        Scene.Player.transform.position = four[0];
        Object.Instantiate(Scene.Heart, four[1] + Vector3.right * 0.5f, Quaternion.identity);
        M.MaxMonsters = 5;
        M.SpawnWave();
        Assert.Equal(four.Skip(2), M.AllMonsters.Select(m => m.transform.position).OrderBy(p => p.x));
        KillAll();
        // The next wave still fills four slots, and the first two go on the clear points.
        Assert.Equal(4, M.AllMonsters.Count);
        Assert.Equal(four.Skip(2), M.AllMonsters.Take(2).Select(m => m.transform.position).OrderBy(p => p.x));
        pts.Clear();
        // With no points left, killing the wave runs on a background thread with a 5 s join, so
        // the fact fails rather than hangs if spawning never finishes.
        var kill = new System.Threading.Thread(KillAll) { IsBackground = true }; kill.Start();
        Assert.True(kill.Join(5000));
    }

    [Fact]
    public void BudgetCapTopUpAndOverspend()
    {
        // With palette change per wave turned off, the hue stays the same into wave 2.
        FancyQualitySettings.SetVariable(S.ChangePaletteWithWave, false);
        Only(Scene.Turret, Scene.Chaser);
        M.MaxMonsters = 1;
        PressPlay();
        float hue = ColourPaletteSprite.ColourHValue;
        var first = M.AllMonsters.Single();
        M.MaxMonsters = 5;
        // The kill tops up wave 1 with a new chaser even though turrets have 100 times the weight.
        first.Kill();
        Assert.Equal(1, Wave);
        Assert.IsType<ChaseMonster>(M.AllMonsters.Single());
        Assert.NotSame(first, M.AllMonsters[0]);
        // With only turrets allowed, wave 2 holds two of them, and clearing them starts wave 3.
        Only(Scene.Turret);
        KillAll();
        Assert.Equal(2, Wave);
        Assert.Equal(hue, ColourPaletteSprite.ColourHValue);
        Assert.Equal(2, M.AllMonsters.Count(m => m is LaserTurret));
        KillAll();
        Assert.Equal(3, Wave);
    }
}
