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
        }
    }
}
