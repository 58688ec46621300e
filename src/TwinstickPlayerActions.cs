/*
 * Defines the player's InControl action set: four directional actions each for moving and aiming
 * combine into two-axis Move and Aim values, plus Fire and Dash buttons. The constructor is
 * private and only creates the named actions, so callers go through Create, which adds the default
 * keyboard, mouse and controller bindings. TwinstickPlayer reads Move, Aim, Fire and Dash from the
 * set this returns.
 */
using InControl;
using UnityEngine;

public class TwinstickPlayerActions : PlayerActionSet
{
    public PlayerAction MoveUp;
    public PlayerAction MoveDown;
    public PlayerAction MoveLeft;
    public PlayerAction MoveRight;
    public PlayerTwoAxisAction Move;
    public PlayerAction AimUp;
    public PlayerAction AimDown;
    public PlayerAction AimLeft;
    public PlayerAction AimRight;
    public PlayerTwoAxisAction Aim;
    public PlayerAction Fire;
    public PlayerAction Dash;

    TwinstickPlayerActions()
    {
        MoveUp = CreatePlayerAction("Move Up");
        MoveDown = CreatePlayerAction("Move Down");
        MoveLeft = CreatePlayerAction("Move Left");
        MoveRight = CreatePlayerAction("Move Right");
        // Argument order is negative x, positive x, negative y, positive y, so MoveUp gives +y.
        Move = CreateTwoAxisPlayerAction(MoveLeft, MoveRight, MoveDown, MoveUp);

        AimUp = CreatePlayerAction("Aim Up");
        AimDown = CreatePlayerAction("Aim Down");
        AimLeft = CreatePlayerAction("Aim Left");
        AimRight = CreatePlayerAction("Aim Right");
        Aim = CreateTwoAxisPlayerAction(AimLeft, AimRight, AimDown, AimUp);

        Fire = CreatePlayerAction("Fire");
        Dash = CreatePlayerAction("Dash");
    }

    public static TwinstickPlayerActions Create()
    {
        var actions = new TwinstickPlayerActions();

        // Each direction gets WASD, arrow keys, left stick and d-pad.
        actions.MoveUp.AddDefaultBinding(Key.W);
        actions.MoveUp.AddDefaultBinding(Key.UpArrow);
        actions.MoveUp.AddDefaultBinding(InputControlType.LeftStickUp);
        actions.MoveUp.AddDefaultBinding(InputControlType.DPadUp);
        actions.MoveDown.AddDefaultBinding(Key.S);
        actions.MoveDown.AddDefaultBinding(Key.DownArrow);
        actions.MoveDown.AddDefaultBinding(InputControlType.LeftStickDown);
        actions.MoveDown.AddDefaultBinding(InputControlType.DPadDown);

        actions.MoveLeft.AddDefaultBinding(Key.A);
        actions.MoveLeft.AddDefaultBinding(Key.LeftArrow);
        actions.MoveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
        actions.MoveLeft.AddDefaultBinding(InputControlType.DPadLeft);
        actions.MoveRight.AddDefaultBinding(Key.D);
        actions.MoveRight.AddDefaultBinding(Key.RightArrow);
        actions.MoveRight.AddDefaultBinding(InputControlType.LeftStickRight);
        actions.MoveRight.AddDefaultBinding(InputControlType.DPadRight);

        // Aim has only right-stick bindings; mouse aiming reads the cursor position in
        // TwinstickPlayer instead.
        actions.AimUp.AddDefaultBinding(InputControlType.RightStickUp);
        actions.AimDown.AddDefaultBinding(InputControlType.RightStickDown);
        actions.AimLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        actions.AimRight.AddDefaultBinding(InputControlType.RightStickRight);

        // Fire: left mouse button or right trigger.
        actions.Fire.AddDefaultBinding(Mouse.LeftButton);
        actions.Fire.AddDefaultBinding(InputControlType.RightTrigger);

        actions.Dash.AddDefaultBinding(Key.Space);
        // Dash: space bar or the controller's Action1 button.
        actions.Dash.AddDefaultBinding(InputControlType.Action1);

        return actions;
    }
}
