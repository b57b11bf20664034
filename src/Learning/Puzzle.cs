/*
 * Runs one spawned hidden-object puzzle. It picks three of its elements as targets, shows them in
 * the bottom tray and the mini-game UI, and flags each element as a target or not. When
 * PuzzleController reports a find, AnimatorFoundObject darkens the matching tray slot, lifts the
 * element above the dark backdrop and starts a coroutine. That coroutine flies the element to the
 * screen centre, enlarges it, then shrinks it into its slot, holding PuzzleController.majorClick
 * false throughout and showing the win screen after the third find.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using UnityEngine.UI;
using System.Linq;

namespace Learning
{
    public class Puzzle : MonoBehaviour
    {
        /// <summary>
        /// Elements, tray slots and UI images are matched to each other by Sprite reference, not by
        /// index.
        /// </summary>
        [SerializeField] private PuzzleElement[] _puzzleElements; // all our puzzle elements      
        public SpriteRenderer[] _bottomSprites;
        public Sprite puzzleImage;
        public SpriteRenderer darkBackground;
        public float scaleMultiplier = 1.5f;
        public AnimationCurve scalingAnimationCurve;
        public List<PuzzleElement> puzzleSpriteList = new List<PuzzleElement>();
        public PuzzleElement[] GetPuzzleElements()
        {
            return _puzzleElements;
        }
        public SpriteRenderer[] GetBottomSprites()
        {
            return _bottomSprites;
        }
        public void SetBottomElements()
        {
            int i = 0;

            // Randomly select unique puzzle elements until we have 3
            int maxAttempts = 200;
            int attempts = 0;

            // Keeps only elements it has not already chosen. The attempt cap ends the loop when
            // fewer than three distinct elements exist: with two elements, it stops after 200
            // draws holding two.
            while (puzzleSpriteList.Count < 3 && attempts < maxAttempts)
            {
                PuzzleElement randomElement = _puzzleElements[Random.Range(0, _puzzleElements.Length)];
                if (!puzzleSpriteList.Contains(randomElement))
                {
                    Debug.Log("Adding to random sprite");
                    puzzleSpriteList.Add(randomElement);
                }
                attempts++;
            }

            if (attempts >= maxAttempts)
            {
                Debug.LogWarning("Max attempts reached in SetBottomElements. Check _puzzleElements for duplicates.");
            }

            // Set bottom sprites to the selected (randomized) elements
            foreach (PuzzleElement element in puzzleSpriteList)
            {
                // Tray slot i gets the i-th chosen target, so the tray needs at least as many
                // slots as there are targets.
                _bottomSprites[i].sprite = element.elementSprite;
                i++;
            }

            Debug.Log($"Bottom sprites are set and they are total {_bottomSprites.Length}");

            // Send bottom sprites to UI
            Sprite[] sprites = new Sprite[3];
            int cacheIndex = 0;
            foreach (SpriteRenderer sprite in _bottomSprites)
            {
                sprites[cacheIndex] = sprite.sprite;
                cacheIndex++;
            }
            MiniGameUIController.Instance.SetBottomImages(sprites);

            // Check each element in _puzzleElements to see if it exists in _bottomSprites
            // if it does mark it as isCorrect = TRUE otherwise FALSE
            foreach (PuzzleElement element in _puzzleElements)
            {
                // An element is correct when any tray slot shows its sprite, and PuzzleController
                // uses this flag to tell a wrong guess from a target.
                bool elementExistsInBottomSprites = System.Array.Exists(_bottomSprites, bottomElement => bottomElement.sprite == element.elementSprite);
                if (elementExistsInBottomSprites)
                {                   
                    element.isCorrect = true;                   
                }
                else
                {
                    element.isCorrect = false;
                }
                
            }
        }

        [ContextMenu("Test Bottom")]
        void Test()
        {
            for (int i = 0; i < puzzleSpriteList.Count; i++)
            {
                _bottomSprites[i].sprite = puzzleSpriteList[i].elementSprite;
            }
        }

        /// <summary>
        /// Crossfades the backdrop's Animator to the Appear or Disappear state, with a 0.1
        /// normalized transition.
        /// </summary>
        public void SetBackground(bool enabled = false)
        {
            Animator animator = darkBackground.GetComponent<Animator>();
            if (enabled)
            {
                animator.CrossFade("Appear", 0.1f);
            }
            else
            {
                animator.CrossFade("Disappear", 0.1f);
            }
        }

        /// <summary>
        /// Only the first tray slot with a matching sprite is darkened and animated toward. If no
        /// slot matches, no animation starts, but the sorting changes below still run.
        /// </summary>
        public void AnimatorFoundObject(PuzzleElement puzzleElement)
        {
            foreach (SpriteRenderer bottomElement in _bottomSprites)
            {
                if (bottomElement.sprite == puzzleElement.elementSprite)
                {
                    // Adjust the color to be darker per our need
                    Color newColor = bottomElement.color * 0.5f;
                    // Preserve the alpha value
                    newColor.a = bottomElement.color.a;

                    // Apply the updated color
                    bottomElement.color = newColor;
                    // Multiplying by 0.5 halves RGB, so (1, 0.8, 0.6, 1) becomes (0.5, 0.4, 0.3)
                    // with alpha kept at 1. The UI image with the same sprite is darkened to
                    // match.
                    MiniGameUIController.Instance.DarkenImage(bottomElement.sprite);

                    StartCoroutine(AnimatorCoroutine(puzzleElement.transform, bottomElement.transform));
                    break;
                }
            }

            // Every element is dropped just below the backdrop, and then the found one is set to
            // order 5, the same value UseHint gives a hinted element.
            foreach (PuzzleElement element in _puzzleElements)
            {
                SpriteRenderer spriteRenderer = element.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = darkBackground.sortingOrder - 1;
            }
            SpriteRenderer foundElementSpriteRenderer = puzzleElement.GetComponent<SpriteRenderer>();
            foundElementSpriteRenderer.sortingOrder = 5;
        }

        /// <summary>
        /// Runs in three 0.5 s phases: move to the screen centre, then after a 0.5 s wait scale up,
        /// then after a 1 s wait fly to finalTr while shrinking. Each loop stops once elapsed time
        /// reaches 0.5 s, so percent stays below 1; for example, elapsed 0.25 gives percent 0.5.
        /// </summary>
        IEnumerator AnimatorCoroutine(Transform tr, Transform finalTr)
        {
            // Blocks every click in PuzzleController until this coroutine ends, so no second find
            // or wrong guess can start mid-animation.
            PuzzleController.Instance.majorClick = false;
            float desiredTime = 0.5f;
            float elapsedTime = 0f;

            // Position Lerp
            Vector2 startingPosition = tr.position;
            // World point under the screen centre; a 1080x1920 screen, for example, uses pixel
            // (540, 960).
            Vector2 screenMid = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, Camera.main.nearClipPlane));
            while (elapsedTime < desiredTime)
            {
                float percent = elapsedTime / desiredTime;               
                Vector2 newPosition = Vector2.Lerp(startingPosition, screenMid, percent);
                tr.position = newPosition;
               
                elapsedTime += Time.deltaTime;
                
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            // Scale Lerp
            elapsedTime = 0f;
            Vector2 startingScale = tr.localScale;
            Vector2 targetScale = startingScale * scaleMultiplier;

            Debug.Log($"Current scale {tr.localScale}");
            while (elapsedTime < desiredTime)
            {
                float percent = elapsedTime / desiredTime;

                // The curve remaps linear progress before Lerp, which clamps the result to 0..1.
                percent = scalingAnimationCurve.Evaluate(percent);

                Vector2 newScale = Vector2.Lerp(startingScale, targetScale, percent);             
                tr.localScale = newScale;

                elapsedTime += Time.deltaTime;

                Debug.Log($"Running scale is {tr.localScale}");

                yield return null;
            }
            Debug.Log($"Current scale {tr.localScale}");

            // Snaps to the exact target, because the loop ends before percent reaches 1.
            tr.localScale = targetScale;

            yield return new WaitForSeconds(1f);

            elapsedTime = 0f;
            startingPosition = tr.position;
            Vector2 finalPosition = finalTr.position;
            // Swaps roles so that the pre-enlargement scale becomes the target and the enlarged
            // scale the start. This shrinks the element back while it flies to its slot.
            targetScale = startingScale;
            startingScale = tr.localScale;
            while (elapsedTime < desiredTime)
            {
                float percent = elapsedTime / desiredTime;

                Vector2 newPosition = Vector2.Lerp(startingPosition, finalPosition, percent);
                Vector2 newScale = Vector2.Lerp(startingScale, targetScale, percent);

                tr.position = newPosition;
                tr.localScale = newScale;
                
                elapsedTime += Time.deltaTime;
                
                yield return null;
            }
            tr.gameObject.SetActive(false);
            SetBackground(false);
            PuzzleController.Instance.majorClick = true;

            // PuzzleController increments this counter when it handles the click, before this
            // coroutine ends, so the check sees the third find after its animation.
            if (PuzzleController.Instance.totalCompletedPuzzles == 3)
            {
                MiniGameUIController.Instance.SetWinningScreen();
            }
        }
    }
}
