/*
 * Tests the scene's modal dialogue: information and choice dialogs, the queue of waiting dialogs,
 * and video content. Dialogs are opened with ModalDataObject.Show, ShowInformational or ShowChoice
 * and answered with the pointer or keys. A run of about 0.3 s before each answer lets the dialog
 * grow before it takes input, and about 0.32 s after an answer lets it finish closing.
 */
using static Headless.Host;
using static Headless.SimInput;
using InControl;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class DialogTests : SceneTest
{
    [Fact]
    public void InformationIsAnsweredByItsButtonAndChoiceByKeys()
    {
        var d = Scene.Dialogue; int yes = 0, no = 0, closed = 0; Step();
        // A plain string is used as Content through an implicit conversion.
        var info = new ModalDataObject { Header = "Hi", Content = new ModalDialogue.Content[] { "x" }, OnDialogueClose = new UnityEvent() };
        info.OnDialogueClose.AddListener(() => closed++);
        info.Show(); Step();
        Assert.Equal(("Hi", "Ok"), (d.HeaderText.text, d.OkText.text));
        Run(0.3f);
        Pointer(d.OkButton.gameObject, true);
        Assert.Equal(1, closed);
        Run(0.32f);
        Assert.False(d.IsShowing);

        // The three trailing arguments become three children in order: text, a sprite image and a
        // video player.
        d.ShowChoice("Retry?", "Yes", () => yes++, "No", () => no++, "Lost", Scene.Blaster.Icon, new VideoClip(64, 64));
        Step();
        Assert.True(d.ConfirmButton.gameObject.activeSelf && !d.OkButton.gameObject.activeSelf);
        Assert.Equal(("Retry?", "Yes", "No"), (d.HeaderText.text, d.ConfirmText.text, d.CancelText.text));
        var c = d.ContentsParent;
        Assert.Equal(3, c.childCount);
        Assert.Equal("Lost", c.GetChild(0).GetComponent<TMP_Text>().text);
        Assert.Same(Scene.Blaster.Icon, c.GetChild(1).GetComponent<Image>().sprite);
        Assert.True(c.GetChild(2).GetComponent<FancyUIVideoPlayer>().gameObject.activeSelf);
        Run(0.3f);
        // Return picks Yes. closed stays 1 because its listener belongs only to the first dialog.
        Press(Key.Return); Step();
        Assert.Equal((1, 0, 1), (yes, no, closed));
    }

    [Fact]
    public void DialogsShowInTurnAndTakeOnlyShownButtonsOnceGrown()
    {
        var d = Scene.Dialogue; int ok = 0, yes = 0, no = 0; Step();
        // The choice is shown first, and the informational dialog waits until the choice has
        // closed.
        d.ShowChoice("B", "Yes", () => yes++, "No", () => no++);
        d.ShowInformational("A", "Ok", () => ok++);
        Step();
        // Both keys arrive before the dialog has grown and are ignored.
        Press(Key.Return); Press(Key.Escape); Step(); ReleaseAll();
        Assert.Equal((0, 0), (yes, no));
        Run(0.3f);
        Press(Key.Escape); Step(); Release(Key.Escape);
        // Escape answers No, and the header still reads "B" while the dialog closes.
        Assert.Equal((1, "B"), (no, d.HeaderText.text));
        Run(0.32f);
        // The next dialog has no contents, so the previous dialog's children are gone.
        Assert.Equal(("A", 0), (d.HeaderText.text, d.ContentsParent.childCount));
        Run(0.3f);
        // Escape does nothing on a dialog without a cancel button, and Return then presses Ok.
        Press(Key.Escape); Step(); Release(Key.Escape);
        Press(Key.Return); Step();
        Assert.Equal((1, 0, 1), (ok, yes, no));
    }

    [Fact]
    public void VideoIsSizedToFitAndPlays()
    {
        var d = Scene.Dialogue; Step();
        d.ShowInformational("", "Ok", () => { }, new VideoClip(600, 400));
        Run(0.06f);
        var video = d.ContentsParent.GetChild(0);
        var size = video.GetComponent<LayoutElement>();
        // A 600x400 clip is sized to 150x100, which keeps its 3:2 shape.
        Assert.Equal((150f, 100f), (size.preferredWidth, size.preferredHeight));
        Assert.True(video.GetComponent<VideoPlayer>().isPlaying);
        Assert.Same(video.GetComponent<VideoPlayer>().texture, video.GetComponent<RawImage>().texture);
    }
}
