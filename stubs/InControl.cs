// Stand-in for InControl (input actions, bindings and devices), a small working replacement driven by the simulated keyboard, mouse and controller in Headless.SimInput.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None,
        Escape, Return, Space,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        A, D, G, S, W,
    }

    public enum Mouse { None, LeftButton }

    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        Action1, Action2, Action3, Action4,
        RightTrigger, Command,
    }

    public enum InputDeviceClass { Unknown, Controller, Remote, Keyboard, Mouse }

    public enum InputDeviceStyle { Unknown, XboxOne, PlayStation4 }

    /// <summary>A key with the modifiers held with it.</summary>
    public struct KeyCombo
    {
        readonly Key[] keys;

        public KeyCombo(params Key[] keys) { this.keys = keys; }

        public int IncludeCount => keys == null ? 0 : keys.Length;

        public Key GetInclude(int index) => keys[index];

        internal bool IsPressed
        {
            get
            {
                if (IncludeCount == 0) return false;
                foreach (var k in keys) { if (!Headless.SimInput.IsHeld(k)) return false; }
                return true;
            }
        }

        /// <summary>The keys held right now, modifiers counted as keys.</summary>
        public static KeyCombo Detect(bool modifiersAsKeys) => new KeyCombo(Headless.SimInput.HeldKeys().ToArray());
    }

    public abstract class BindingSource
    {
        internal bool wasActive;
        internal abstract float GetValue();
        internal abstract InputDeviceClass DeviceClass { get; }
        internal virtual InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;
    }

    public class KeyBindingSource : BindingSource
    {
        public KeyCombo Control { get; protected set; }
        public KeyBindingSource(KeyCombo control) { Control = control; }
        internal override float GetValue() => Control.IsPressed ? 1f : 0f;
        internal override InputDeviceClass DeviceClass => InputDeviceClass.Keyboard;
    }

    public class MouseBindingSource : BindingSource
    {
        public Mouse Control { get; protected set; }
        public MouseBindingSource(Mouse control) { Control = control; }
        internal override float GetValue() => Headless.SimInput.IsHeld(Control) ? 1f : 0f;
        internal override InputDeviceClass DeviceClass => InputDeviceClass.Mouse;
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; protected set; }
        public DeviceBindingSource(InputControlType control) { Control = control; }
        internal override float GetValue() => InputManager.ActiveDevice.GetControl(Control).Value;
        internal override InputDeviceClass DeviceClass => InputDeviceClass.Controller;
        internal override InputDeviceStyle DeviceStyle => InputManager.ActiveDevice.DeviceStyle;
    }

    public class InputControl
    {
        readonly InputDevice device;
        public readonly InputControlType Target;
        public readonly string Handle;

        internal InputControl(InputDevice device, InputControlType target, string handle)
        {
            this.device = device;
            Target = target;
            Handle = handle;
        }

        public float Value => device.IsConnected ? Headless.SimInput.ControlValue(Target) : 0f;
    }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice(InputDeviceClass.Unknown, InputDeviceStyle.Unknown);

        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        public InputDeviceClass DeviceClass { get; }
        public InputDeviceStyle DeviceStyle { get; }
        public bool IsConnected => this != Null && InputManager.ActiveDevice == this;

        internal InputDevice(InputDeviceClass deviceClass, InputDeviceStyle style)
        {
            DeviceClass = deviceClass;
            DeviceStyle = style;
        }

        public InputControl GetControl(InputControlType type)
        {
            if (!controls.TryGetValue(type, out var control))
            {
                control = new InputControl(this, type, HandleFor(DeviceStyle, type));
                controls[type] = control;
            }
            return control;
        }

        static string HandleFor(InputDeviceStyle style, InputControlType type)
        {
            int face = type - InputControlType.Action1;
            // Only the four face buttons get a handle in this stub. Every other control, and every
            // face button on an unknown style, gets an empty string, whereas InControl names those
            // controls too.
            if (face < 0 || face > 3) return "";
            switch (style)
            {
                case InputDeviceStyle.XboxOne:
                    return new[] { "A", "B", "X", "Y" }[face];
                case InputDeviceStyle.PlayStation4:
                    return new[] { "Cross", "Circle", "Square", "Triangle" }[face];
                default:
                    return "";
            }
        }
    }

    public static class InputManager
    {
        static readonly List<PlayerActionSet> sets = new List<PlayerActionSet>();
        /// <summary>
        /// This stub holds at most one controller, and it counts as connected only while it is this
        /// active device. InControl tracks every attached device.
        /// </summary>
        internal static InputDevice controller;

        /// <summary>The connected controller, or InputDevice.Null.</summary>
        public static InputDevice ActiveDevice => controller ?? InputDevice.Null;

        internal static void Register(PlayerActionSet set) { sets.Add(set); }

        /// <summary>Called once at the start of every frame, after Time has advanced.</summary>
        internal static void UpdateFrame()
        {
            foreach (var set in sets.ToArray()) set.Update();
        }

        /// <summary>Forgets every action set and resets the simulated devices (between tests).</summary>
        internal static void Reset()
        {
            sets.Clear();
            Headless.SimInput.ResetDevices();
        }
    }

    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();

        public ReadOnlyCollection<PlayerAction> Actions { get; }
        public bool Enabled { get; set; } = true;
        public InputDeviceClass LastDeviceClass { get; private set; } = InputDeviceClass.Unknown;
        public InputDeviceStyle LastDeviceStyle { get; private set; } = InputDeviceStyle.Unknown;

        protected PlayerActionSet()
        {
            Actions = actions.AsReadOnly();
            InputManager.Register(this);
        }

        protected PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            return new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
        }

        internal void Update()
        {
            foreach (var action in actions)
            {
                var source = action.Update();
                if (source != null && Enabled)
                {
                    LastDeviceClass = source.DeviceClass;
                    LastDeviceStyle = source.DeviceStyle;
                }
            }
        }
    }

    /// <summary>
    /// One action fed by its bindings. State changes once a frame; reads are masked while the owner
    /// is disabled (the state keeps following the devices, so a key held across re-enabling is
    /// not a new press).
    /// </summary>
    public class PlayerAction
    {
        internal const float PressThreshold = 0.001f;

        readonly List<BindingSource> bindings = new List<BindingSource>();
        float value;
        bool pressed, lastPressed, repeated;
        float nextRepeatTime;

        public string Name { get; }
        public PlayerActionSet Owner { get; }
        public float FirstRepeatDelay = 0.8f;
        public float RepeatDelay = 0.1f;
        public ReadOnlyCollection<BindingSource> UnfilteredBindings { get; }

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            UnfilteredBindings = bindings.AsReadOnly();
        }

        public void AddDefaultBinding(params Key[] keys) { bindings.Add(new KeyBindingSource(new KeyCombo(keys))); }
        public void AddDefaultBinding(Mouse control) { bindings.Add(new MouseBindingSource(control)); }
        public void AddDefaultBinding(InputControlType control) { bindings.Add(new DeviceBindingSource(control)); }

        bool On => Owner.Enabled;
        public float Value => On ? value : 0f;
        public bool IsPressed => On && pressed;
        public bool WasPressed => On && pressed && !lastPressed;
        public bool WasRepeated => On && repeated;
        public bool WasReleased => On && !pressed && lastPressed;

        /// <summary>Reads the bindings; returns the binding that became active this frame, if any.</summary>
        internal BindingSource Update()
        {
            BindingSource newlyActive = null;
            float v = 0f;
            foreach (var binding in bindings)
            {
                float bv = binding.GetValue();
                bool active = bv > PressThreshold;
                if (active && !binding.wasActive) newlyActive = binding;
                binding.wasActive = active;
                v = System.MathF.Max(v, bv);
            }

            float now = Time.unscaledTime;
            value = v;
            lastPressed = pressed;
            pressed = v > PressThreshold;
            repeated = false;
            if (pressed && !lastPressed)
            {
                nextRepeatTime = now + FirstRepeatDelay;
            }
            else if (pressed && now + 1e-4f >= nextRepeatTime) // tolerate float drift in summed frame times
            {
                repeated = true;
                nextRepeatTime += RepeatDelay;
                if (nextRepeatTime <= now) nextRepeatTime = now + RepeatDelay;
            }
            return newlyActive;
        }
    }

    /// <summary>
    /// Two axes from four actions, (posX - negX, posY - negY), kept inside the unit circle as
    /// InControl's circular dead zone does, so a keyboard diagonal is not faster.
    /// </summary>
    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negX, posX, negY, posY;

        internal PlayerTwoAxisAction(PlayerAction negX, PlayerAction posX, PlayerAction negY, PlayerAction posY)
        {
            this.negX = negX;
            this.posX = posX;
            this.negY = negY;
            this.posY = posY;
        }

        public Vector2 Value
        {
            get
            {
                float x = posX.Value - negX.Value, y = posY.Value - negY.Value;
                float m = System.MathF.Sqrt(x * x + y * y);
                return m > 1f ? new Vector2(x / m, y / m) : new Vector2(x, y);
            }
        }
    }
}

namespace Headless
{
    using InControl;

    /// <summary>Simulated keyboard, mouse and one controller, read by InControl and UnityEngine.Input.</summary>
    public static class SimInput
    {
        public static Vector3 MousePosition;
        public static Vector2 MouseScrollDelta;

        static readonly SortedSet<Key> keys = new SortedSet<Key>();
        static readonly HashSet<Mouse> buttons = new HashSet<Mouse>();
        static readonly Dictionary<InputControlType, float> controls = new Dictionary<InputControlType, float>();

        public static void Press(Key key) { if (key != Key.None) keys.Add(key); }
        public static void Release(Key key) { keys.Remove(key); }
        public static void Press(Mouse button) { if (button != Mouse.None) buttons.Add(button); }
        public static void Release(Mouse button) { buttons.Remove(button); }

        /// <summary>Sets a controller control's value (0 releases it).</summary>
        public static void SetControl(InputControlType control, float value)
        {
            if (value == 0f) controls.Remove(control);
            else controls[control] = value;
        }

        public static void SetLeftStick(Vector2 v)
        {
            SetStick(v, InputControlType.LeftStickLeft, InputControlType.LeftStickRight, InputControlType.LeftStickDown, InputControlType.LeftStickUp);
        }

        public static void SetRightStick(Vector2 v)
        {
            SetStick(v, InputControlType.RightStickLeft, InputControlType.RightStickRight, InputControlType.RightStickDown, InputControlType.RightStickUp);
        }

        static void SetStick(Vector2 v, InputControlType left, InputControlType right, InputControlType down, InputControlType up)
        {
            SetControl(right, System.MathF.Max(v.x, 0f));
            SetControl(left, System.MathF.Max(-v.x, 0f));
            SetControl(up, System.MathF.Max(v.y, 0f));
            SetControl(down, System.MathF.Max(-v.y, 0f));
        }

        public static void ConnectController(InputDeviceStyle style)
        {
            InputManager.controller = new InputDevice(InputDeviceClass.Controller, style);
        }

        /// <summary>Releases every key, mouse button and controller control; the controller stays connected.</summary>
        public static void ReleaseAll()
        {
            keys.Clear();
            buttons.Clear();
            controls.Clear();
        }

        public static bool IsHeld(Key key) => keys.Contains(key);

        public static bool IsHeld(Mouse button) => buttons.Contains(button);

        /// <summary>The raw value set for a controller control (whether or not one is connected).</summary>
        public static float ControlValue(InputControlType control) => controls.TryGetValue(control, out var v) ? v : 0f;

        internal static List<Key> HeldKeys() => new List<Key>(keys);

        internal static void ResetDevices()
        {
            ReleaseAll();
            InputManager.controller = null;
            MousePosition = default;
            MouseScrollDelta = default;
        }
    }
}
