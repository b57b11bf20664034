/*
 * Identifies a building: one named temple and three lettered buildings.
 */
namespace Learning
{
    public enum BuildingType
    {
        SolomonTemple,
        BuildingA,
        BuildingB,
        BuildingC
    }
}
