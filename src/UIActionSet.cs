/*
 * Defines the menu input actions and their default keyboard and gamepad bindings. The constructor
 * is private, so Create is the only way to get a set. Create builds the actions and then attaches
 * bindings, putting directions on the arrow keys, both sticks and the D-pad.
 */
using UnityEngine;
using InControl;

public class UIActionSet : PlayerActionSet
{
    public PlayerAction StartGame;
    public PlayerAction Confirm;
    public PlayerAction Cancel;
    public PlayerAction Menu;
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerAction ChangePalette;

    private UIActionSet()
    {
        StartGame = CreatePlayerAction("Start");
        Confirm = CreatePlayerAction("Confirm");
        Cancel = CreatePlayerAction("Cancel");
        Menu = CreatePlayerAction("Menu");
        Left = CreatePlayerAction("Left");
        Right = CreatePlayerAction("Right");
        Up = CreatePlayerAction("Up");
        Down = CreatePlayerAction("Down");
        ChangePalette = CreatePlayerAction("Change Palette");
        // Holding the palette control repeats no faster than once every 0.2 s.
        ChangePalette.RepeatDelay = 0.2f;
    }

    public static UIActionSet Create()
    {
        UIActionSet set = new UIActionSet();
        // Starting a game has only a gamepad binding, the right trigger.
        set.StartGame.AddDefaultBinding(InputControlType.RightTrigger);
        set.Confirm.AddDefaultBinding(Key.Return);
        set.Confirm.AddDefaultBinding(InputControlType.Action1);
        // Escape is bound to both Cancel and Menu, so one press triggers both actions.
        set.Cancel.AddDefaultBinding(Key.Escape);
        set.Cancel.AddDefaultBinding(InputControlType.Action2);
        set.Menu.AddDefaultBinding(Key.Escape);
        set.Menu.AddDefaultBinding(InputControlType.Command);
        set.Left.AddDefaultBinding(Key.LeftArrow);
        set.Right.AddDefaultBinding(Key.RightArrow);
        set.Up.AddDefaultBinding(Key.UpArrow);
        set.Down.AddDefaultBinding(Key.DownArrow);
        set.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        set.Left.AddDefaultBinding(InputControlType.RightStickLeft);
        set.Left.AddDefaultBinding(InputControlType.DPadLeft);
        set.Right.AddDefaultBinding(InputControlType.LeftStickRight);
        set.Right.AddDefaultBinding(InputControlType.RightStickRight);
        set.Right.AddDefaultBinding(InputControlType.DPadRight);
        set.Up.AddDefaultBinding(InputControlType.LeftStickUp);
        set.Up.AddDefaultBinding(InputControlType.RightStickUp);
        set.Up.AddDefaultBinding(InputControlType.DPadUp);
        set.Down.AddDefaultBinding(InputControlType.LeftStickDown);
        set.Down.AddDefaultBinding(InputControlType.RightStickDown);
        set.Down.AddDefaultBinding(InputControlType.DPadDown);
        // A held direction waits twice the normal interval before its first repeat: a RepeatDelay
        // of 0.1 s gives a first repeat after 0.2 s, then one every 0.1 s.
        set.Left.FirstRepeatDelay = set.Left.RepeatDelay * 2f;
        set.Right.FirstRepeatDelay = set.Right.RepeatDelay * 2f;
        set.Up.FirstRepeatDelay = set.Up.RepeatDelay * 2f;
        set.Down.FirstRepeatDelay = set.Down.RepeatDelay * 2f;
        set.ChangePalette.AddDefaultBinding(Key.G);
        // Palette change is on G or the fourth face button.
        set.ChangePalette.AddDefaultBinding(InputControlType.Action4);
        return set;
    }
}
