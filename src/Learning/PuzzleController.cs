/*
 * Drives the puzzle scene as a singleton. StartPuzzle spawns a random Puzzle prefab and seeds the
 * hint list from its tray, Update runs a hover check each frame, and handlers on InputController's
 * events track the pointer and resolve clicks. A click on a target starts Puzzle's found
 * animation, and a click on a non-target reports a wrong guess; both lock input for 0.5 s through
 * click. Puzzle's coroutine toggles majorClick, so both flags must be true for a click to count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

namespace Learning
{
    public class PuzzleController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Puzzle reads majorClick and totalCompletedPuzzles through it, so it must
        /// exist before any puzzle animation runs.
        /// </summary>
        public static PuzzleController Instance;

        [SerializeField] private Puzzle[] _puzzles;
        public Puzzle _currentPuzzle;
        /// <summary>
        /// Last pointer position in screen pixels, alongside its world conversion; both the click
        /// raycast and the hover raycast use the world value.
        /// </summary>
        private Vector2 pointerScreenPosition;
        private Vector2 pointerWorldPosition;

        private PuzzleElement _currentHoveredPuzzleElement;
        private List<PuzzleElement> _hoveredPuzzleElementsList = new List<PuzzleElement>();

        /// <summary>
        /// Debounce flag that is cleared after each resolved click and restored by ResetClick 0.5 s
        /// later.
        /// </summary>
        public bool click = true;
        public bool majorClick = true;
        public bool hoverAudioPlayed = false;
        public int totalCompletedPuzzles = 0;
        public Vector2 GetPointerScreenPosition()
        {
            return pointerScreenPosition;
        }

        public Vector2 GetPointerWorldPosition()
        {
            return pointerWorldPosition;
        }

        public bool elementPicked;
        List<Sprite> newBottomSprites = new List<Sprite>();
        /// <summary>
        /// Tray renderers not yet hinted or found. UseHint draws from this list and successful
        /// clicks remove from it.
        /// </summary>
        List<SpriteRenderer> hintSprites = new List<SpriteRenderer>();
        public Image testSprite;
        #region Standard Functions
        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Only the performed phase updates the cached position that both raycasts read.
            InputController.screenPointEvent += (ctx) =>
            {
                if (ctx.performed)
                {
                    pointerScreenPosition = ctx.ReadValue<Vector2>();
                    pointerWorldPosition = Camera.main.ScreenToWorldPoint(pointerScreenPosition);
                    Debug.Log($"Screen {pointerScreenPosition}, World {pointerWorldPosition}");
                }
            };

            InputController.screenClickEvent += (ctx) =>
            {
                if (!majorClick)
                {
                    return;
                }

                if (ctx.phase == InputActionPhase.Performed)
                {
                    if (!click) return;
                    Debug.Log("Clicked on screen");

                    // A zero-direction 2D raycast returns the collider containing the point
                    // itself, so it acts as a point test.
                    var hit = Physics2D.Raycast(pointerWorldPosition, Vector2.zero);

                    if (hit.collider != null)
                    {
                        PuzzleElement puzzleElement;
                        hit.collider.gameObject.TryGetComponent<PuzzleElement>(out puzzleElement);
                        if (puzzleElement != null)
                        {
                            // Checks tray slots in order. A match on any slot is a find, and a
                            // non-target triggers the wrong guess at the first non-null slot; a
                            // target that misses one slot moves on to the next.
                            foreach (SpriteRenderer bottomSprite in _currentPuzzle.GetBottomSprites())
                            {
                                if (bottomSprite != null)
                                {
                                    if (bottomSprite.sprite == puzzleElement.elementSprite)
                                    {
                                        _currentPuzzle.SetBackground(true);
                                        // Clearing selectable stops PuzzleElement's hover tweens
                                        // from fighting the coroutine's scaling.
                                        puzzleElement.selectable = false;
                                        // A found element is no longer hinted.
                                        hintSprites.RemoveAll(hint => hint.sprite == puzzleElement.elementSprite);

                                        _currentPuzzle.AnimatorFoundObject(puzzleElement);
                                        // Counted here, before the animation finishes; Puzzle
                                        // checks for 3 once its coroutine ends.
                                        totalCompletedPuzzles++;
                                        click = false;
                                        // ResetClick is invoked by name, so renaming it requires
                                        // changing this string.
                                        Invoke("ResetClick", 0.5f);
                                        return;
                                    }
                                    else if (!puzzleElement.isCorrect)
                                    {
                                        MiniGameUIController.Instance.OnWrongGuess(puzzleElement.gameObject);
                                        click = false;
                                        Invoke("ResetClick", 0.5f);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            };

            StartPuzzle();
        }

        private void ResetClick() => click = true;
        void Update()
        {
            CheckForPuzzleElement();
        }
        #endregion

        void IsPuzzleElementValid(Sprite sprite)
        {
        }

        /// <summary>
        /// Hints one random remaining tray target: it enlarges the matching element, raises it to
        /// order 5 above the others and fades the backdrop in. It then removes that slot so it is
        /// never hinted twice, and does nothing once the list is empty.
        /// </summary>
        [ContextMenu("Use Hint")]
        public void UseHint()
        {
            // Does nothing once every tray element is hinted or found.
            if (hintSprites.Count == 0) return;
            // With three hints left, Random.Range(0, 3) yields 0, 1 or 2, because the int overload
            // excludes the upper bound.
            Sprite randomElementSprite = hintSprites[Random.Range(0, hintSprites.Count)].sprite;
           
            foreach (SpriteRenderer hintSprite in hintSprites)
            {
                if (hintSprite.sprite == randomElementSprite)
                {
                    testSprite.sprite = hintSprite.sprite;
                    
                    PuzzleElement[] elements = _currentPuzzle.GetPuzzleElements();
                    // The tray sprites were taken from these elements by SetBottomElements, so a
                    // match is expected; First throws if there is none.
                    PuzzleElement element = elements.Where(element => element.elementSprite == randomElementSprite).First();

                    element.PointerEnter();

                    SpriteRenderer bkGround = _currentPuzzle.darkBackground;
                    foreach (PuzzleElement ele in elements)
                    {
                        SpriteRenderer spriteRenderer = ele.GetComponent<SpriteRenderer>();
                        spriteRenderer.sortingOrder = bkGround.sortingOrder - 1;
                    }

                    SpriteRenderer eleSpriteRenderer = element.GetComponent<SpriteRenderer>();
                    eleSpriteRenderer.sortingOrder = 5;
                    bkGround.GetComponent<Animator>().CrossFade("Appear", 0.1f);
                    hintSprites.Remove(hintSprite);
                    // Leaving at once is required, because the list was just modified and
                    // continuing the foreach would throw InvalidOperationException.
                    break;
                }
            }
        }

        /// <summary>
        /// Spawns a randomly chosen puzzle prefab at the world origin and refills the hints from
        /// its tray after SetBottomElements has assigned the targets.
        /// </summary>
        [ContextMenu("Start Puzzle")]
        public void StartPuzzle()
        {
            hintSprites.Clear();
            hintSprites = new List<SpriteRenderer>();
            var puzzle = Instantiate(_puzzles[UnityEngine.Random.Range(0, _puzzles.Length)], Vector2.zero, Quaternion.identity);
            _currentPuzzle = puzzle;
            _currentPuzzle.SetBottomElements();
            
            foreach (SpriteRenderer bottomSprite in _currentPuzzle.GetBottomSprites())
            {
                hintSprites.Add(bottomSprite);
            }
        }

        #region Puzzle Check
        /// <summary>
        /// Hover state machine run every frame. Moving onto a new element shrinks the previous one,
        /// enlarges the new one and plays the hover sound; leaving for empty space or another
        /// collider shrinks the current one and re-arms the sound.
        /// </summary>
        void CheckForPuzzleElement()
        {
            // create raycase hit
            RaycastHit2D hit = Physics2D.Raycast(pointerWorldPosition, Vector2.zero);

            var previousHoveredPuzzleElement = _currentHoveredPuzzleElement;

            if (hit.collider != null) // if something is hovereing
            {
                // Check if it's a puzzleElement
                PuzzleElement puzzleElement = hit.collider.GetComponent<PuzzleElement>();

                if (puzzleElement != null)
                {
                    if (puzzleElement != _currentHoveredPuzzleElement)
                    {
                        if (previousHoveredPuzzleElement != null)
                        {
                            previousHoveredPuzzleElement.PointerExit();
                            hoverAudioPlayed = false;
                        }

                        _currentHoveredPuzzleElement = puzzleElement;
                        _currentHoveredPuzzleElement.PointerEnter();

                        if (!hoverAudioPlayed)
                        {
                            AudioController.Instance.PlayPuzzleHoverAudio();
                            hoverAudioPlayed = true;
                        }
                    }
                }
                else
                {
                    if (_currentHoveredPuzzleElement != null)
                    {
                        _currentHoveredPuzzleElement.PointerExit();
                        _currentHoveredPuzzleElement = null;
                        hoverAudioPlayed = false;
                    }
                }
            }
            else
            {
                if (_currentHoveredPuzzleElement != null)
                {
                    _currentHoveredPuzzleElement.PointerExit();
                    _currentHoveredPuzzleElement = null;
                    hoverAudioPlayed = false;
                }
            }
        }
        #endregion
    }
}
