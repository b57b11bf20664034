/*
 * Supplies puzzle images one at a time, either picked at random or drawn from a shuffled bag so
 * each image comes once before any comes again. PuzzleMove is a plain pair of board indices for a
 * move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SlidingPuzzle
{
    /// <summary>
    /// Represents a move between two board indices.
    /// </summary>
    public struct PuzzleMove
    {
        public int A;
        public int B;
        public PuzzleMove(int a, int b) { A = a; B = b; }
    }

    
    /// <summary>
    /// Describes a set of images for a puzzle.
    /// </summary>
    [CreateAssetMenu(menuName = "SlidingPuzzle/PuzzleSet")]
    public class PuzzleSet : ScriptableObject
    {
        public List<Sprite> images = new List<Sprite>();
        /// <summary>
        /// When false, NextFromBag picks with UnityEngine.Random and the bag is left alone.
        /// </summary>
        public bool shuffleBagNoRepeat = true;

        private List<int> bag = new List<int>();
        private int bagPos = 0;
        private System.Random rng = new System.Random();

        public Sprite NextFromBag()
        {
            if (images == null || images.Count == 0) return null;

            if (!shuffleBagNoRepeat)
            {
                return images[UnityEngine.Random.Range(0, images.Count)];
            }

            // The bag is rebuilt when the image count has changed or every entry has been handed
            // out.
            if (bag.Count != images.Count || bagPos >= bag.Count)
            {
                bag.Clear();
                for (int i = 0; i < images.Count; i++) bag.Add(i);
                // Fisher–Yates shuffle over the indices.
                for (int i = bag.Count - 1; i > 0; i--)
                {
                    int j = rng.Next(i + 1);
                    (bag[i], bag[j]) = (bag[j], bag[i]);
                }
                bagPos = 0;
            }
            // Post-increment moves the cursor. With 3 images shuffled to [2,0,1], three calls
            // return images 2, 0 and 1, and the fourth call reshuffles.
            return images[bag[bagPos++]];
        }
    }

}
