/*
 * Button roles: an undefined default, or stepping to previous or next.
 */
namespace ETFXPEL
{
    public enum ButtonTypes
    {
        NotDefined,
        Previous,
        Next
    }
}
