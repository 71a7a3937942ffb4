/*
 * Declares an empty class with no fields, methods or base type.
 */
namespace ETHotfix
{
    public class UnitResonanceLimitConfigCategory
    {
    }
}
