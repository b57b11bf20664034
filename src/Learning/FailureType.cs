/*
 * Reason an attempt failed, with none meaning no failure.
 */
namespace Learning
{
    public enum FailureType
    {
        incorrectBuilding,
        incorrectCity,
        notEnoughItems,
        none
    }
}
