/*
 * Holds a board's tiles, layout, grid size, empty-slot index and spacing together, with no
 * behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SlidingPuzzle
{
    public class PuzzleContext
    {
        public List<Tile> tiles;
        public RectTransform board;
        public BoardLayout layout;
        public int gridSize;
        public int emptyIndex;
        public float spacing;
    }
}
