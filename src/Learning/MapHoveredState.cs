/*
 * Whether the map is currently hovered or not hovered.
 */
namespace Learning
{
    public enum MapHoveredState
    {
        hovered,
        notHovered
    }
}
