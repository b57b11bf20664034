/*
 * Broadcasts shuffles and moves, and raises events when remote ones arrive; a shuffle carries
 * seed, mode and grid size.
 */
using System;

namespace SlidingPuzzle
{
    public interface IPuzzleSync
    {
        event Action<int, PuzzleMode, int> OnRemoteShuffle;   // seed, mode, grid
        event Action<PuzzleMove> OnRemoteMove;
        void BroadcastShuffle(int seed, PuzzleMode mode, int grid);
        void BroadcastMove(PuzzleMove move);
    }
}
