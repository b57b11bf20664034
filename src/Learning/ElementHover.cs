/*
 * A component with no fields or behaviour.
 */
using UnityEngine;


namespace Learning
{
    public class ElementHover : MonoBehaviour
    {
    }
}
