// Stand-in for Unity's Input System package (UnityEngine.InputSystem: InputAction, its
// CallbackContext and phases, InputActionMap, Pointer.current): own plain code so the project's
// scripts run outside Unity.
//
// Devices. There is one pointer, which is a mouse, a keyboard and a touch screen. Their state
// lives in the static class DeviceState, which the host (or a test) changes between frames:
//   DeviceState.SetPointer(Vector2 screen)          pointer moves to a screen point
//   DeviceState.SetButton(string button, bool down) the "left" or "middle" mouse button
//   DeviceState.Scroll(float dy)                    one wheel step of dy
//   DeviceState.SetMove(Vector2 v)                  the move keys (WASD / arrows), (0,0) = released
//   DeviceState.SetKey(char key, bool down)         a keyboard key, e.g. 'c'
//   DeviceState.SetTouches(Vector2[] points)        the fingers on the screen now (empty = none)
//   DeviceState.Reset()                             everything released, no action enabled (no events)
// A change fires, at once, the enabled InputActions bound to that control, as the Input System
// does when it processes the event:
//   Value action (Point, Move, ScrollWheel):  off its default value -> started then performed;
//       later changes -> performed; back to default -> canceled (value reads default).
//   Button action (Click, LeftClick, MiddleClick, Crouch): press -> started then performed;
//       release -> canceled.
//   PassThrough action: performed on every change.
//   Scroll(dy) is a wheel tick: the scroll control goes to (0, dy) and then back to (0, 0).
//   Disabling an action that is in progress fires canceled.
//   An action enabled while its control is already actuated starts on the control's next change.
// An exception thrown by a callback is logged and the other callbacks still run.
// Bindings understood: "<Pointer>/position", "<Pointer>/press" "<Mouse>/leftButton" (left),
// "<Mouse>/middleButton", "<Mouse>/scroll", "<Touchscreen>/press", "<Keyboard>/move" (the move keys
// as one Vector2), "<Keyboard>/<letter>".
// Per-frame state (Pointer.current.delta: the pointer movement since the last frame, touch
// deltas) is cleared at the end of each frame (PlayerLoop.OnFrameEnd).
// Touches do not move the pointer or press its button; the first finger down presses
// "<Touchscreen>/press" and the last one up releases it.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public string path { get; set; }
        public InputBinding(string path) { this.path = path; }
        public override string ToString() => path;
    }

    public class InputAction
    {
        private readonly List<InputBinding> _bindings = new List<InputBinding>();
        private object _value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (!string.IsNullOrEmpty(binding)) _bindings.Add(new InputBinding(binding));
        }

        public void AddBinding(string path) => _bindings.Add(new InputBinding(path));

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            _value = null;
            DeviceState.Register(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            DeviceState.Unregister(this);
            if (inProgress) Fire(InputActionPhase.Canceled, null);
            phase = InputActionPhase.Disabled;
            _value = null;
        }

        /// <summary>The value of the control driving the action while it is in progress, else default.</summary>
        public TValue ReadValue<TValue>() where TValue : struct => inProgress ? Convert<TValue>(_value, this) : default;

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name ?? "<Unnamed>";

        /// <summary>DeviceState.Reset: back to disabled without any callback.</summary>
        internal void ForgetSilently()
        {
            phase = InputActionPhase.Disabled;
            _value = null;
        }

        internal bool IsBoundTo(string path)
        {
            foreach (var b in _bindings)
                if (string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>The bound control changed to value (float or Vector2).</summary>
        internal void ControlChanged(object value)
        {
            if (!enabled) return;
            switch (type)
            {
                case InputActionType.PassThrough:
                    _value = value;
                    Fire(InputActionPhase.Performed, value);
                    phase = InputActionPhase.Performed;
                    break;
                case InputActionType.Button:
                    bool pressed = Magnitude(value) >= 0.5f;
                    if (pressed && phase == InputActionPhase.Waiting)
                    {
                        _value = value;
                        Fire(InputActionPhase.Started, value);
                        if (phase != InputActionPhase.Disabled) Fire(InputActionPhase.Performed, value);
                        if (phase != InputActionPhase.Disabled) phase = InputActionPhase.Performed;
                    }
                    else if (pressed) _value = value;
                    else if (inProgress)
                    {
                        _value = value;
                        Fire(InputActionPhase.Canceled, value);
                        if (phase != InputActionPhase.Disabled) phase = InputActionPhase.Waiting;
                        _value = null;
                    }
                    break;
                default:
                    bool actuated = Magnitude(value) > 0f;
                    if (actuated)
                    {
                        bool starting = phase == InputActionPhase.Waiting;
                        _value = value;
                        if (starting) Fire(InputActionPhase.Started, value);
                        if (phase != InputActionPhase.Disabled) Fire(InputActionPhase.Performed, value);
                        if (phase != InputActionPhase.Disabled) phase = InputActionPhase.Started;
                    }
                    else if (inProgress)
                    {
                        _value = value;
                        Fire(InputActionPhase.Canceled, value);
                        if (phase != InputActionPhase.Disabled) phase = InputActionPhase.Waiting;
                        _value = null;
                    }
                    break;
            }
        }

        private void Fire(InputActionPhase firing, object value)
        {
            phase = firing;
            var handlers = firing == InputActionPhase.Started ? started
                : firing == InputActionPhase.Performed ? performed : canceled;
            if (handlers == null) return;
            var ctx = new CallbackContext(this, firing, value);
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
            {
                try { h(ctx); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static float Magnitude(object value)
        {
            if (value is float f) return Math.Abs(f);
            if (value is Vector2 v) return v.magnitude;
            return 0f;
        }

        internal static TValue Convert<TValue>(object value, InputAction action) where TValue : struct
        {
            if (value == null) return default;
            if (value is TValue t) return t;
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from control bound to action '{action}' (control value type is '{value.GetType().Name}')");
        }

        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                _value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(_value, action);
            public bool ReadValueAsButton() => Magnitude(_value) >= 0.5f;

            public override string ToString() => $"{{ action={action} phase={phase} value={_value} }}";
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public IReadOnlyList<InputAction> actions => _actions;
        public bool enabled => _actions.Exists(a => a.enabled);

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = this };
            _actions.Add(action);
            return action;
        }

        public void Enable() { foreach (var a in _actions) a.Enable(); }
        public void Disable() { foreach (var a in _actions) a.Disable(); }

        public override string ToString() => name ?? "<Unnamed>";
    }

    /// <summary>The pointer; here always the one mouse.</summary>
    public class Pointer
    {
        public static Pointer current { get; } = new Pointer();

        /// <summary>The pointer movement since the last frame.</summary>
        public Vector2Control delta { get; } = new Vector2Control(() => DeviceState.PointerDelta);
    }

    /// <summary>
    /// Host-facing: the device state the host (or a test) sets between frames. Each change fires
    /// the enabled InputActions bound to the changed control (see the top of this file).
    /// </summary>
    public static class DeviceState
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();
        private static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        private static readonly Dictionary<char, bool> keys = new Dictionary<char, bool>();
        private static readonly List<Touch> touches = new List<Touch>();
        private static bool hooked;

        /// <summary>Where the pointer is, in screen pixels.</summary>
        public static Vector2 PointerPosition { get; private set; }
        /// <summary>The pointer movement since the last frame.</summary>
        public static Vector2 PointerDelta { get; private set; }
        /// <summary>The move keys as one vector.</summary>
        public static Vector2 Move { get; private set; }

        public static void SetPointer(Vector2 screen)
        {
            Hook();
            if (screen == PointerPosition) return;
            PointerDelta += screen - PointerPosition;
            PointerPosition = screen;
            Send(screen, "<Pointer>/position");
        }

        /// <summary>button: "left" or "middle".</summary>
        public static void SetButton(string button, bool down)
        {
            Hook();
            string[] paths;
            switch (button)
            {
                case "left": paths = new[] { "<Pointer>/press", "<Mouse>/leftButton" }; break;
                case "middle": paths = new[] { "<Mouse>/middleButton" }; break;
                default: throw new ArgumentException($"Unknown mouse button '{button}' (left, middle)", nameof(button));
            }
            if (IsDown(button) == down) return;
            buttons[button] = down;
            Send(down ? 1f : 0f, paths);
        }

        /// <summary>One wheel step: the scroll control goes to (0, dy), then back to (0, 0).</summary>
        public static void Scroll(float dy)
        {
            Hook();
            if (dy == 0f) return;
            Send(new Vector2(0f, dy), "<Mouse>/scroll");
            Send(Vector2.zero, "<Mouse>/scroll");
        }

        /// <summary>The move keys (WASD / arrows) as one vector; (0, 0) releases them.</summary>
        public static void SetMove(Vector2 v)
        {
            Hook();
            if (v == Move) return;
            Move = v;
            Send(v, "<Keyboard>/move");
        }

        public static void SetKey(char key, bool down)
        {
            Hook();
            key = char.ToLowerInvariant(key);
            if (IsKeyDown(key) == down) return;
            keys[key] = down;
            Send(down ? 1f : 0f, "<Keyboard>/" + key);
        }

        /// <summary>The fingers on the screen now, finger i at points[i]; null or empty = none.</summary>
        public static void SetTouches(Vector2[] points)
        {
            Hook();
            bool wasTouching = touches.Count > 0;
            var next = new List<Touch>();
            int n = points?.Length ?? 0;
            for (int i = 0; i < n; i++)
            {
                var t = new Touch { fingerId = i, position = points[i], phase = TouchPhase.Began };
                if (i < touches.Count)
                {
                    var prev = touches[i];
                    t.deltaPosition = prev.deltaPosition + (points[i] - prev.position);
                    t.phase = prev.phase == TouchPhase.Began ? TouchPhase.Began
                        : t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
                }
                next.Add(t);
            }
            touches.Clear();
            touches.AddRange(next);
            if (wasTouching != n > 0) Send(n > 0 ? 1f : 0f, "<Touchscreen>/press");
        }

        /// <summary>Everything released and zeroed and every action forgotten (disabled), without events.</summary>
        public static void Reset()
        {
            foreach (var a in enabledActions.ToArray()) a.ForgetSilently();
            enabledActions.Clear();
            buttons.Clear();
            keys.Clear();
            touches.Clear();
            PointerPosition = PointerDelta = Move = Vector2.zero;
        }

        public static bool IsDown(string button) => buttons.TryGetValue(button, out var d) && d;
        public static bool IsKeyDown(char key) => keys.TryGetValue(char.ToLowerInvariant(key), out var d) && d;
        public static int TouchCount => touches.Count;
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Count) throw new ArgumentException("Index out of bounds.", nameof(index));
            return touches[index];
        }

        internal static void Register(InputAction action) { Hook(); if (!enabledActions.Contains(action)) enabledActions.Add(action); }
        internal static void Unregister(InputAction action) => enabledActions.Remove(action);

        private static void Send(object value, params string[] paths)
        {
            foreach (var action in enabledActions.ToArray())
            {
                if (!action.enabled) continue;
                foreach (var p in paths)
                    if (action.IsBoundTo(p)) { action.ControlChanged(value); break; }
            }
        }

        private static void Hook()
        {
            if (hooked) return;
            hooked = true;
            PlayerLoop.OnFrameEnd += EndOfFrame;
        }

        private static void EndOfFrame()
        {
            PointerDelta = Vector2.zero;
            for (int i = 0; i < touches.Count; i++)
            {
                var t = touches[i];
                t.deltaPosition = Vector2.zero;
                t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        private readonly Func<Vector2> read;
        internal Vector2Control(Func<Vector2> read) { this.read = read; }
        public Vector2 ReadValue() => read();
    }
}
