/*
 * Holds four static boolean flags shared process-wide; each defaults to false.
 */
namespace ETHotfix
{
    public class Define
    {
        public static bool IsEditorMode;
        public static bool CheckBattle;
        public static bool NoCheckBattle;
        public static bool CheckTeam;
    }
}
