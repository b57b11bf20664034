/*
 * Outcome of a drag: either it succeeded or it failed.
 */
namespace Learning
{
    public enum DragState
    {
        success,
        failure
    }
}
