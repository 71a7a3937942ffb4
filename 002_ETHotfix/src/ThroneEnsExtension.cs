using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class ThroneEnsExtension
    {
        /// <summary>
        /// The throne's row (by its ClassId), or null.
        /// </summary>
        public static ThroneConfig Config(this ThroneEns self)
        {
            return ThroneConfigCategory.Instance.Get(self.ClassId);
        }

        /// <summary>
        /// Adds the throne's attributes and those of the throne injected into it (inject may be
        /// null): each the Attr/AttrValue columns of its quality's row at its level (the columns are
        /// guessed as the other attribute rows').
        /// </summary>
        public static void AppendAttrs(this ThroneEns self, ThroneEns inject, Dictionary<string, Fix64> attrs)
        {
            AppendLevelAttrs(self, attrs);
            if (inject != null)
            {
                AppendLevelAttrs(inject, attrs);
            }
        }

        private static void AppendLevelAttrs(ThroneEns throne, Dictionary<string, Fix64> attrs)
        {
            ThroneConfig config = throne.Config();
            if (config == null)
            {
                return;
            }
            ThroneLevelConfig levelConfig = ThroneLevelConfigCategory.Instance.GetConfig(config.Quality, throne.Level);
            if (levelConfig == null)
            {
                return;
            }
            foreach (var kv in MultiAttrConfigHelper.BuildReadOnlyMulti(levelConfig))
            {
                attrs.AddValue(kv.Key, kv.Value);
            }
        }
    }
}
