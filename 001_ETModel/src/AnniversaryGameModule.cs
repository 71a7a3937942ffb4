/*
 * Registers the theme module named "AnniversaryGame" and builds an AnniversaryGameData for each
 * key from its stored data.
 */
namespace ETModel
{
    public class AnniversaryGameModule : ZoneThemeModule<AnniversaryGameData>
    {
        public override string Name => "AnniversaryGame";

        protected override AnniversaryGameData Create(string key, DData data, bool markAsDirty)
        {
            return new AnniversaryGameData(key, data, markAsDirty);
        }
    }
}
