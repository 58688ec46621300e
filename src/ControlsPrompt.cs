/*
 * Chooses each frame which set of on-screen control hints to show: the keyboard-and-mouse objects
 * or the controller images with per-device sprites. Update first settles an input mode from keys
 * held this frame, mouse activity or the active InControl device's style. It then toggles the two
 * groups and, for controllers, swaps in the sprites mapped to the remembered style. Mode and style
 * are static, so all instances share them and they outlive any one prompt.
 */
using InControl;
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControlsPrompt : MonoBehaviour
{
    /// <summary>
    /// Concrete non-generic subclass so the style-to-sprite dictionary can be serialized and edited
    /// in the Inspector.
    /// </summary>
    [Serializable]
    public class PlatformToControlMap : SerializableDictionaryBase<InputDeviceStyle, Sprite> { }

    public Image Move;
    public PlatformToControlMap MoveImages = new PlatformToControlMap();
    public Image Aim;
    public PlatformToControlMap AimImages = new PlatformToControlMap();
    public Image Shoot;
    public PlatformToControlMap ShootImages = new PlatformToControlMap();
    public Image Colours;
    public PlatformToControlMap ColourImages = new PlatformToControlMap();

    public GameObject WASD;
    public GameObject MouseMove;
    public GameObject MouseClick;
    public GameObject ColoursG;

    /// <summary>
    /// Starts as Unknown, which falls into the default branch, so the controller images show until
    /// some input is seen.
    /// </summary>
    static InputDeviceClass mode = InputDeviceClass.Unknown;
    static InputDeviceStyle style = InputDeviceStyle.Unknown;

    void Update()
    {
        // Captures keyboard keys held this frame; any such key switches the prompts to keyboard.
        var combo = KeyCombo.Detect(true);

        // Keyboard wins over a controller in the same frame; if neither branch matches, last
        // frame's mode stays.
        if (combo.IncludeCount > 0 || UIManager.Instance.IsMouseActive)
        {
            mode = InputDeviceClass.Keyboard;
        }
        else if (InputManager.ActiveDevice.DeviceStyle != InputDeviceStyle.Unknown)
        {
            mode = InputDeviceClass.Controller;
            // Style only changes on controller input, so after keyboard use the last controller's
            // sprites come back.
            style = InputManager.ActiveDevice.DeviceStyle;
        }

        switch (mode)
        {
            case InputDeviceClass.Keyboard:
            // Mouse shares the keyboard layout.
            case InputDeviceClass.Mouse:
                {
                    WASD.SetActive(true);
                    MouseMove.SetActive(true);
                    MouseClick.SetActive(true);
                    ColoursG.SetActive(true);

                    Move.gameObject.SetActive(false);
                    Aim.gameObject.SetActive(false);
                    Shoot.gameObject.SetActive(false);
                    Colours.gameObject.SetActive(false);
                    break;
                }
            default:
                WASD.SetActive(false);
                MouseMove.SetActive(false);
                MouseClick.SetActive(false);
                ColoursG.SetActive(false);
                Move.gameObject.SetActive(true);
                Aim.gameObject.SetActive(true);
                Shoot.gameObject.SetActive(true);
                Colours.gameObject.SetActive(true);

                // A style with no entry keeps whatever sprite the Image already had.
                if (MoveImages.TryGetValue(style, out var moveImage))
                {
                    Move.sprite = moveImage;
                }

                if (AimImages.TryGetValue(style, out var aimImage))
                {
                    Aim.sprite = aimImage;
                }

                if (ShootImages.TryGetValue(style, out var shootImage))
                {
                    Shoot.sprite = shootImage;
                }

                if (ColourImages.TryGetValue(style, out var colourImage))
                {
                    Colours.sprite = colourImage;
                }
                break;
        }
    }
}
