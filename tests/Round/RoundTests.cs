using System.Linq;
using Headless;
using InControl;
using IxviRen;
using UnityEngine;
using Xunit;
using S = FancyQualitySettings.Setting;

public class RoundTests : SceneTest
{
    void PressPlay()
    {
        Host.Run(0.1f);
        SimInput.Press(Key.Return);
        Host.Step();
        SimInput.Release(Key.Return);
    }

    void Only(params Monster[] monsters)
    {
        Scene.Monsters.MonsterPrefabs.Clear();
        foreach (var m in monsters) Scene.Monsters.MonsterPrefabs.Add(new MonsterManager.WeightedMonster { monster = m, weight = m == Scene.Turret ? 100 : 1 });
    }

    [Fact]
    public void PlayButtonStartsRoundWithMusicFromStartWaveAndPlayers()
    {
        Scene.Audio.PlayMusicTrack(AudioPlayer.MusicTrack.InGame);
        PressPlay();
        var music = Scene.Audio.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.True(music.time < 0.05f);
        Assert.NotEmpty(Scene.Monsters.AllMonsters);
        Assert.True(Scene.Player.gameObject.activeSelf);
        Assert.Equal(Scene.Player.MaxHP, Scene.Player.CurrentHP);
        Assert.Equal(UIManager.Screen.InGameUI, Scene.UI.CurrentScreen);
    }

    [Fact]
    public void WaveSpendsItsBudgetAtDistinctSpawnPoints()
    {
        Host.Step();
        var ms = Scene.Monsters.AllMonsters;
        int spent = ms.Sum(m => m.Score);
        Assert.InRange(ms.Count, 1, 5);
        Assert.True(spent >= 200 && spent - ms.Last().Score < 200);
        Assert.All(ms, m => Assert.Contains(m.transform.position, Scene.Game.ValidSpawnPositions));
        Assert.Equal(ms.Count, ms.Select(m => m.transform.position).Distinct().Count());
        Assert.All(ms, m => Assert.True(m.gameObject.activeSelf && m.transform.localScale.x < 0.5f));
    }

    [Fact]
    public void LastDeathWithBudgetSpentStartsNextWave()
    {
        Only(Scene.Chaser);
        Host.Step();
        var shot = Object.Instantiate(Scene.PlayerBullet);
        float hue = ColourPaletteSprite.ColourHValue;
        Scene.Monsters.AllMonsters.ToList().ForEach(m => m.Kill());
        Host.Step();
        Assert.Equal(2, Scene.Game.WaveNumber);
        Assert.Equal("Wave 2", Scene.Game.WaveLabel.text);
        Assert.True(shot == null);
        Assert.NotEqual(hue, ColourPaletteSprite.ColourHValue);
        Assert.Equal(4, Scene.Monsters.AllMonsters.Count);
        Host.Run(1f);
        Assert.True(Scene.Game.WaveLabel.transform.localScale.x > 2f && Scene.Game.WaveLabel.color.a < 1f);
        Host.Run(1.1f);
        Assert.False(Scene.Game.WaveLabel.gameObject.activeSelf);
    }

    [Fact]
    public void TicksRunEachMonstersNextActionAndTopUpAtHalfCap()
    {
        Only(Scene.Chaser);
        Scene.Chaser.Actions.Add(Monster.Action.Wait);
        Scene.Monsters.MaxMonsters = 1;
        Host.Step();
        var body = Scene.Monsters.AllMonsters.Single().GetComponent<Rigidbody2D>();
        Scene.Monsters.MaxMonsters = 5;
        Host.Run(1.02f);
        Assert.Equal(2, Scene.Monsters.AllMonsters.Count);
        while (body.velocity == Vector2.zero) Host.Step();
        Host.Run(1.02f);
        Assert.Equal(Vector2.zero, body.velocity);
        Host.Run(1.02f);
        Assert.NotEqual(Vector2.zero, body.velocity);
    }

    [Fact]
    public void PlayerKillAddsMonsterScore()
    {
        Host.Run(0.04f);
        var m = Scene.Monsters.AllMonsters[0];
        m.Damage(m.MaxHP, Scene.Player);
        Assert.Equal(m.Score, Scene.Monsters.Score);
    }

    [Fact]
    public void OtherKillsAddNoScore()
    {
        Only(Scene.Chaser);
        Host.Run(0.04f);
        var (a, b) = (Scene.Monsters.AllMonsters[0], Scene.Monsters.AllMonsters[1]);
        var none = new GameObject().AddComponent<CombatEntity>();
        none.Team = CombatEntity.CombatTeam.None;
        a.Damage(100, b);
        Assert.Equal(a.MaxHP, a.CurrentHP);
        a.Damage(100, none);
        b.Kill();
        Assert.True(a.CurrentHP <= 0 && b.CurrentHP <= 0);
        Assert.Equal(0, Scene.Monsters.Score);
    }

    [Fact]
    public void PlayerDeathEndsRoundAndKeepsScore()
    {
        PressPlay();
        Host.Run(1f);
        var shot = new GameObject().AddComponent<ClearableProjectile>();
        var m = Scene.Monsters.AllMonsters[0];
        m.Damage(m.MaxHP, Scene.Player);
        var o = System.Console.Out;
        var log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try { Scene.Player.Damage(100, Scene.Monsters.AllMonsters.First(x => x)); }
        finally { System.Console.SetOut(o); }
        Assert.Matches(@"Points per minute: \d", log.ToString());
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Scene.Audio.GetComponent<AudioSource>().isPlaying);
        Host.Run(6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(shot == null);
        Host.ReloadPrefs();
        Assert.Equal(m.Score, FancyQualitySettings.GetVariable<int>(S.TotalScore));
        Assert.Equal(m.Score, FancyQualitySettings.GetVariable<int>(S.LastScore));
        foreach (var s in new[] { UIManager.Screen.EndGame, UIManager.Screen.Leaderboard, UIManager.Screen.Reload })
        {
            Assert.Equal(s, Scene.UI.CurrentScreen);
            Host.Run(0.8f);
            Scene.UI.PopStack();
        }
    }

    [Fact]
    public void UnlocksFollowCumulativeThresholds()
    {
        FancyQualitySettings.SetVariable(S.TotalScore, 2999);
        Assert.Equal(new[] { true, true, false, false }, Scene.Weapons.Weapons.Select(Scene.Weapons.IsUnlocked));
        FancyQualitySettings.SetVariable(S.TotalScore, 3000);
        Assert.True(Scene.Weapons.IsUnlocked(Scene.Laser));
        Assert.False(Scene.Weapons.IsUnlocked(Scene.EnemyGun));
    }
}
