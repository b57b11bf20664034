/*
 * Zooms and pans an orthographic camera. Mouse-wheel input from InputController and a two-finger
 * pinch read in Update both feed screenZoomEventMobile, whose handler changes orthographicSize
 * within the size limits. Holding the middle button pans by the frame-to-frame change in pointer
 * world position, limited by the flags of a CameraBoundsCollider on the camera and skipped while
 * two fingers are down. mainCamera must be assigned before Awake, which reads its position.
 */
using System;
using UnityEngine;
namespace Learning {
    public class ZoomController : MonoBehaviour {

        /// <summary>
        /// Set in Awake, so the last instance to wake replaces any earlier one.
        /// </summary>
        public static ZoomController Instance;
        public float zoomMultiplier = 0.1f;
        public float cameraMoveMultiplier = 0.1f;
        public float cameraMaxSizeLimit = 5f;
        public float cameraMinSizeLimit = 5f;
        public bool canCameraMove = true;
        public Camera mainCamera;
        Vector2 cameraStartPosition;
        /// <summary>
        /// Changed only by the input event below, on its Performed phase.
        /// </summary>
        public bool isMiddleClickPressed = false;
        Vector3 _lastMousePosition;
        /// <summary>
        /// Rewritten each frame by DetectPinchZoom, which Update runs before panning so the pan
        /// check sees this frame's touch state.
        /// </summary>
        public bool twoFingers = false;
        /// <summary>
        /// Single zoom channel: the argument is a step, positive to zoom in.
        /// </summary>
        public Action<float> screenZoomEventMobile;
        float previousDistance = 0.0f;
        /// <summary>
        /// Per-frame change in distance between the two fingers, in screen pixels, that counts as a
        /// pinch.
        /// </summary>
        public float zoomThreshold = 5f;
        void Awake() {
            Instance = this;
            cameraStartPosition = mainCamera.transform.position;
        }
        private void Start() {
            InputController.screenZoomEvent += (ctx) => {
                if (ctx.phase != UnityEngine.InputSystem.InputActionPhase.Performed) {
                    return;
                }
                Debug.Log($"Zoom value => {ctx.ReadValue<Vector2>()}");
                var value = ctx.ReadValue<Vector2>();
                // Only the vertical scroll component is used as the zoom step.
                screenZoomEventMobile?.Invoke(value.y);
            };
            InputController.screenMiddleClickEvent += (ctx) => {
                if (ctx.phase != UnityEngine.InputSystem.InputActionPhase.Performed) {
                    return;
                }
                Debug.Log($"Middle clicked is pressed condition {ctx.ReadValueAsButton()}");
                isMiddleClickPressed = ctx.ReadValueAsButton();
            };
            screenZoomEventMobile += (value) => {
                try {
                    Debug.Log($"Zoom value {value}");
                    if (mainCamera == null) {
                        Debug.Log("Bro there's no main camera");
                    }

                    // Pulls the size back 0.1 inside the limit before applying the step; the
                    // result is then kept within the limits, so with both limits at 5 it stays 5.
                    if (mainCamera.orthographicSize >= cameraMaxSizeLimit) {
                        mainCamera.orthographicSize = cameraMaxSizeLimit - 0.1f; 
                    }
                    // With min 3 and a size of 3, the size becomes 3.1, and a step of -1 with
                    // multiplier 0.1 then gives 3.2.
                    if (mainCamera.orthographicSize <= cameraMinSizeLimit) {
                        mainCamera.orthographicSize = cameraMinSizeLimit + 0.1f; 
                    }
                    // Positive input (wheel up, fingers apart) shrinks the orthographic size,
                    // which zooms in.
                    mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize - value * zoomMultiplier, cameraMinSizeLimit, cameraMaxSizeLimit);
                } catch (Exception ex) {
                    Debug.Log($"ERROR => {ex.Message}");
                }
            };
        }
        private void Update() {
            DetectPinchZoom();
            MoveCameraOnMiddleClick();
        }

        /// <summary>
        /// Vector3.zero marks that there is no previous sample, so the first frame of a press only
        /// records the pointer.
        /// </summary>
        void MoveCameraOnMiddleClick() {
            if (!canCameraMove) {
                return;
            }
            if (twoFingers) {
                return;
            }
            if (isMiddleClickPressed) {
                // Requires PuzzleController.Instance to exist while the button is held.
                var mousePosition = (Vector3)PuzzleController.Instance.GetPointerWorldPosition();
                if (_lastMousePosition != Vector3.zero) {
                    var axisDistance = mousePosition - _lastMousePosition;
                    var camBoundCollider = mainCamera.GetComponent<CameraBoundsCollider>();
                    // Without the component, the method returns before storing the pointer, so
                    // every frame stays a first sample.
                    if (camBoundCollider == null) {
                        return;
                    }
                    var camMovement = camBoundCollider.camMovement;

                    // The camera moves opposite the drag, so a drag with x = 2 moves it left and
                    // needs canMoveLeft, and x = -2 moves it right and needs canMoveRight.
                    bool canMoveX = camMovement.canMoveRight || (axisDistance.x > 0f) ;
                    bool canMoveXNegative = camMovement.canMoveLeft || (axisDistance.x < 0f);
                    var x = (canMoveX && canMoveXNegative) ? axisDistance.x * cameraMoveMultiplier : 0f;

                    bool canMoveY = camMovement.canMoveUp || (axisDistance.y > 0f);
                    bool canMoveYNegative = camMovement.canMoveDown || (axisDistance.y < 0f);
                    var y = (canMoveY && canMoveYNegative) ? axisDistance.y * cameraMoveMultiplier : 0f;
                    mainCamera.transform.position -= new Vector3(x, y, 0);
                    Debug.Log($"The cam is moving");
                }
                _lastMousePosition = mousePosition;
                return;
            }
            // Releasing clears the sample so the next press starts a new drag.
            _lastMousePosition = Vector3.zero;
        }
        /// <summary>
        /// Recovers last frame's finger positions by subtracting deltaPosition, then compares
        /// finger spacing: 100 to 108 pixels is a change of 8, above the threshold of 5, so a step
        /// of +1 is sent.
        /// </summary>
        void DetectPinchZoom() {
            if (Input.touchCount == 2) {
                twoFingers = true;
                var touchZero = Input.GetTouch(0);
                var touchOne = Input.GetTouch(1);

                var touchZeroPreviousPosition = touchZero.position - touchZero.deltaPosition;
                var touchOnePreviousPosition = touchOne.position - touchOne.deltaPosition;

                var prevMagnitude = Vector2.Distance(touchZeroPreviousPosition, touchOnePreviousPosition);
                var currentMagnitude = Vector2.Distance(touchZero.position, touchOne.position);

                var deltaMagnitudeDiff = currentMagnitude - prevMagnitude;

                if (Mathf.Abs(deltaMagnitudeDiff) > zoomThreshold) {
                    screenZoomEventMobile?.Invoke(deltaMagnitudeDiff > 0f ? 1f : -1f);
                    return;                    
                }
                // A zero step still runs the zoom handler, so its limit adjustment and clamp apply
                // every frame.
                screenZoomEventMobile?.Invoke(0f);
                return;
            }
            screenZoomEventMobile?.Invoke(0f);
            twoFingers = false;   
        }
    }
}
