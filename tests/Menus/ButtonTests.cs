/*
 * Tests menu buttons and the left/right option list. Simulated keys, a controller and the pointer
 * drive them through the EventSystem's current selection. Quit adds a cancel button next to the
 * play button, links their navigation both ways and counts clicks in quits. List adds a
 * three-option list that starts at index 1 and records every index change in Changes, including
 * that first index.
 */
using System.Collections.Generic;
using static Headless.Host;
using static Headless.SimInput;
using InControl;
using static InControl.InputControlType;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ButtonTests : SceneTest
{
    /// <summary>
    /// Counts invocations of the quit button's onClick, made by a pointer click, Return or the
    /// controller cancel.
    /// </summary>
    int quits;

    GameObject Add(string name)
    {
        var go = new GameObject(name);
        // The button is placed under the play button's parent so both share the same layout.
        go.transform.SetParent(Scene.PlayButton.transform.parent, false);
        return go;
    }

    GameObject Quit()
    {
        var b = Add("Quit").AddComponent<Button>();
        b.onClick.AddListener(() => quits++);
        b.gameObject.AddComponent<Animator>();
        var play = Scene.PlayButton.GetComponent<Button>();
        // This replaces play's whole navigation. Down goes to quit, and from quit either up or
        // down goes back to play.
        play.navigation = new Navigation { selectOnDown = b };
        b.navigation = new Navigation { selectOnDown = play, selectOnUp = play };
        // IsCancel lets the controller's cancel action press this button even while play is
        // selected.
        b.gameObject.AddComponent<FancyButton>().IsCancel = true;
        return b.gameObject;
    }

    FancyLeftRightList List()
    {
        var l = Add("List").AddComponent<FancyLeftRightList>();
        l.Label = Add("Label").AddComponent<TextMeshProUGUI>();
        l.LeftArrow = Add("L"); l.RightArrow = Add("R");
        l.OnIndexChanged.AddListener(Changes.Add);
        l.SetOptions(new List<string> { "A", "B", "C" }, 1);
        return l;
    }

    readonly List<int> Changes = new List<int>();
    static GameObject Selected => EventSystem.current.currentSelectedGameObject;
    static void Select(GameObject go) => EventSystem.current.SetSelectedGameObject(go);

    [Fact]
    public void ButtonsNavigateConfirmSelectOnHoverAndShowPrompt()
    {
        // The 0.12 s run lets play become selected and its animator reach "Selected" before any
        // input.
        var quit = Quit(); var play = Scene.PlayButton; Run(0.12f);
        Assert.Same(play.gameObject, Selected);
        Assert.Equal("Selected", play.GetComponent<Animator>().state);
        // With no controller in use, the prompt image shows the keyboard confirm key.
        Assert.Equal((true, "Return"), (play.ControlImage.gameObject.activeSelf, play.ControlImage.sprite.name));
        Tap(Key.DownArrow);
        Assert.Same(quit, Selected);
        // Waiting 0.1 s after the move lets Return count; the second fact shows that a move right
        // after a move is ignored.
        Run(0.1f); Tap(Key.Return);
        Assert.Equal((1, "Pressed"), (quits, quit.GetComponent<Animator>().state));
        // Pressing Action4 on the Xbox pad makes it the device in use, which hides the keyboard
        // prompt image.
        ConnectController(InputDeviceStyle.XboxOne); SetControl(Action4, 1f); Step();
        Assert.False(play.ControlImage.gameObject.activeSelf);
        // A pointer without a click selects the object it is over. A pointer click on quit presses
        // it a second time and plays the ButtonClick clip.
        Pointer(play.gameObject, false);
        Assert.Same(play.gameObject, Selected);
        Pointer(quit, true);
        Assert.Equal(2, quits);
        Assert.Same(Scene.Audio.ButtonClick, Object.FindObjectOfType<AudioSource>().clip);
    }

    [Fact]
    public void ConfirmWaitsAFrameCancelPressesUnselectedCancelMovesCoolDown()
    {
        var quit = Quit(); Run(0.12f);
        Tap(Key.DownArrow);
        Assert.Same(quit, Selected);
        // This second move comes straight after the first and is ignored, so quit stays selected
        // until 0.1 s has passed.
        Tap(Key.UpArrow);
        Assert.Same(quit, Selected);
        Run(0.1f); Tap(Key.UpArrow);
        Assert.Same(Scene.PlayButton.gameObject, Selected);
        ConnectController(InputDeviceStyle.XboxOne);
        // The cancel action presses quit while play is selected.
        SetControl(Action2, 1f); Step(); ReleaseAll();
        Assert.Equal(1, quits);
        Run(0.1f); Pointer(quit, false);
        // With confirm and cancel both first pressed in the same frame, nothing is pressed and
        // quits stays 1.
        SetControl(Action1, 1f); SetControl(Action2, 1f); Step();
        Assert.Equal(1, quits);
        // After release and a wait, Return presses the hovered quit.
        ReleaseAll(); Run(0.1f); Tap(Key.Return);
        Assert.Equal(2, quits);
    }

    [Fact]
    public void LeftRightListStepsThroughOptions()
    {
        var l = List(); Step();
        Assert.Equal("B", l.Label.text);
        Select(l.gameObject);
        Tap(Key.RightArrow);
        Assert.Equal(("C", 2), (l.SelectedText(), l.SelectedIndex()));
        // At the last option only the left arrow shows.
        Assert.True(l.LeftArrow.activeSelf && !l.RightArrow.activeSelf);
        l.SelectPrev(); l.SelectPrev(); l.SelectNext();
        // The 1 is the index from SetOptions, followed by right, two previous steps and one next
        // step.
        Assert.Equal(new[] { 1, 2, 1, 0, 1 }, Changes);
        // Clearing the selection hides both arrows.
        Select(null); Step();
        Assert.False(l.LeftArrow.activeSelf || l.RightArrow.activeSelf);
    }

    [Fact]
    public void ListIgnoresOutOfRangeStopsAtEndsAndMovesOncePerPress()
    {
        var l = List();
        // Indexes outside 0 to 2 are ignored, leaving index 1 and label "B".
        l.SelectIndex(3); l.SelectIndex(-1);
        Assert.Equal((1, "B"), (l.SelectedIndex(), l.Label.text));
        Step(); Select(l.gameObject);
        // The second right press at the last option adds no change, and holding left for 1.5 s
        // moves only once.
        Tap(Key.RightArrow); Step(); Tap(Key.RightArrow); Step();
        Press(Key.LeftArrow); Run(1.5f);
        Assert.Equal(new[] { 1, 2, 1 }, Changes);
    }
}
