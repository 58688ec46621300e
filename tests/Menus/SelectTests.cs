/*
 * Tests weapon selection, the in-game controls prompt and the ButtonImageMap lookups from an input
 * action to sprites. Saved settings in FancyQualitySettings are written before the first Step so
 * the weapon list reads them when it starts. Lookups use the keyboard until a controller is the
 * device in use, then that controller's images. An action with nothing mapped gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using static Headless.Host;
using static Headless.SimInput;
using InControl;
using static InControl.InputControlType;
using static ButtonImageMap;
using UnityEngine;
using Xunit;
using F = FancyQualitySettings;

public class SelectTests : SceneTest
{
    static string[] Names(List<Sprite> sprites) => sprites.Select(s => s.name).ToArray();

    [Fact]
    public void WeaponSelectMarksLockedAndEquipsEveryPlayer()
    {
        // A total score of 3000 unlocks the first three weapons, so only Boomerang shows its lock
        // icon.
        F.SetVariable(F.Setting.TotalScore, 3000);
        var ws = Scene.WeaponSelect;
        // A second player is added so that the selection must equip every player.
        Scene.Game.Players.Add(Object.Instantiate(Scene.Player));
        Step();
        // The four items are children 1 to 4 of the weapon list.
        var items = Enumerable.Range(1, 4).Select(i => ws.transform.GetChild(i).GetComponent<WeaponSelectItem>()).ToArray();
        Assert.Equal(new[] { "Blaster", "Shotgun", "Laser", "Boomerang" }, items.Select(i => i.NameLabel.text));
        Assert.Same(Scene.Laser.Icon, items[2].Icon.sprite);
        Assert.Equal(new[] { false, false, false, true }, items.Select(i => i.LockedIcon.activeSelf));
        Assert.Same(items[0], ws.Selected);
        Assert.False(ws.LeftArrow.activeSelf);
        // One right move followed by 0.5 s selects Shotgun, saves index 1, equips both players and
        // shows both arrows.
        Press(Key.RightArrow); Step(); Release(Key.RightArrow); Run(0.5f);
        Assert.Same(items[1], ws.Selected);
        Assert.Equal(1, F.GetVariable<int>(F.Setting.SelectedWeapon));
        Assert.All(Scene.Game.Players, p => Assert.Equal("Shotgun", p.Weapon.DisplayName));
        Assert.True(ws.LeftArrow.activeSelf && ws.RightArrow.activeSelf);
        // The selected item fades up to almost opaque, and the item it left fades to about 0.2.
        Assert.InRange(items[1].GetComponent<CanvasGroup>().alpha, 0.95f, 1f);
        Assert.InRange(items[0].GetComponent<CanvasGroup>().alpha, 0.2f, 0.25f);
    }

    [Fact]
    public void BadSavedWeaponFallsBackToLastUnlockedHeldKeyMovesOnce()
    {
        // Score 1000 unlocks only Blaster and Shotgun. Saved index 9 is out of range and falls
        // back to Shotgun, the last unlocked weapon.
        F.SetVariable(F.Setting.TotalScore, 1000);
        F.SetVariable(F.Setting.SelectedWeapon, 9);
        Step();
        Assert.Equal("Shotgun", Scene.WeaponSelect.Selected.NameLabel.text);
        // Holding right for 1.5 s moves only once, and the selection can move onto the locked
        // Laser.
        Press(Key.RightArrow); Run(1.5f);
        Assert.Equal("Laser", Scene.WeaponSelect.Selected.NameLabel.text);
        // A rebuilt scene reading the same settings starts on Shotgun again, not Laser.
        var scene = ArenaScene.Build(); Step();
        Assert.Equal("Shotgun", scene.WeaponSelect.Selected.NameLabel.text);
    }

    [Fact]
    public void PromptShowsKeyboardHintsOrTheControllersImages()
    {
        var p = Scene.Prompt; Step();
        Scene.UI.ShowScreen(UIManager.Screen.InGameUI, false);
        // A keyboard key shows the WASD and mouse hints, and a PlayStation 4 controller swaps them
        // for its images.
        Press(Key.W); Step(); Release(Key.W);
        Assert.True(p.WASD.activeSelf && p.MouseClick.activeSelf && !p.Move.gameObject.activeSelf);
        ConnectController(InputDeviceStyle.PlayStation4); Step();
        Assert.True(!p.WASD.activeSelf && p.Shoot.gameObject.activeSelf);
        Assert.Equal(("PlayStation4.Move", "PlayStation4.Colours"), (p.Move.sprite.name, p.Colours.sprite.name));
    }

    [Fact]
    public void ImagesFollowTheDeviceInUse()
    {
        Step();
        var map = Scene.UI.ButtonImages; var c = Scene.UI.Controls;
        // With no controller, Cancel maps to the Escape image.
        Assert.Equal(new[] { "Escape" }, Names(map.GetButtonImages(c.Cancel)));
        // DPadUp input makes the Xbox pad the active device.
        ConnectController(InputDeviceStyle.XboxOne); SetControl(DPadUp, 1f); Step();
        Assert.Equal(new[] { "XboxOne.Action1" }, Names(map.GetButtonImages(c.Confirm)));
        Assert.Equal("A", GetButtonDisplayName(Action1, InputManager.ActiveDevice));
    }

    [Fact]
    public void ImagesFallBackToActiveDeviceThenKeysAndSkipUnmapped()
    {
        Step();
        var map = Scene.UI.ButtonImages; var c = Scene.UI.Controls; var player = TwinstickPlayerActions.Create();
        // Fire maps to the mouse's left button, and Dash has no mapped image.
        Assert.Equal(new[] { "LeftButton" }, Names(map.GetButtonImages(player.Fire)));
        Assert.Empty(map.GetButtonImages(player.Dash));
        ConnectController(InputDeviceStyle.PlayStation4);
        // A controller that is only connected, with no input, still supplies the images. StartGame
        // has none.
        Assert.Equal(new[] { "PlayStation4.Command" }, Names(map.GetButtonImages(c.Menu)));
        Assert.Empty(map.GetButtonImages(c.StartGame));
        // A control with no friendlier name on this device, or any control with a null device,
        // gives the control's own name.
        Assert.Equal("DPadUp", GetButtonDisplayName(DPadUp, InputManager.ActiveDevice));
        Assert.Equal("Action1", GetButtonDisplayName(Action1, null));
    }
}
