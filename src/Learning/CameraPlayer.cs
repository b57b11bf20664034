/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

namespace Learning
{
    public class CameraPlayer : MonoBehaviour
    {
    }
}
