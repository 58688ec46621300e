using Headless;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = UIManager.Screen;

public class ScreenTests : SceneTest
{
    [Fact]
    public void PushedScreensSlideInAndPopBack()
    {
        var ui = Scene.UI; Host.Step();
        var menu = ui.Screens[S.MenuMain];
        ui.PushTransition(S.InGameUI, S.MenuMain);
        Assert.Equal((2, S.MenuMain), (ui.StackCount(), ui.CurrentScreen));
        Assert.True(menu.gameObject.activeSelf && ui.Transitioning && menu.transform.localPosition.y < 0f);
        Host.Run(0.72f);
        Assert.False(ui.Screens[S.StartGame].gameObject.activeSelf || ui.Transitioning);
        Assert.Equal(0f, menu.transform.localPosition.y);
        ui.PopStack(); Host.Run(0.72f);
        Assert.Equal(S.InGameUI, ui.CurrentScreen);
        Assert.True(ui.Screens[S.InGameUI].gameObject.activeSelf && !menu.gameObject.activeSelf);
        ui.ClearStack();
        Assert.Equal(0, ui.StackCount());

        bool shown = false, activeOnHide = false;
        menu.Show(() => shown = true);
        Assert.False(shown);
        Host.Run(0.72f);
        menu.Hide(() => activeOnHide = menu.gameObject.activeSelf);
        Host.Run(0.72f);
        Assert.True(shown && activeOnHide && !menu.gameObject.activeSelf);
    }

    [Fact]
    public void StackKeepsOneOfATopScreenAndRefusesChangesWhileMovingOrLocked()
    {
        var ui = Scene.UI; Host.Step();
        ui.PushTransition(S.InGameUI, S.InGameUI);
        ui.PushTransition(S.MenuMain); ui.PopStack(); ui.ShowScreen(S.EndGame); ui.ClearStack();
        Assert.Equal((1, S.InGameUI), (ui.StackCount(), ui.CurrentScreen));
        Host.Run(0.72f);
        ui.PushTransition(S.InGameUI);
        Assert.Equal(1, ui.StackCount());
        Host.Run(0.72f);
        ui.LockTransitions = true;
        ui.PushTransition(S.MenuMain); ui.ShowScreen(S.EndGame); ui.ClearStack();
        Assert.Equal((1, S.InGameUI), (ui.StackCount(), ui.CurrentScreen));
        Assert.False(ui.Screens[S.MenuMain].gameObject.activeSelf || ui.Screens[S.EndGame].gameObject.activeSelf);
    }

    [Fact]
    public void MouseTurnsMouseModeOnMenuKeysOffAndGRerollsPalette()
    {
        var ui = Scene.UI; Host.Step();
        SimInput.MousePosition = new Vector3(5f, 5f, 0f); Host.Step();
        Assert.True(ui.IsMouseActive);
        SimInput.Press(Key.UpArrow); Host.Step(); SimInput.Release(Key.UpArrow);
        Assert.False(ui.IsMouseActive);
        SimInput.MouseScrollDelta = Vector2.up; Host.Step(); SimInput.MouseScrollDelta = Vector2.zero;
        Assert.True(ui.IsMouseActive);

        float h = ColourPaletteSprite.ColourHValue;
        SimInput.Press(Key.G); Host.Step();
        Assert.NotEqual(h, h = ColourPaletteSprite.ColourHValue);
        Host.Run(0.8f);
        Assert.NotEqual(h, ColourPaletteSprite.ColourHValue);
        SimInput.Release(Key.G);

        foreach (var block in new System.Action<bool>[] { b => ui.LockTransitions = b, b => ui.LoadScreen.SetActive(b) })
        {
            block(true); Host.Step();
            Assert.False(ui.Controls.Enabled);
            block(false);
        }
        Scene.Dialogue.ShowInformational("", "Ok", () => { }); Host.Step(); Host.Step();
        h = ColourPaletteSprite.ColourHValue;
        SimInput.Press(Key.G); Host.Step();
        Assert.Equal(h, ColourPaletteSprite.ColourHValue);
    }

    [Fact]
    public void FaderTurnsBlackThenClears()
    {
        Host.Run(1.1f);
        var image = Scene.Game.Fader.GetComponent<Image>();
        Scene.Game.Fader.FadeFromBlack();
        Assert.Equal(Color.black, image.color);
        Host.Run(0.5f);
        Assert.InRange(image.color.a, 0.01f, 0.99f);
        Host.Run(0.52f);
        Assert.Equal(0f, image.color.a);
    }
}
