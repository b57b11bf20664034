/*
 * Whether navigation targets a single building or a city.
 */
namespace Learning
{
    public enum NavigationType
    {
        building,
        city
    }
}
