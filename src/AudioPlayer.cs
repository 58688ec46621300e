using UnityEngine;

/// <summary>
/// Plays one-shot clips at a point on sources of their own, the music tracks and the button click.
/// </summary>
public class AudioPlayer : Singleton<AudioPlayer>
{
    public enum MusicTrack
    {
        None,
        InGame
    }

    public AudioClip InGameMusic;
    public AudioClip ButtonClick;

    private AudioSource InGameSource;

    /// <summary>
    /// The source goes when the clip ends. A null clip plays nothing and returns null.
    /// </summary>
    public AudioSource Play(AudioClip clip, Vector3 position)
    {
        if (clip == null)
        {
            return null;
        }

        var source = new GameObject(clip.name).AddComponent<AudioSource>();
        source.transform.position = position;
        source.clip = clip;
        source.Play();
        Destroy(source.gameObject, clip.length);
        return source;
    }

    /// <summary>
    /// Plays the track from where it was left and pauses the others; None leaves no music playing.
    /// </summary>
    public void PlayMusicTrack(MusicTrack track)
    {
        var source = GetSource(MusicTrack.InGame);
        if (track == MusicTrack.InGame)
        {
            source.Play();
        }
        else
        {
            source.Pause();
        }
    }

    /// <summary>
    /// The track starts from its beginning the next time it plays.
    /// </summary>
    public void RestartTrack(MusicTrack track)
    {
        var source = GetSource(track);
        if (source != null)
        {
            source.time = 0f;
        }
    }

    public void PlayButtonClick()
    {
        Play(ButtonClick, transform.position);
    }

    private AudioSource GetSource(MusicTrack track)
    {
        if (track != MusicTrack.InGame)
        {
            return null;
        }

        if (InGameSource == null)
        {
            InGameSource = gameObject.AddComponent<AudioSource>();
            InGameSource.clip = InGameMusic;
            InGameSource.loop = true;
        }
        return InGameSource;
    }
}
