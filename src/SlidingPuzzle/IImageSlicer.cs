/*
 * Contract for cutting one sprite into a list of sprites for a rows-by-cols grid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SlidingPuzzle
{
    public interface IImageSlicer
    {
        List<Sprite> Slice(Sprite src, int rows, int cols);
    }
}
