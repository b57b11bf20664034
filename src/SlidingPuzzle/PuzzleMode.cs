/*
 * Selects which puzzle rule set runs: swapping tiles or sliding them.
 */
namespace SlidingPuzzle
{
    public enum PuzzleMode
    {
        Swap,
        Sliding
    }
}
