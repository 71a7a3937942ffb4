/*
 * Lets an int be written as a Fix64 through value.Fix64().
 */
namespace ETHotfix
{
    public static class Fix64Extension
    {
        public static global::Fix64 Fix64(this int value)
        {
            return global::Fix64.New(value);
        }
    }
}
