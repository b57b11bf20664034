/*
 * Cuts a sprite into rows×cols equal sub-sprites on the same texture, each centred on its pivot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SlidingPuzzle
{
    public class SpriteSlicer : IImageSlicer
    {
        public List<Sprite> Slice(Sprite src, int rows, int cols)
        {
            var list = new List<Sprite>(rows * cols);

            if (src == null) return list;

            Rect r = src.rect; // pixel rect
            float sw = r.width / cols;
            float sh = r.height / rows;
            
            // Sprite rects grow upward in y, so starting at the highest row puts the top-left
            // piece at list index 0. For a 200×200 rect at the origin cut 2×2, the first frame is
            // (0,100,100,100).
            for (int row = rows - 1; row >= 0; row--) // top to bottom
            {
                for (int col = 0; col < cols; col++)
                {
                    var frame = new Rect(r.x + col * sw, r.y + row * sh, sw, sh);
                    var sp = Sprite.Create(src.texture, frame, new Vector2(0.5f, 0.5f), src.pixelsPerUnit);
                    list.Add(sp);
                }
            }
            return list;
        }
    }
}
