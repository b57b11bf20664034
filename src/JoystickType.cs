/// <summary>
/// Joystick behaviour kinds: fixed in place, floating, or dynamic.
/// </summary>
public enum JoystickType { Fixed, Floating, Dynamic }
