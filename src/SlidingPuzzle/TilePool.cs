/*
 * Keeps the shared tile list at least as long as needed by instantiating the prefab under the
 * board, and never destroys tiles. Extra tiles are hidden. The first needed tiles are shown and
 * sized to the layout's square cell, but their positions are not set here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SlidingPuzzle
{
    /// <summary>
    /// Class to produce tiles.
    /// </summary>
    public static class TilePool
    {
        public static void BuildOrResizeTiles(
            List<Tile> tiles,
            RectTransform board,
            GameObject prefab,
            int needed,
            BoardLayout layout)
        {
            while (tiles.Count < needed)
            {
                var go = GameObject.Instantiate(prefab, board);
                // The name uses the tile's list index at creation time.
                go.name = $"Tile_{tiles.Count}";
                tiles.Add(go.GetComponent<Tile>());
            }

            // Surplus tiles are deactivated rather than removed, so a later larger board can reuse
            // them.
            for (int i = needed; i < tiles.Count; i++)
                tiles[i].gameObject.SetActive(false);

            float cell = layout.CellSize;
            for (int i = 0; i < needed; i++)
            {
                var t = tiles[i];
                t.gameObject.SetActive(true);
                var rt = t.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(cell, cell);
                rt.localScale = Vector3.one;
            }
        }
    }
}
