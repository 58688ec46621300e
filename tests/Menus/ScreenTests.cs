/*
 * Tests UIManager's screen stack and its input handling. Screens slide in or out over about 0.72
 * s, and while Transitioning or LockTransitions is set, requests to push, pop, show or clear are
 * refused. The last fact checks mouse mode, which mouse movement or scrolling sets and menu keys
 * clear, and the G key, which re-rolls the palette hue once per press. It also checks that the
 * controls are off while transitions are locked, the load screen is shown or a dialogue is open.
 */
using static Headless.Host;
using static Headless.SimInput;
using InControl;
using UnityEngine;
using Xunit;
using P = ColourPaletteSprite;
using S = UIManager.Screen;

public class ScreenTests : SceneTest
{
    [Fact]
    public void PushedScreensSlideInAndPopBack()
    {
        var ui = Scene.UI; Step();
        var menu = ui.Screens[S.MenuMain];
        // Pushing two screens leaves MenuMain on top, starting below its rest position while it
        // slides.
        ui.PushTransition(S.InGameUI, S.MenuMain);
        Assert.Equal((2, S.MenuMain), (ui.StackCount(), ui.CurrentScreen));
        Assert.True(menu.gameObject.activeSelf && ui.Transitioning && menu.transform.localPosition.y < 0f);
        Run(0.72f);
        // After the slide the start screen is hidden and the transition is over.
        Assert.False(ui.Screens[S.StartGame].gameObject.activeSelf || ui.Transitioning);
        Assert.Equal(0f, menu.transform.localPosition.y);
        ui.PopStack(); Run(0.72f);
        Assert.Equal(S.InGameUI, ui.CurrentScreen);
        Assert.True(ui.Screens[S.InGameUI].gameObject.activeSelf && !menu.gameObject.activeSelf);
        ui.ClearStack();
        Assert.Equal(0, ui.StackCount());

        bool shown = false, activeOnHide = false;
        // The Show callback fires when the slide ends, not at once.
        menu.Show(() => shown = true);
        Assert.False(shown);
        Run(0.72f);
        // The Hide callback sees the screen still active, and the screen is deactivated after it.
        menu.Hide(() => activeOnHide = menu.gameObject.activeSelf);
        Run(0.72f);
        Assert.True(shown && activeOnHide && !menu.gameObject.activeSelf);
    }

    [Fact]
    public void StackKeepsOneOfATopScreenAndRefusesChangesWhileMoving()
    {
        var ui = Scene.UI; Step();
        // Pushing the same screen twice keeps one entry. The calls that follow happen during the
        // slide and are all refused.
        ui.PushTransition(S.InGameUI, S.InGameUI);
        ui.PushTransition(S.MenuMain); ui.PopStack(); ui.ShowScreen(S.EndGame); ui.ClearStack();
        Assert.Equal((1, S.InGameUI), (ui.StackCount(), ui.CurrentScreen));
        Run(0.72f);
        // Pushing the screen already on top leaves the count at 1.
        ui.PushTransition(S.InGameUI);
        Assert.Equal(1, ui.StackCount());
        Run(0.72f);
        ui.PopStack();
        // With transitions locked, push, show and clear do nothing, even when nothing is moving.
        ui.LockTransitions = true;
        ui.PushTransition(S.MenuMain); ui.ShowScreen(S.EndGame); ui.ClearStack();
        Assert.Equal((1, S.InGameUI), (ui.StackCount(), ui.CurrentScreen));
        Assert.False(ui.Screens[S.MenuMain].gameObject.activeSelf || ui.Screens[S.EndGame].gameObject.activeSelf);
    }

    [Fact]
    public void MouseSetsMouseModeMenuKeysClearItGRerollsPalette()
    {
        var ui = Scene.UI; Step();
        MousePosition = new Vector3(5f, 5f, 0f); Step();
        Assert.True(ui.IsMouseActive);
        Press(Key.UpArrow); Step(); Release(Key.UpArrow);
        Assert.False(ui.IsMouseActive);
        MouseScrollDelta = Vector2.up; Step(); MouseScrollDelta = Vector2.zero;
        Assert.True(ui.IsMouseActive);

        float h = P.ColourHValue;
        // Holding G changes the hue once, and the 0.8 s hold does not re-roll it.
        Press(Key.G); Step();
        Assert.NotEqual(h, h = P.ColourHValue);
        Run(0.8f);
        Assert.Equal(h, P.ColourHValue);
        Release(Key.G);

        ui.LockTransitions = true; Step(); Assert.False(ui.Controls.Enabled); ui.LockTransitions = false;
        ui.LoadScreen.SetActive(true); Step(); Assert.False(ui.Controls.Enabled); ui.LoadScreen.SetActive(false);
        // Two steps let the dialogue open; after that, G leaves the hue alone.
        Scene.Dialogue.ShowInformational("", "Ok", () => { }); Step(); Step();
        h = P.ColourHValue;
        Press(Key.G); Step();
        Assert.Equal(h, P.ColourHValue);
    }
}
