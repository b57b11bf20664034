/*
 * Keeps a 2D trigger box sized to the orthographic camera's view and centred on it. Overlap with
 * objects tagged "Boundary" switches direction flags on a CamMovement, which MapCamera reads when
 * panning. A boundary's direction comes from its object name, exactly "left", "right", "up" or
 * "down"; any other name changes nothing.
 */
using UnityEngine;

namespace Learning
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class CameraBoundsCollider : MonoBehaviour
    {
        Camera mainCamera;
        BoxCollider2D boxCollider;
        public Vector2 moveAwayOffset;
        public CamMovement camMovement;

        void Awake()
        {
            mainCamera = Camera.main;
            boxCollider = GetComponent<BoxCollider2D>();
            UpdateColliderSize();
        }

        /// <summary>
        /// Recomputed every frame so zoom, aspect changes and camera movement are all followed.
        /// </summary>
        void Update()
        {
            UpdateColliderSize();
        }

        void UpdateColliderSize()
        {
            // orthographicSize is half the view height, so size 5 at aspect 1.6 gives a 10 by 16
            // box.
            float height = mainCamera.orthographicSize * 2;
            float width = height * mainCamera.aspect;
            
            boxCollider.size = new Vector2(width, height);
            boxCollider.offset = Vector2.zero; // Center the collider on the camera

            // Update the position of this object to match the camera's position
            transform.position = mainCamera.transform.position;
        }

        /// <summary>
        /// Leaving a boundary frees movement toward that side again.
        /// </summary>
        void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.CompareTag("Boundary"))
            {
                string boundaryPos = collision.gameObject.name;

                if (boundaryPos == "left")
                {
                    camMovement.canMoveLeft = true;
                }
                if (boundaryPos == "right")
                {
                    camMovement.canMoveRight = true;
                }
                if (boundaryPos == "up")
                {
                    camMovement.canMoveUp = true;
                }
                if (boundaryPos == "down")
                {
                    camMovement.canMoveDown = true;
                }
            }
        }
        /// <summary>
        /// While the view overlaps a boundary, movement toward that side is blocked on every
        /// physics step.
        /// </summary>
        void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.CompareTag("Boundary"))
            {
                Debug.Log($"Hits the boundary, {collision.gameObject.name}");
                string boundaryPos = collision.gameObject.name;

                if (boundaryPos == "left")
                {
                    camMovement.canMoveLeft = false;
                }
                if (boundaryPos == "right")
                {
                    camMovement.canMoveRight = false;
                }
                if (boundaryPos == "up")
                {
                    camMovement.canMoveUp = false;
                }
                if (boundaryPos == "down")
                {
                    camMovement.canMoveDown = false;
                }
            }
        }
        
    }
}
