using System.Collections.Generic;
using Headless;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ButtonTests : SceneTest
{
    int quits;

    GameObject Add(string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(Scene.PlayButton.transform.parent, false);
        return go;
    }

    FancyButton Quit()
    {
        var b = Add("Quit").AddComponent<Button>();
        b.onClick.AddListener(() => quits++);
        b.gameObject.AddComponent<Animator>();
        var play = Scene.PlayButton.GetComponent<Button>();
        play.navigation = new Navigation { selectOnDown = b };
        b.navigation = new Navigation { selectOnDown = play, selectOnUp = play };
        var f = b.gameObject.AddComponent<FancyButton>();
        f.IsCancel = true;
        return f;
    }

    FancyLeftRightList List(int count, int index)
    {
        var l = Add("List").AddComponent<FancyLeftRightList>();
        l.Label = Add("Label").AddComponent<TextMeshProUGUI>();
        l.LeftArrow = Add("L"); l.RightArrow = Add("R");
        l.OnIndexChanged.AddListener(Changes.Add);
        l.SetOptions(new List<string> { "A", "B", "C" }.GetRange(0, count), index);
        return l;
    }

    readonly List<int> Changes = new List<int>();
    static GameObject Selected => EventSystem.current.currentSelectedGameObject;

    static void Tap(Key key)
    {
        SimInput.Press(key); Host.Step(); SimInput.Release(key);
    }

    [Fact]
    public void ButtonsNavigateConfirmHoverClickAndPrompt()
    {
        var quit = Quit(); var play = Scene.PlayButton; Host.Run(0.12f);
        Assert.Same(play.gameObject, Selected);
        Assert.Equal("Selected", play.GetComponent<Animator>().state);
        Assert.True(play.ControlImage.gameObject.activeSelf);
        Assert.Equal("Return", play.ControlImage.sprite.name);
        Tap(Key.DownArrow);
        Assert.Same(quit.gameObject, Selected);
        Host.Run(0.1f); Tap(Key.Return);
        Assert.Equal(1, quits);
        Assert.Equal("Pressed", quit.GetComponent<Animator>().state);
        SimInput.ConnectController(InputDeviceStyle.XboxOne); SimInput.SetControl(InputControlType.Action4, 1f); Host.Step();
        Assert.False(play.ControlImage.gameObject.activeSelf);
        Host.Pointer(play.gameObject, false);
        Assert.Same(play.gameObject, Selected);
        Host.Pointer(quit.gameObject, true);
        Assert.Equal(2, quits);
        Assert.Same(Scene.Audio.ButtonClick, Object.FindObjectOfType<AudioSource>().clip);
    }

    [Fact]
    public void ConfirmWaitsAFrameCancelPressesUnselectedCancelNavigationCoolsDown()
    {
        var quit = Quit(); Host.Run(0.12f);
        Tap(Key.DownArrow);
        Assert.Same(quit.gameObject, Selected);
        Tap(Key.UpArrow);
        Assert.Same(quit.gameObject, Selected);
        Host.Run(0.1f); Tap(Key.UpArrow);
        Assert.Same(Scene.PlayButton.gameObject, Selected);
        SimInput.ConnectController(InputDeviceStyle.XboxOne);
        SimInput.SetControl(InputControlType.Action2, 1f); Host.Step(); SimInput.ReleaseAll();
        Assert.Equal(1, quits);
        Host.Run(0.1f); Host.Pointer(quit.gameObject, false);
        SimInput.SetControl(InputControlType.Action1, 1f); SimInput.SetControl(InputControlType.Action2, 1f); Host.Step();
        Assert.Equal(1, quits);
        SimInput.ReleaseAll(); Host.Run(0.1f); Tap(Key.Return);
        Assert.Equal(2, quits);
    }

    [Fact]
    public void LeftRightListStepsThroughOptions()
    {
        var l = List(3, 1); Host.Step();
        Assert.Equal("B", l.Label.text);
        EventSystem.current.SetSelectedGameObject(l.gameObject);
        Tap(Key.RightArrow);
        Assert.Equal(("C", 2), (l.SelectedText(), l.SelectedIndex()));
        Assert.True(l.LeftArrow.activeSelf && !l.RightArrow.activeSelf);
        l.SelectPrev(); l.SelectPrev(); l.SelectNext();
        Assert.Equal(new[] { 1, 2, 1, 0, 1 }, Changes);
        EventSystem.current.SetSelectedGameObject(null); Host.Step();
        Assert.False(l.LeftArrow.activeSelf || l.RightArrow.activeSelf);
    }

    [Fact]
    public void ListIgnoresOutOfRangeIndexesAndHeldDirectionsStopAtTheEnds()
    {
        var l = List(2, 1);
        l.SetOptions(new List<string> { "X", "Y", "Z" }, 3); l.SelectIndex(-1);
        Assert.Equal((1, "B"), (l.SelectedIndex(), l.Label.text));
        Host.Step(); EventSystem.current.SetSelectedGameObject(l.gameObject);
        SimInput.Press(Key.RightArrow); Host.Run(1.5f); SimInput.Release(Key.RightArrow);
        SimInput.Press(Key.LeftArrow); Host.Run(1.5f);
        Assert.Equal(new[] { 1, 2, 1, 0 }, Changes);
    }
}
