/*
 * Turns an input action's bindings into prompt sprites for the kind of device the player last
 * used. GetButtonImages picks a device class and style, then sends each binding to the matching
 * lookup: device bindings go through the two-level button-then-style map, mouse bindings through
 * the mouse map and key bindings through the key map. A binding with no entry in its map adds no
 * sprite. A static helper gives a readable name for a controller button.
 */
using System.Collections.Generic;
using InControl;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

/// <summary>
/// Lets instances be created as assets from the editor's create menu, so the mappings live in an
/// asset rather than on a scene object.
/// </summary>
[CreateAssetMenu]
public class ButtonImageMap : ScriptableObject
{
    /// <summary>
    /// Each dictionary gets a concrete non-generic subclass so it can be marked serializable and
    /// edited on the asset.
    /// </summary>
    [System.Serializable]
    public class StyleToSpriteMap : SerializableDictionaryBase<InputDeviceStyle, Sprite> { }
    /// <summary>
    /// Two levels, the control and then the device style, so one button can show a different sprite
    /// for each controller style.
    /// </summary>
    [System.Serializable]
    public class ButtonToSpriteMap : SerializableDictionaryBase<InputControlType, StyleToSpriteMap> { }
    [System.Serializable]
    public class KeyToSpriteMap : SerializableDictionaryBase<Key, Sprite> { }
    [System.Serializable]
    public class MouseToSpriteMap : SerializableDictionaryBase<Mouse, Sprite> { }
    
    public ButtonToSpriteMap ButtonMappings = new ButtonToSpriteMap();
    public KeyToSpriteMap KeyMappings = new KeyToSpriteMap();
    public MouseToSpriteMap MouseMappings = new MouseToSpriteMap();

    /// <summary>
    /// Returns sprites in binding order. Each binding adds nothing, one sprite or, for keys,
    /// several sprites, and bindings for the other device group are skipped.
    /// </summary>
    public List<Sprite> GetButtonImages(PlayerAction action)
    {
        // lastDeviceClass and lastDeviceStyle might be None,
        // so we'll fall back to the current active device, just
        // incase we haven't pressed anything yet. This allows
        // button prompts in menus before a button is pressed.
        var deviceClass = action.Owner.LastDeviceClass;
        var deviceStyle = action.Owner.LastDeviceStyle;
        if (deviceClass == InputDeviceClass.Unknown)
        {
            deviceClass = InputManager.ActiveDevice.DeviceClass;
            deviceStyle = InputManager.ActiveDevice.DeviceStyle;
        }
        if(deviceClass == InputDeviceClass.Unknown)
        {
            // Asume Keyboard/Mouse
            deviceClass = InputDeviceClass.Keyboard;
            // The style only matters for controller lookups, so Unknown has no effect on the
            // keyboard and mouse paths.
            deviceStyle = InputDeviceStyle.Unknown;
        }

        var sprites = new List<Sprite>();
        foreach (var binding in action.UnfilteredBindings)
        {
            // Controller sprites are added only when the chosen class is Controller, so a keyboard
            // player never sees gamepad bindings.
            if (binding is DeviceBindingSource &&
                deviceClass == InputDeviceClass.Controller)
            {
                var img = GetControllerImage(binding as DeviceBindingSource, deviceStyle);
                if (img != null)
                {
                    sprites.Add(img);
                }
            }
            if (binding is MouseBindingSource)
            {
                // Mouse and Keyboard are treated as one group, so a mouse user also gets key
                // prompts and a keyboard user gets mouse prompts.
                if (deviceClass == InputDeviceClass.Mouse || deviceClass == InputDeviceClass.Keyboard)
                {
                    var img = GetMouseImage(binding as MouseBindingSource);
                    if (img != null)
                    {
                        sprites.Add(img);
                    }
                }
            }
            if (binding is KeyBindingSource)
            {
                if (deviceClass == InputDeviceClass.Keyboard || deviceClass == InputDeviceClass.Mouse)
                {
                    // The is-check above guarantees a non-null source, so this returns a list and
                    // never null.
                    var imgs = GetKeyboardImages(binding as KeyBindingSource);
                    sprites.AddRange(imgs);
                }
            }
        }
        return sprites;
    }

    /// <summary>
    /// Returns null only for a null source; otherwise it returns a list, which is empty when no
    /// included key has a sprite.
    /// </summary>
    public List<Sprite> GetKeyboardImages(KeyBindingSource source)
    {
        if (source == null) { return null; }

        var sprites = new List<Sprite>();

        // Keys can have multiple includes (shift+7 for &)
        for (int i = 0; i < source.Control.IncludeCount; i++)
        {
            var includedKey = source.Control.GetInclude(i);
            // Keys without a sprite are skipped, so a combination with only one mapped key yields
            // one sprite.
            if (KeyMappings.TryGetValue(includedKey, out var includedSprite))
            {
                sprites.Add(includedSprite);
            }
        }

        return sprites;
    }

   

    /// <summary>
    /// Returns null when the source is null or the mouse control has no entry.
    /// </summary>
    public Sprite GetMouseImage(MouseBindingSource source)
    {
        if (source == null) { return null; }
        if (MouseMappings.TryGetValue(source.Control, out var sprite))
        {
            return sprite;
        }
        return null;
    }

    /// <summary>
    /// Needs entries for both the control and the exact style. There is no fallback to another
    /// style, so a style missing from the inner map gives null.
    /// </summary>
    public Sprite GetControllerImage(DeviceBindingSource source, InputDeviceStyle style)
    {
        if (source == null) { return null; }

        if (ButtonMappings.TryGetValue(source.Control, out var map))
        {
            if(map.TryGetValue(style, out var sprite))
            {
                return sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Prefers the device control's handle text and uses the enum name when there is no device or
    /// the handle is empty.
    /// </summary>
    public static string GetButtonDisplayName(InputControlType button, InputDevice device)
    {
        if(device == null) { return button.ToString(); }
        var handle = device.GetControl(button).Handle;
        if(string.IsNullOrEmpty(handle)) { return button.ToString(); }
        return handle;
    }
}
