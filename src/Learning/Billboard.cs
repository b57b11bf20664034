using UnityEngine;

namespace Learning
{
    public class Billboard : MonoBehaviour
    {
        public Camera targetCamera;
        public bool lockYAxis = true;

        void Start()
        {
            // Falls back to the camera tagged MainCamera.
            if(targetCamera == null)
            {
                targetCamera = Camera.main;
            }
        }

        void LateUpdate()
        {
            if(targetCamera == null)
                return;

            // Turns to face the camera; with lockYAxis only about the y axis, so it stays upright.
            Vector3 target = targetCamera.transform.position;
            if(lockYAxis)
                target.y = transform.position.y;
            transform.LookAt(target);
        }
    }
}
