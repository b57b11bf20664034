using UnityEngine;

namespace SlidingPuzzle
{
    [CreateAssetMenu(menuName = "SlidingPuzzle/PuzzleConfig")]
    public class PuzzleConfig : ScriptableObject
    {
        [Header("Image")]
        public Sprite sourceImage;                   // full image
        public PuzzleMode mode;                      // Slide (RTL-safe) or SwapAnywhere

        [Header("Round Flow (optional)")]
        public bool endlessMode;                     // kept for compatibility

        /// <summary>
        /// Clamped to 2 to 8 in the Inspector. Hint code falls back to 3 when no config is
        /// assigned.
        /// </summary>
        [Range(2, 8)] public int gridSize = 3;       // NxN

        [Header("Timer")]
        public bool useTimer = true;                 // if false, PuzzleManager skips its timer logic
        /// <summary>
        /// Clamped to 10 to 600 in the Inspector, which shows as 00:10 to 10:00.
        /// </summary>
        [Range(10, 600)] public int timerSeconds = 120;

        [Tooltip("Solved preview shown before shuffle (seconds).")]
        public float solvedPreviewSeconds = 0.7f;

        [Header("Hints")]
        [Tooltip("Free visual hints available at the start of each round")]
        public int freeHintsPerRound = 1;            // free hints award on round start
        [Tooltip("If true, paid/extra hints in Swap mode can auto-place one tile.")]
        public bool allowAutoPlaceHintInSwap = true; // hint can swap in Swap mode
        [Range(0.2f, 4f)] public float hintPulseSeconds = 1.5f;
        public Color hintColor = new Color(0.1f, 1f, 0.4f, 0.9f);
    }
}
