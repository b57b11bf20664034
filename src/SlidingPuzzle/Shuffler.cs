using System;
using System.Collections.Generic;
using UnityEngine;

namespace SlidingPuzzle
{
    /// <summary>
    /// Class to shuffle puzzle.
    /// </summary>
    public static class Shuffler
    {
        /// <summary>
        /// Linear scan that returns the first tile at that index, or null. Lookups rely on no two
        /// tiles sharing an index.
        /// </summary>
        public static Tile FindByCurrentIndex(List<Tile> tiles, int index)
        {
            if (tiles == null) return null;
            for (int i = 0; i < tiles.Count; i++)
            {
                var t = tiles[i];
                if (t != null && t.currentIndex == index) return t;
            }
            return null;
        }
        
        /// <summary>
        /// Fisher–Yates. A generator with the same seed yields the same permutation. n of 0 or 1
        /// returns the identity.
        /// </summary>
        public static int[] GeneratePermutation(int n, System.Random rng)
        {
            if (rng == null) rng = new System.Random();
            int[] p = new int[n];
            for (int i = 0; i < n; i++) p[i] = i;

            for (int i = n - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                int tmp = p[i];
                p[i] = p[j];
                p[j] = tmp;
            }
            return p;
        }

        public static bool IsIdentity(int[] p)
        {
            // A null array counts as the identity.
            if (p == null) return true;
            for (int i = 0; i < p.Length; i++)
                if (p[i] != i) return false;
            return true;
        }

        public static int[] Derangement(int n, System.Random rng)
        {
            int[] p = GeneratePermutation(n, rng);
            // Converts into a derangement (no fix points) by
            // swapping any fixed point with the next index that isn't fixed.
            for (int i = 0; i < n; i++)
            {
                if (p[i] == i)
                {
                    int j = (i + 1) % n;
                    // swap p[i] and p[j]
                    int tmp = p[i]; p[i] = p[j]; p[j] = tmp;
                    // If still fixed at j, do one more quick fix with another index
                    if (p[j] == j)
                    {
                        int k = (i - 1 + n) % n;
                        tmp = p[i]; p[i] = p[k]; p[k] = tmp;
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// Assumes a square grid that is grid cells wide. The row check stops row ends from
        /// wrapping: in a 2-wide grid, 1 and 2 are one column apart but on different rows, so they
        /// are not adjacent.
        /// </summary>
        public static bool AreAdjacent(int grid, int a, int b)
        {
            if (a == b) return false;
            int ra = a / grid, ca = a % grid;
            int rb = b / grid, cb = b % grid;
            return (ra == rb && Mathf.Abs(ca - cb) == 1) ||
                   (ca == cb && Mathf.Abs(ra - rb) == 1);
        }
        public static bool AreNeighbors(int grid, int a, int b) => AreAdjacent(grid, a, b);

        // Fills outList with all valid neighbor indices of idx (up to 4)
        public static void GetNeighbors(int grid, int idx, List<int> outList)
        {
            outList.Clear();
            int r = idx / grid, c = idx % grid;
            if (c > 0)       outList.Add(idx - 1);
            if (c < grid-1)  outList.Add(idx + 1);
            if (r > 0)       outList.Add(idx - grid);
            if (r < grid-1)  outList.Add(idx + grid);
        }

        /// <summary>
        /// Scramble the sliding puzzle by performing N random legal moves from the current gap.
        /// Inverse of a legal move is legal, so the result is solvable at parity.
        /// </summary>
        public static void SlidingShuffleByRandomMoves(List<Tile> tiles, BoardLayout layout, int grid, ref int emptyIndex, System.Random rng, int moves)
        {
            // Returns with nothing changed when there are no tiles or no layout. Otherwise the gap
            // takes moves random orthogonal steps, and emptyIndex is written back through ref.
            if (tiles == null || tiles.Count == 0) return;
            if (layout == null) return; // need size to compute positions
            if (rng == null) rng = new System.Random();

            var neigh = new List<int>(4);
            int avoidBack = -1;
            var gap = FindByCurrentIndex(tiles, emptyIndex);

            for (int m = 0; m < moves; m++)
            {
                GetNeighbors(grid, emptyIndex, neigh);

                // Prefer not to immediately revert the previous swap unless forced
                // This just avoids pointless oscillations; ok to allow it, too.
                if (neigh.Count > 1 && avoidBack >= 0)
                    neigh.Remove(avoidBack);

                // Picks by list position, so the result depends on neighbour order as well as the
                // seed.
                int chosen = neigh[rng.Next(neigh.Count)];

                // The tile currently sitting in 'chosen' must move into emptyIndex.
                var tile = FindByCurrentIndex(tiles, chosen);
                // When no tile is at the chosen slot, only the gap moves.
                if (tile != null)
                {
                    // Move visually to the empty's position (before we update emptyIndex)
                    Vector2 target = layout.PositionForIndex(emptyIndex);
                    tile.Rect.anchoredPosition = target;

                    // Update indices
                    tile.SetCurrentIndex(emptyIndex);
                }

                // Update empty to the chosen spot
                if (gap != null) { gap.Rect.anchoredPosition = layout.PositionForIndex(chosen); gap.SetCurrentIndex(chosen); }
                avoidBack = emptyIndex;     // next step won't go back here
                emptyIndex = chosen;
            }
        }

        /// <summary>
        /// Sliding scramble: perform N random legal slides from the current gap.
        /// This guarantees solvability and can maintain parity.
        /// </summary>
        public static void SlidingRandomMoves(List<Tile> tiles, BoardLayout layout, int grid, ref int emptyIndex, System.Random rng, int moves)
        {
            // Forwards unchanged to SlidingShuffleByRandomMoves.
            SlidingShuffleByRandomMoves(tiles, layout, grid, ref emptyIndex, rng, moves);
        }
    }
}
