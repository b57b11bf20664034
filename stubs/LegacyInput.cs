// Stand-in for Unity's legacy input manager (UnityEngine.Input, Touch, TouchPhase): own plain code
// so the project's scripts run outside Unity. It reads the same device state as the Input System
// stand-in (UnityEngine.InputSystem.DeviceState), which the host sets: the pointer is the mouse,
// the touches are the ones last given to DeviceState.SetTouches. Touches do not simulate the
// mouse here: a finger on the screen does not press mouse button 0 or move mousePosition.
using System;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        /// <summary>The finger's movement since the last frame.</summary>
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get
            {
                var p = DeviceState.PointerPosition;
                return new Vector3(p.x, p.y, 0f);
            }
        }

        /// <summary>0 left, 1 right, 2 middle.</summary>
        public static bool GetMouseButton(int button)
        {
            if (button >= 3 && button <= 6) return false; // extra mouse buttons: none here
            return DeviceState.IsDown(ButtonName(button));
        }

        public static int touchCount => DeviceState.TouchCount;

        public static Touch GetTouch(int index) => DeviceState.GetTouch(index);

        private static string ButtonName(int button)
        {
            switch (button)
            {
                case 0: return "left";
                case 1: return "right";
                case 2: return "middle";
                default: throw new ArgumentException("Invalid mouse button index.", nameof(button));
            }
        }
    }
}
