using UnityEngine;
using UnityEngine.UI;

namespace Confetti2
{
    public class Confetti2TimeSlider : MonoBehaviour
    {
        private Slider timeSlider;

        // Start is called before the first frame update
        void Start()
        {
            timeSlider = GetComponent<Slider>();
        }

        // Update is called once per frame
        void Update()
        {
            // Sets the global timeScale every frame, which scales all game time, not just the
            // confetti.
            Time.timeScale = timeSlider.value;
        }
    }
}
