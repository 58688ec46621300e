/*
 * Checks that quality settings start at their defaults and keep set values across a prefs reload,
 * and that the audio player places and cleans up one-shot sounds and pauses and resumes music.
 * Each test builds on SceneTest, which clears saved prefs first.
 */
using Headless;
using UnityEngine;
using Xunit;
using F = FancyQualitySettings;
using S = FancyQualitySettings.Setting;

public class ServiceTests : SceneTest
{
    [Fact]
    public void SettingsDefaultUntilSetAndSurviveReload()
    {
        Assert.Equal(0, F.GetVariable<int>(S.SelectedWeapon));
        Assert.Equal(10f, F.GetVariable<float>(S.ControllerAimSensitivity));
        Assert.True(F.GetVariable<bool>(S.ChangePaletteWithWave));
        F.SetVariable(S.SelectedWeapon, 2);
        F.SetVariable(S.ControllerAimSensitivity, 2.5f);
        F.SetVariable(S.ChangePaletteWithWave, false);
        // The asserts after this check that the set values survive a prefs reload.
        Host.ReloadPrefs();
        Assert.Equal(2, F.GetVariable<int>(S.SelectedWeapon));
        Assert.Equal(2.5f, F.GetVariable<float>(S.ControllerAimSensitivity));
        Assert.False(F.GetVariable<bool>(S.ChangePaletteWithWave));
    }

    [Fact]
    public void AudioOneShotsAndMusic()
    {
        var audio = Scene.Audio;
        audio.PlayButtonClick();
        var click = Object.FindObjectOfType<AudioSource>();
        Assert.Same(audio.ButtonClick, click.clip);
        Assert.Equal(audio.transform.position, click.transform.position);
        var hit = audio.Play(Scene.Player.HitSFX, new Vector3(1, 2, 0));
        Assert.True(hit.isPlaying && hit.transform.position == new Vector3(1, 2, 0));
        Assert.Null(audio.Play(null, Vector3.zero));
        Host.Run(0.25f);
        // Destroyed Unity objects compare equal to null, so this checks both one-shot sources were
        // removed within 0.25 s.
        Assert.True(click == null && hit == null);

        audio.PlayMusicTrack(AudioPlayer.MusicTrack.InGame);
        var music = audio.GetComponent<AudioSource>();
        Host.Run(1f);
        audio.PlayMusicTrack(AudioPlayer.MusicTrack.None);
        Host.Run(1f);
        Assert.False(music.isPlaying);
        audio.PlayMusicTrack(AudioPlayer.MusicTrack.InGame);
        Assert.True(music.isPlaying);
        // After one second of play, switching to None and back resumes near 1 s (two decimal
        // places), so None pauses rather than rewinds.
        Assert.Equal(1f, music.time, 2);
        audio.RestartTrack(AudioPlayer.MusicTrack.InGame);
        Assert.Equal(0f, music.time);
    }
}
