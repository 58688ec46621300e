/*
 * Plays a clip on a RawImage. A coroutine prepares the VideoPlayer, waits one frame at a time
 * until it is ready, shows its texture, optionally sizes the layout, and then starts playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
[RequireComponent(typeof(RawImage))]
public class FancyUIVideoPlayer : MonoBehaviour
{
    public float MaxWidth = 300f;
    public float MaxHeight = 100f;

    public void PlayVideo(VideoClip video)
    {
        StartCoroutine(play(video));
    }

    private IEnumerator play(VideoClip video)
    {
        var player = GetComponent<VideoPlayer>();
        var img = GetComponent<RawImage>();

        player.clip = video;
        player.Prepare();

        while (!player.isPrepared)
        {
            yield return new WaitForEndOfFrame();
        }

        img.texture = player.texture;

        var layoutElement = GetComponent<LayoutElement>();
        // Sizing happens only if a LayoutElement is present; otherwise the image keeps its current
        // layout size.
        if (layoutElement)
        {
            float width = img.texture.width;
            float height = img.texture.height;

            // Shrinks the size to fit MaxWidth and then MaxHeight while keeping the aspect ratio.
            // For example, 600x400 against 300x100 becomes 300x200 and then 150x100. Smaller
            // videos are never enlarged.
            if (width > MaxWidth)
            {
                float factor = width / MaxWidth;
                width = MaxWidth;
                height /= factor;
            }

            if (height > MaxHeight)
            {
                float factor = height / MaxHeight;
                height = MaxHeight;
                width /= factor;
            }

            layoutElement.preferredWidth = width;
            layoutElement.preferredHeight = height;
        }
        player.Play();
    }
}
