/*
 * Rule set that turns tile clicks into an optional move, replays remote moves and shuffles from a
 * seed.
 */
using UnityEngine;

namespace SlidingPuzzle
{
    public interface IPuzzleMode
    {
        void Initialize(PuzzleContext ctx);
        PuzzleMove? OnTileClicked(Tile t);
        void ApplyRemoteMove(PuzzleMove move);
        void Shuffle(int seed);
        bool IsSolved();
    }
}
