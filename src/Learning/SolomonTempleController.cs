using Unity.Cinemachine;
using UnityEngine;

namespace Learning
{
    /// <summary>
    /// Holds the temple scene's camera for SolomonTempleUIController's zoom slider.
    /// </summary>
    public class SolomonTempleController : MonoBehaviour
    {
        public static SolomonTempleController Instance;

        [SerializeField] private CinemachineCamera _cinemachineFreeLook;
        public CinemachineCamera CinemachineFreeLook => _cinemachineFreeLook;

        private void Awake()
        {
            Instance = this;
        }
    }
}
