using System.Collections;
using UnityEngine;

namespace SlidingPuzzle
{
    public class PanelShowFX : MonoBehaviour
    {
        [SerializeField] CanvasGroup panel;              // The CanvasGroup on the Success panel
        [SerializeField] float fadeTime = 0.25f;
        [SerializeField] float scaleInTime = 0.25f;
        [SerializeField] Transform scaleRoot;            // Optional child to scale (otherwise scale whole panel)
        [SerializeField] ParticleSystem confettiPrefab;  // Drop your FREE prefab here
        [SerializeField] RectTransform confettiTarget;   // Usually the panel RectTransform

        // Call this to show the panel
        public void Show()
        {
            if (panel == null) return;
            // Activates the object first, because a coroutine cannot start on an inactive
            // GameObject.
            gameObject.SetActive(true);
            StartCoroutine(PlayShow());
        }

        IEnumerator PlayShow()
        {
            // Initial states
            if (scaleRoot != null) scaleRoot.localScale = Vector3.one * 0.75f;
            panel.alpha = 0f;

            // tween using unscaled time so it works while paused
            float t = 0f;
            // A fadeTime of 0 or less skips the loop, and the panel jumps straight to full alpha
            // and size.
            while (t < fadeTime)
            {
                t += Time.unscaledDeltaTime;
                float k = Mathf.Clamp01(t / fadeTime);
                panel.alpha = k;

                if (scaleRoot != null)
                {
                    float s = Mathf.SmoothStep(0.75f, 1.0f, k);
                    scaleRoot.localScale = Vector3.one * s;
                }
                yield return null;
            }

            panel.alpha = 1f;
            if (scaleRoot != null) scaleRoot.localScale = Vector3.one;

            // Play confetti burst
            if (confettiPrefab != null && confettiTarget != null)
            {
                // Parented to the target so it moves and layers with the panel.
                ParticleSystem cfx = Instantiate(confettiPrefab, confettiTarget);
                cfx.transform.SetAsLastSibling(); // render above panel background
                cfx.Play();

                // cleanup after lifetime
                Destroy(cfx.gameObject, 3.5f);
            }
        }
    }
}
