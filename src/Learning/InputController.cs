/*
 * Creates the generated GameInput actions and republishes each action's started, performed and
 * canceled callbacks through static Action fields, so other scripts can subscribe without holding
 * a reference to this component. Because every phase is forwarded, each subscriber must check
 * ctx.phase or read the values itself, as BuildingTempleController does. The static fields outlive
 * the scene, so subscribers remove their handlers when they are destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Learning
{
    public class InputController : MonoBehaviour
    {
        private GameInput _gameInput;
        /// <summary>
        /// Set in Awake; the last InputController to wake overwrites it.
        /// </summary>
        public static InputController Instance;

        public static Action<InputAction.CallbackContext> screenPointEvent;
        public static Action<InputAction.CallbackContext> screenClickEvent;
        public static Action<InputAction.CallbackContext> screenZoomEvent;
        public static Action<InputAction.CallbackContext> screenMiddleClickEvent;
        public static Action<InputAction.CallbackContext> screenLeftClickEvent;
        public static Action<InputAction.CallbackContext> playerMoveEvent;
        public static Action<InputAction.CallbackContext> c_press_event;

        /// <summary>
        /// Awake runs before OnEnable on the same object, so _gameInput already exists here;
        /// enabling the component turns both action maps on.
        /// </summary>
        private void OnEnable()
        {
            _gameInput.UI.Enable();
            _gameInput.Player.Enable();
        }

        /// <summary>
        /// Disabling the component stops both maps, so no static event fires until the component is
        /// enabled again.
        /// </summary>
        private void OnDisable()
        {
            _gameInput.UI.Disable();
            _gameInput.Player.Disable();
        }

        private void Awake()
        {
            _gameInput = new GameInput();
            Instance = this;

            _gameInput.UI.Point.started += ctx => screenPointEvent?.Invoke(ctx);
            _gameInput.UI.Point.performed += ctx => screenPointEvent?.Invoke(ctx);
            _gameInput.UI.Point.canceled += ctx => screenPointEvent?.Invoke(ctx);

            _gameInput.UI.Click.started += ctx => screenClickEvent?.Invoke(ctx);
            _gameInput.UI.Click.performed += ctx => screenClickEvent?.Invoke(ctx);
            _gameInput.UI.Click.canceled += ctx => screenClickEvent?.Invoke(ctx);

            _gameInput.UI.ScrollWheel.started += ctx => screenZoomEvent?.Invoke(ctx);
            _gameInput.UI.ScrollWheel.performed += ctx => screenZoomEvent?.Invoke(ctx);
            _gameInput.UI.ScrollWheel.canceled += ctx => screenZoomEvent?.Invoke(ctx);

            _gameInput.UI.MiddleClick.started += ctx => screenMiddleClickEvent?.Invoke(ctx);
            _gameInput.UI.MiddleClick.performed += ctx => screenMiddleClickEvent?.Invoke(ctx);
            _gameInput.UI.MiddleClick.canceled += ctx => screenMiddleClickEvent?.Invoke(ctx);

            _gameInput.UI.LeftClick.started += ctx => screenLeftClickEvent?.Invoke(ctx);
            _gameInput.UI.LeftClick.performed += ctx => screenLeftClickEvent?.Invoke(ctx);
            _gameInput.UI.LeftClick.canceled += ctx => screenLeftClickEvent?.Invoke(ctx);

            _gameInput.Player.Move.started += ctx => playerMoveEvent?.Invoke(ctx);
            _gameInput.Player.Move.performed += ctx => playerMoveEvent?.Invoke(ctx);
            _gameInput.Player.Move.canceled += ctx => playerMoveEvent?.Invoke(ctx);

            // The Crouch action feeds c_press_event.
            _gameInput.Player.Crouch.started += ctx => c_press_event?.Invoke(ctx);
            _gameInput.Player.Crouch.performed += ctx => c_press_event?.Invoke(ctx);
            _gameInput.Player.Crouch.canceled += ctx => c_press_event?.Invoke(ctx);
        }
    }
}
