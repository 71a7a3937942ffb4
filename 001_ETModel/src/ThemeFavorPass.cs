/*
 * ThemeVip subtype with no added state; ThemeFavorLoginPass builds on it.
 */
namespace ETModel
{
    public class ThemeFavorPass : ThemeVip
    {
        public ThemeFavorPass(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
