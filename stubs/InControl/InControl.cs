// Stand-in for InControl: the active device is an idle controller whose controls are never null and
// never pressed (keyboard and mouse go through UnityEngine.Input).
namespace InControl
{
    public class OneAxisInputControl
    {
        public float Value { get; internal set; }
        public float LastValue { get; internal set; }
        public bool IsPressed => Value > 0.5f;
        public bool WasPressed => IsPressed && LastValue <= 0.5f;
        public static implicit operator float(OneAxisInputControl c) => c.Value;
    }
    public class InputControl : OneAxisInputControl { }
    public enum InputControlType { Action1, Action2, Action3, Action4, Options, Command, LeftBumper, RightBumper, LeftTrigger, RightTrigger }
    public class InputDevice
    {
        readonly System.Collections.Generic.Dictionary<InputControlType, InputControl> controls = new System.Collections.Generic.Dictionary<InputControlType, InputControl>();
        /// <summary>
        /// An unknown type gets a new idle control, stored so later calls return the same object;
        /// InControl gives InputControl.Null for a control the device lacks.
        /// </summary>
        public InputControl GetControl(InputControlType t) => controls.TryGetValue(t, out var c) ? c : controls[t] = new InputControl();
        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        public InputControl Action3 => GetControl(InputControlType.Action3);
        public InputControl Action4 => GetControl(InputControlType.Action4);
        public InputControl Command => GetControl(InputControlType.Command);
        public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);
        public InputControl RightBumper => GetControl(InputControlType.RightBumper);
        public InputControl LeftTrigger => GetControl(InputControlType.LeftTrigger);
        public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);
        public InputControl DPadUp { get; } = new InputControl();
        public InputControl DPadDown { get; } = new InputControl();
        public InputControl DPadLeft { get; } = new InputControl();
        public InputControl DPadRight { get; } = new InputControl();
        public InputControl LeftStickUp { get; } = new InputControl();
        public InputControl LeftStickDown { get; } = new InputControl();
        public InputControl LeftStickLeft { get; } = new InputControl();
        public InputControl LeftStickRight { get; } = new InputControl();
        public OneAxisInputControl LeftStickX { get; } = new OneAxisInputControl();
        public OneAxisInputControl LeftStickY { get; } = new OneAxisInputControl();
    }
    /// <summary>
    /// This component is empty. InControl's manager sets up and updates InputManager each frame,
    /// and the idle device here needs neither.
    /// </summary>
    public class InControlManager : UnityEngine.MonoBehaviour { }
    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; } = new InputDevice();
    }
}
