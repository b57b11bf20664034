/*
 * Builds two input action maps in code. The UI map covers pointer position, presses, middle button
 * and scroll, and the Player map covers movement and crouch. Each map is filled when its wrapper
 * is constructed, and its actions report input only after that wrapper's Enable is called.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, as the Input System generates them from the actions asset: a UI
/// map for the pointer and a Player map for movement and crouch.
/// </summary>
public class GameInput
{
    public UIActions UI { get; } = new UIActions();
    public PlayerActions Player { get; } = new PlayerActions();

    public class UIActions
    {
        private readonly InputActionMap _map = new InputActionMap("UI");
        public InputAction Point { get; }
        public InputAction Click { get; }
        public InputAction ScrollWheel { get; }
        public InputAction MiddleClick { get; }
        public InputAction LeftClick { get; }

        public UIActions()
        {
            Point = _map.AddAction("Point", InputActionType.Value, "<Pointer>/position");
            // Click follows any pointer's press, while LeftClick below is tied to the mouse's left
            // button plus touch presses.
            Click = _map.AddAction("Click", InputActionType.Button, "<Pointer>/press");
            ScrollWheel = _map.AddAction("ScrollWheel", InputActionType.Value, "<Mouse>/scroll");
            // PassThrough reports every change of the middle button, press and release alike,
            // without the usual start, perform and cancel sequence of a button.
            MiddleClick = _map.AddAction("MiddleClick", InputActionType.PassThrough, "<Mouse>/middleButton");
            LeftClick = _map.AddAction("LeftClick", InputActionType.Button, "<Mouse>/leftButton");
            // This second binding makes a touchscreen press count as a left click alongside the
            // mouse button.
            LeftClick.AddBinding("<Touchscreen>/press");
        }

        public void Enable() => _map.Enable();
        public void Disable() => _map.Disable();
    }

    public class PlayerActions
    {
        private readonly InputActionMap _map = new InputActionMap("Player");
        public InputAction Move { get; }
        public InputAction Crouch { get; }

        public PlayerActions()
        {
            Move = _map.AddAction("Move", InputActionType.Value, "<Keyboard>/move");
            Crouch = _map.AddAction("Crouch", InputActionType.Button, "<Keyboard>/c");
        }

        public void Enable() => _map.Enable();
        public void Disable() => _map.Disable();
    }
}
