/*
 * Empty MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Learning {
    public class UI_BottomContainer : MonoBehaviour
    {
        
    }
}
