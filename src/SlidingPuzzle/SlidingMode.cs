/*
 * Applies sliding-puzzle rules to the shared PuzzleContext. A clicked tile next to the gap trades
 * places with the empty tile, which updates both anchored positions, both current indices and
 * ctx.emptyIndex. The returned PuzzleMove can be replayed through ApplyRemoteMove. Initialize must
 * run first, because every other member reads ctx. Shuffle makes random legal slides from a seed,
 * so the same seed gives the same layout.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace SlidingPuzzle
{
    /// <summary>
    /// Logic for sliding mode.
    /// Logic only - rendering and pool ownership live in PuzzleManager.
    /// </summary>
    public class SlidingMode : IPuzzleMode
    {
        private PuzzleContext ctx;

        public void Initialize(PuzzleContext context)
        {
            ctx = context;
        }

        public PuzzleMove? OnTileClicked(Tile t)
        {
            if (t == null || t.isEmpty) return null;
            // Only tiles directly beside the gap in the same row or column can move, with gridSize
            // used as the column count.
            if (!Shuffler.AreNeighbors(ctx.gridSize, t.currentIndex, ctx.emptyIndex)) return null;

            int a = t.currentIndex;
            int b = ctx.emptyIndex;

            var empty = Shuffler.FindByCurrentIndex(ctx.tiles, b);
            if (empty == null) return null;

            // The two tiles swap their current anchored positions instead of recomputing them from
            // the layout.
            Vector2 posA = t.Rect.anchoredPosition;
            Vector2 posB = empty.Rect.anchoredPosition;

            t.Rect.anchoredPosition = posB;
            empty.Rect.anchoredPosition = posA;

            t.SetCurrentIndex(b);
            empty.SetCurrentIndex(a);
            ctx.emptyIndex = a;

            // A is the clicked tile's old cell, which is now the gap, and B is the old gap.
            return new PuzzleMove(a, b);
        }

        public void ApplyRemoteMove(PuzzleMove move)
        {
            // Swap indices A and B
            var tileA = Shuffler.FindByCurrentIndex(ctx.tiles, move.A);
            var tileB = Shuffler.FindByCurrentIndex(ctx.tiles, move.B);
            if (tileA == null || tileB == null) return;

            // Swap positions by current indices
            Vector2 posA = tileA.Rect.anchoredPosition;
            Vector2 posB = tileB.Rect.anchoredPosition;
            tileA.Rect.anchoredPosition = posB;
            tileB.Rect.anchoredPosition = posA;

            // Both indices are read before either is overwritten.
            int oldAIdx = tileA.currentIndex;
            int oldBIdx = tileB.currentIndex;
            tileA.SetCurrentIndex(oldBIdx);
            tileB.SetCurrentIndex(oldAIdx);

            // The empty slot ends up at A's old index
            ctx.emptyIndex = oldAIdx;
        }

        public void Shuffle(int seed)
        {
            var rng = new Random(seed);
            // Slide count is 6 per cell, never below 10. A 3×3 grid gets 54 slides, a 4×4 grid
            // gets 96 and a 1×1 grid gets 10.
            int moves = Mathf.Max(10, ctx.gridSize * ctx.gridSize * 6);
            Shuffler.SlidingShuffleByRandomMoves(ctx.tiles, ctx.layout, ctx.gridSize, ref ctx.emptyIndex, rng, moves);
        }

        public bool IsSolved()
        {
            for (int i = 0; i < ctx.tiles.Count; i++)
            {
                var t = ctx.tiles[i];
                if (t.isEmpty) continue;
                // The empty tile is skipped, so solved means every picture tile is on its correct
                // index.
                if (t.currentIndex != t.correctIndex) return false;
            }
            return true;
        }
    }
}
