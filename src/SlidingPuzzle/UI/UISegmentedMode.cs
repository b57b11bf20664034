/*
 * Connects two mode toggles to manager.SetMode. Only a toggle turning on calls it, so the partner
 * toggle switching off causes no second call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SlidingPuzzle.UI
{
    public class UISegmentedMode : MonoBehaviour
    {
        [SerializeField] private PuzzleManager manager;
        [SerializeField] private Toggle swapToggle;      // "Swap"
        [SerializeField] private Toggle slidingToggle;   // "Sliding"

        void Start()
        {
            // The Swap toggle starts on whenever a manager is assigned.
            if (swapToggle)
                swapToggle.isOn = manager != null; // sync initial visual
            if (swapToggle) swapToggle.onValueChanged.AddListener(on => { if (on) manager.SetMode(PuzzleMode.Swap); });
            if (slidingToggle) slidingToggle.onValueChanged.AddListener(on => { if (on) manager.SetMode(PuzzleMode.Sliding); });
        }
    }
}
