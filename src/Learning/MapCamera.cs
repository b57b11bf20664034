/*
 * Pans the map camera with one-finger or left-mouse drags, and zooms through an optional slider
 * that drives a CinemachineCamera's field of view. Panning is skipped while MapUIController is
 * dragging an image or MapController's isHoldingLeftClick is false. CamMovement's flags, set by
 * CameraBoundsCollider, stop motion toward a blocked side but still allow motion away from it.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Unity.Cinemachine;

namespace Learning
{
    [Serializable]
    public class CamMovement
    {
        public bool canMoveRight = true;
        public bool canMoveLeft = true;
        public bool canMoveUp = true;
        public bool canMoveDown = true;
    }
    public class MapCamera : MonoBehaviour
    {
        public float _minZoom = 30f;
        public float _maxZoom = 80f;
        public float _zoomSpeed = 1f;

        Vector2 _lastPointerScreenPosition;
        bool _isDragging = false;

        Camera _camera;
        public CamMovement camMovement;

        public float test = 0.75f;
        public Slider slider;

        

        void Awake()
        {
            _camera = Camera.main;
            Debug.Log($"Map camera awake");
        }

        void Start()
        {
            Debug.Log($"Map camera start");
            if(slider != null)
            {
                // Clearing first leaves this mapping as the slider's only listener.
                slider.onValueChanged.RemoveAllListeners();
                slider.onValueChanged.AddListener((value) => {
                    // Slider 0 gives the widest view of 100, 1 gives 15, and 0.5 gives 57.5.
                    float fov = Mathf.Lerp(100, 15, value);
                    GetComponent<CinemachineCamera>().Lens.FieldOfView = fov;
                });
            }
        }

        void Update()
        {
            // Exactly one touch or a held left button counts as a drag; two or more fingers end
            // the drag state.
            if (Input.touchCount == 1 || Input.GetMouseButton(0))
            {
                MoveCameraOnHold();
            }
            else
            {
                _isDragging = false;
            }
        }

        void MoveCameraOnHold()
        {
            if (MapUIController.Instance.isDraggingImg)
                return;
            
            Vector2 pointerScreenPosition;
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                // CHECK LEFT SIDE TOUCH OR CURSOR POSITION
                if(touch.position.x < Screen.width/3f)
                    return;
                // Touches in the left third of the screen are ignored. The right cutoff is
                // Screen.width divided by test, so with test at 0.75 on a 1200-pixel screen the
                // cutoff is 1600.
                if(touch.position.x > Screen.width/test)
                    return;

                pointerScreenPosition = touch.position;
            }
            else if (Input.GetMouseButton(0))
            {
                pointerScreenPosition = Input.mousePosition;
            }
            else
            {
                _isDragging = false;
                return;
            }

            var mapController = MapController.Instance;

            if (!mapController.isHoldingLeftClick)
            {
                _isDragging = false;
                return;
            }

            // The first frame of a drag only records the position, so the camera does not jump by
            // the distance from an old pointer position.
            if (!_isDragging)
            {
                _lastPointerScreenPosition = pointerScreenPosition;
                _isDragging = true;
                return;
            }

            Vector2 pointerScreenDelta = pointerScreenPosition - _lastPointerScreenPosition;

            // A blocked direction still allows movement the other way. With canMoveRight false, a
            // delta x of +10 passes as long as canMoveLeft is true, while -10 gives 0. The Y axis
            // follows the same rule with the up and down flags.
            float deltaX = (camMovement.canMoveRight || pointerScreenDelta.x > 0) && (camMovement.canMoveLeft || pointerScreenDelta.x < 0) ? pointerScreenDelta.x * mapController.cameraMoveMultiplier : 0;
            float deltaY = (camMovement.canMoveUp || pointerScreenDelta.y > 0) && (camMovement.canMoveDown || pointerScreenDelta.y < 0) ? pointerScreenDelta.y * mapController.cameraMoveMultiplier : 0;

            // Screen vertical motion drives world x and screen horizontal motion drives world z.
            // With a delta x of 10 and a multiplier of 0.1, z falls by 1.
            transform.position -= new Vector3(-deltaY, 0, deltaX);


            // Updated after each move so the next frame's delta measures one frame of pointer
            // motion.
            _lastPointerScreenPosition = pointerScreenPosition;
        }
    }
}
