/*
 * Maps the slider's position onto the field of view of the Cinemachine free-look lens held by
 * SolomonTempleController.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Learning
{
    public class SolomonTempleUIController : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private float _camZoomMaxValue;
        [SerializeField] private float _camZoomMinValue;
        
        private void Start()
        {
            _slider.onValueChanged.AddListener((value) =>
            {
                // Slider value 0 gives the max value and 1 the min; with max 60 and min 30, 0.5
                // gives 45.
                var fov = Mathf.Lerp(_camZoomMaxValue, _camZoomMinValue, value);
                SolomonTempleController.Instance.CinemachineFreeLook.Lens.FieldOfView = fov;
            });
        }
    }
}
