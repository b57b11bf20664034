/*
 * Drives a camera that orbits a movable focused object and lets the player move that object. Drag
 * events from InputController rotate the camera around the object by yaw and by a clamped pitch,
 * and a move action sets a direction that Update applies to the object on the horizontal plane,
 * relative to the main camera. While a drag is held, Update also puts the camera back at a fixed
 * distance, looking at the object. A slider sets the object's height between minY and maxY, and
 * holding the C action turns drag rotation off.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Learning
{
    public class BuildingCamera : MonoBehaviour
    {
        public Transform focusedObject;
        public float rotationSpeed = 0.2f; // 마우스 드래그 감도
        public float distance = 5f; // 카메라와 객체 사이의 거리
        public float moveSpeed = 5f; // 객체 이동 속도
        public float leftScreenDivisor = 1.75f;
        public float rightScreenDivisor = 1.75f;
        private Vector2 _previousInput;
        private Vector3 _moveDir = Vector3.zero;
        private bool _canMove = false;
        private bool _canRotate = false;
        private Vector2 _dragDelta = Vector2.zero;

        private Vector2 _moveInput = Vector2.zero;
        private System.Action<InputAction.CallbackContext> _onCPress;
        public bool majorRotation = true;

        public bool windowsRotation = true;

        public float minPitch = -60f; // 위 방향 제한
        public float maxPitch = 60f; // 아래 방향 제한
        public float maxY;
        public float minY;

        /// <summary>
        /// Pitch is added up here rather than read back from the transform, and it stays within
        /// minPitch..maxPitch so the vertical orbit cannot pass the limits.
        /// </summary>
        private float currentPitch = 0f;

        public void CanMove(bool canMove)
        {
            this._canMove = canMove;
        }

        public void CanRotate(bool canRotate)
        {
            this._canRotate = canRotate;
        }

        void Start()
        {
            InputController.screenPointEvent += OnScreenDrag;
            InputController.playerMoveEvent += OnPlayerMove;
            
            // The lambda is stored in _onCPress so OnDestroy can remove the same delegate. While
            // the button is held, ReadValueAsButton is true, windowsRotation becomes false and
            // RotateAroundFocusedObject returns early.
            InputController.c_press_event += _onCPress = (ctx) =>
            {
                Debug.Log($"is c button pressed : {ctx.ReadValueAsButton()}");
                windowsRotation = !ctx.ReadValueAsButton();
            };
        }

        /// <summary>
        /// Removes this instance from the static events so a destroyed component is no longer
        /// called.
        /// </summary>
        private void OnDestroy()
        {
            InputController.screenPointEvent -= OnScreenDrag;
            InputController.playerMoveEvent -= OnPlayerMove;
            InputController.c_press_event -= _onCPress;
        }

        public void OnPlayerMove(InputAction.CallbackContext ctx)
        {
            // Movement only starts when there is a focused object, because Update uses
            // focusedObject without a null check; Canceled stops movement in every case.
            if (InputActionPhase.Performed == ctx.phase && focusedObject != null)
            {
                _canMove = true;
                _moveInput = ctx.ReadValue<Vector2>();
            }

            if (InputActionPhase.Canceled == ctx.phase)
            {
                _canMove = false;
            }
        }

        public void OnValueChangeSlider(float value)
        {
            if (focusedObject == null) return;
            if (!majorRotation) return;
            // Mathf.Lerp clamps value to 0..1, so with minY 0, maxY 10 and value 0.25 the height
            // becomes 2.5.
            float yPos = Mathf.Lerp(minY, maxY, value);
            focusedObject.position =
                new Vector3(focusedObject.position.x, yPos, focusedObject.position
                    .z);
        }

        void Update()
        {
            if (_canMove)
            {
                Transform camTransform = Camera.main.transform;

                // The y part is zeroed before normalizing, so the camera's tilt does not push the
                // object up or down.
                Vector3 camForward = new Vector3(camTransform.forward.x, 0, camTransform.forward.z).normalized;
                Vector3 camRight = new Vector3(camTransform.right.x, 0, camTransform.right.z).normalized;

                // Normalizing keeps diagonal input from moving faster; the object moves moveSpeed
                // units per second.
                Vector3 moveDir = (camForward * _moveInput.y + camRight * _moveInput.x).normalized;

                focusedObject.position += moveDir * (moveSpeed * Time.deltaTime);
            }

            // 객체를 중심으로 카메라 회전
            if (_canRotate)
            {
                // FollowTheFocusedObject does not use the delta. It re-applies the orbit radius
                // each frame during a drag, so the camera keeps up with an object that moves.
                FollowTheFocusedObject(_dragDelta);
            }
        }

        private void OnScreenDrag(InputAction.CallbackContext ctx)
        {
            if (InputActionPhase.Performed == ctx.phase)
            {
                _canRotate = true;
                Vector2 position = ctx.ReadValue<Vector2>();
                // The action value is a screen position, so the rotation amount comes from the
                // pointer's own delta.
                Vector2 delta = Pointer.current.delta.ReadValue();
                _dragDelta = delta;
                
                Debug.Log($"Screen position is {delta}");

                Debug.Log($"Screen x is {position.x}, screenWidth is {Screen.width}");

                RotateAroundFocusedObject(delta);
            }

            if (InputActionPhase.Canceled == ctx.phase)
            {
                _canRotate = false;
            }
        }

        private void RotateAroundFocusedObject(Vector2 delta)
        {
            if (focusedObject == null) return;
            if (!majorRotation) return;
            if (!windowsRotation) return;

            // Y축을 중심으로 회전 (좌우)
            transform.RotateAround(focusedObject.position, Vector3.up, delta.x * rotationSpeed);

            // X축을 중심으로 회전 (상하) + 제한
            float newPitch = currentPitch + (-delta.y * rotationSpeed);

            // 각도 제한 (위로 60도, 아래로 60도)
            float clampedPitch = Mathf.Clamp(newPitch, minPitch, maxPitch);
            // Only the part of the turn that stays inside the limits is applied: currentPitch 55,
            // delta.y -30 and rotationSpeed 0.2 give 61, which is clamped to 60, so the camera
            // turns 5 degrees.
            float deltaAngle = clampedPitch - currentPitch;

            currentPitch = clampedPitch;

            // 카메라 자신의 오른쪽 방향(Local X축)으로 회전
            Vector3 localRight = transform.right;
            // Turning around the camera's own right axis after the yaw tilts the orbit up or down
            // around the object.
            transform.RotateAround(focusedObject.position, localRight, deltaAngle);
        }

        private void FollowTheFocusedObject(Vector2 delta)
        {
            if (focusedObject == null) return;
            Vector3 direction = (transform.position - focusedObject.position).normalized;
            // Keeps the current direction from the object but resets the radius to distance.
            transform.position = focusedObject.position + direction * distance;
            transform.LookAt(focusedObject);
        }
    }
}
