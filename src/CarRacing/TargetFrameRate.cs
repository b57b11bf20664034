/*
 * Caps the frame rate at 60 when the object awakes.
 */
using UnityEngine;

namespace CarRacing
{
    public class TargetFrameRate : MonoBehaviour
    {
        void Awake ()
        {
            // Unity ignores targetFrameRate while vsync is on.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }
    }
}
