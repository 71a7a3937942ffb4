/*
 * ShowText accepts a string and does nothing, as its body is empty.
 */
namespace ETHotfix
{
    public class FloatInfoItemComponent
    {
        public static void ShowText(string info)
        {

        }
    }
}
