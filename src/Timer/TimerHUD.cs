/*
 * Shows a whole-second count in a UI text label as minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Timer
{
    public class TimerHUD : MonoBehaviour
    {
        [SerializeField] Text label; // Legacy Text (UI Text)
        public void UpdateLabel(int seconds)
        {
            if (!label) return;
            // For example, 125 seconds prints as "02:05".
            int m = seconds / 60, s = seconds % 60;
            label.text = $"{m:00}:{s:00}";
        }
    }
}
