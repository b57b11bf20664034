/*
 * Applies swap-mode rules. Two clicks on non-empty tiles exchange them anywhere on the board, and
 * clicking the same tile twice cancels the choice. Positions always come from the layout for the
 * new index. Shuffle gives every tile in the list a random slot, the empty one included.
 * Initialize must run first and clears any pending selection.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace SlidingPuzzle
{
    /// <summary>
    /// Logic for swap mode.
    /// </summary>
    public class SwapMode : IPuzzleMode
    {
        private PuzzleContext ctx;
        /// <summary>
        /// First tile of a pending pair; null when nothing is selected.
        /// </summary>
        private Tile selectedA;

        public void Initialize(PuzzleContext context)
        {
            ctx = context;
            selectedA = null;
        }

        public PuzzleMove? OnTileClicked(Tile t)
        {
            if (t == null || t.isEmpty) return null;

            if (selectedA == null)
            {
                selectedA = t;
                return null;
            }

            // A second click on the same tile deselects it without making a move.
            if (selectedA == t)
            {
                selectedA = null;
                return null;
            }

            // Swap selectedA and t
            var a = selectedA;
            var b = t;

            int aIdx = a.currentIndex;
            int bIdx = b.currentIndex;

            // Move visually
            a.Rect.anchoredPosition = ctx.layout.PositionForIndex(bIdx);
            b.Rect.anchoredPosition = ctx.layout.PositionForIndex(aIdx);

            // Update indices
            a.SetCurrentIndex(bIdx);
            b.SetCurrentIndex(aIdx);

            selectedA = null;
            // The move records the two old indices, so ApplyRemoteMove can find the same tiles
            // elsewhere by index.
            return new PuzzleMove(aIdx, bIdx);
        }

        public void ApplyRemoteMove(PuzzleMove move)
        {
            var tileA = Shuffler.FindByCurrentIndex(ctx.tiles, move.A);
            var tileB = Shuffler.FindByCurrentIndex(ctx.tiles, move.B);
            if (tileA == null || tileB == null) return;

            // These match move.A and move.B, since the tiles were found by those indices.
            int oldA = tileA.currentIndex;
            int oldB = tileB.currentIndex;

            // Move visually
            tileA.Rect.anchoredPosition = ctx.layout.PositionForIndex(oldB);
            tileB.Rect.anchoredPosition = ctx.layout.PositionForIndex(oldA);

            // Update indices
            tileA.SetCurrentIndex(oldB);
            tileB.SetCurrentIndex(oldA);
        }

        public void Shuffle(int seed)
        {
            var rng = new Random(seed);
            int n = ctx.tiles.Count;
            // Tile i goes to cell perm[i]. The permutation can be the identity, which leaves the
            // board already solved.
            int[] perm = Shuffler.GeneratePermutation(n, rng);

            for (int i = 0; i < n; i++)
            {
                var t = ctx.tiles[i];
                int newIdx = perm[i];
                t.Rect.anchoredPosition = ctx.layout.PositionForIndex(newIdx);
                t.SetCurrentIndex(newIdx);
            }
        }

        public bool IsSolved()
        {
            for (int i = 0; i < ctx.tiles.Count; i++)
            {
                var t = ctx.tiles[i];
                if (t.isEmpty) continue;
                // Same rule as sliding mode: the empty tile's index is ignored.
                if (t.currentIndex != t.correctIndex) return false;
            }
            return true;
        }
    }
}
