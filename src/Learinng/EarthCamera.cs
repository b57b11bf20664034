using System.Collections;
using System.Collections.Generic;
using Learning;
using Unity.Cinemachine;
using UnityEngine;

namespace Learinng
{
    /// <summary>
    /// Fly-in camera for the scene intro: moves from the start to the end transform along an eased
    /// curve, then lowers its priority so another camera takes over.
    /// </summary>
    public class EarthCamera : MonoBehaviour
    {
        [SerializeField] private Transform _startTransform;
        [SerializeField] private Transform _endTransform;

        [SerializeField] private AnimationCurve _animationCurve;
        private Animator _blackAnim;
        public float blackTime = 2.5f;
        void Start()
        {
            // The coroutine hides the map canvas on its first step, so the canvas is hidden before
            // the fade and priority changes run.
            StartCoroutine(EarthAnimationCoroutine());
            _blackAnim = MapUIController.Instance.blackImgAnimator;
            // Fades to black blackTime seconds in, then back one second later, so with 2.5 the
            // screen is dark from 2.5s to about 3.5s, around the end of the 3s move.
            Invoke(nameof(TurnBlack), blackTime);
            // Priority 6 while flying in; dropped to 4 when the move ends, handing control to a
            // higher-priority camera.
            GetComponent<CinemachineCamera>().Priority = 6;
        }

        void TurnBlack()
        {
            _blackAnim.CrossFade("Default_2", 0.1f);
            Invoke(nameof(TurnBack),1);
        }

        void TurnBack()
        {
            Debug.Log("Last black");
            _blackAnim.CrossFade("Default",0.1f);
        }

        private IEnumerator EarthAnimationCoroutine()
        {
            MapUIController.Instance.SetCanvas(false);
            float elapsedTime = 0f;
            // With a 3s duration at 60 fps the loop runs about 180 frames; t is clamped to 0..1
            // before the curve only by the loop condition.
            float desiredDuration = 3f; // Time in seconds

            // Keep lerping until the desired duration has passed
            while (elapsedTime <= desiredDuration)
            {
                // Calculate how close we are to our desired duration
                float t = elapsedTime / desiredDuration;

                // Apply an easing curve to the lerp ratio
                t = _animationCurve.Evaluate(t);

                // Perform the lerp
                Vector3 newPos = Vector3.Lerp(_startTransform.position, _endTransform.position, t);
                transform.position = newPos;

                // Update the elapsed time with the amount of time that has passed this frame
                elapsedTime += Time.deltaTime;

                yield return null;
            }

            // Ensure the camera is exactly where we want it to be at the end of the animation
            transform.position = _endTransform.position;
            
            // The position is snapped to the end transform before the priority drop, so the blend
            // starts from the exact end point.
            GetComponent<CinemachineCamera>().Priority = 4;
            MapUIController.Instance.SetCanvas(true);

        }
    }
}
