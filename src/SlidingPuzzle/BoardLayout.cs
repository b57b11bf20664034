using UnityEngine;

namespace SlidingPuzzle
{
    /// <summary>
    /// Class that manages how tiles are positioned.
    /// </summary>
    public class BoardLayout
    {
        public float CellSize => cell;

        // Constructor
        public BoardLayout(Vector2 boardSize, int rows, int cols, float spacing)
        {
            this.cols = cols;
            this.rows = rows;
            this.spacing = spacing;
            this.size = boardSize;

            // Compute cell size that fits inside boardSize with spacing.
            float totalSpacingX = spacing * (cols - 1);
            float totalSpacingY = spacing * (rows - 1);
            float availW = (size.x - totalSpacingX) / cols;
            float availH = (size.y - totalSpacingY) / rows;
            // Largest floored square cell that fits both axes. Example: a 400×400 board, 3×3,
            // spacing 10 gives (400−20)/3 ≈ 126.7, floored to 126.
            cell = Mathf.Floor(Mathf.Min(availW, availH));
        }

        /// <summary>
        /// returns the anchoredPosition (center of tile in pivot-centered coordinates).
        /// </summary>
        public Vector2 PositionForIndex(int index)
        {
            int r = index / cols;
            int c = index % cols;

            // The grid is centred on the board, whatever space the floored cells leave.
            float boardLeft = -(cols * cell + (cols - 1) * spacing) / 2f + cell / 2f;
            float boardTop  =  (rows * cell + (rows - 1) * spacing) / 2f - cell / 2f;

            float x = boardLeft + c * (cell + spacing);
            float y = boardTop  - r * (cell + spacing);

            return new Vector2(x, y);
        }

        private readonly int rows;
        private readonly int cols;
        private readonly float spacing;
        private readonly Vector2 size;
        private readonly float cell;
    }
}
