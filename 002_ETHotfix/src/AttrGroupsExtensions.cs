/*
 * Routes attribute values into the typed AttrGroup buckets held by an AttrGroups. RefreshGroup
 * builds or takes an AttribCfg, scales its value according to the attribute config, and resolves
 * extended names to their base attribute. Refresh then fetches the group for the config's
 * AttribType and adds the value through AttrGroupExtensions.AddAttr. SetGroupValue instead
 * overwrites a value in a group and can be told not to create a missing group.
 */
using ETModel;

namespace ETHotfix
{
    public static class AttrGroupsExtensions
    {
        public static void RefreshGroup(this AttrGroups self, string key, Fix64 value, long attribType = 0)
        {
            // A temporary config wraps the plain key and value so that both overloads share one
            // path. It is disposed right after use, so the other overload must not keep a
            // reference to it.
            AttribCfg cfg = AttribCfg.Create();
            // A type of zero or below falls back to 29.
            cfg.AttribType = attribType <= 0 ? 29 : attribType;
            cfg.IsEvent = true;
            cfg.KeyStr = key;
            cfg.Value = value;
            self.RefreshGroup(key, cfg);
            cfg.Dispose();
        }

        public static void RefreshGroup(this AttrGroups self, string key, AttribCfg cfg)
        {
            int index = 0;
            var attrConfig = AttrConfigCategory.Instance.GetConfig(key);
            if (attrConfig != null)
            {
                // index is the attribute's type number from AttrType; its only use is to choose
                // between the two branches below.
                index = AttrType.GetType(key);
                // Non-value attributes are scaled down by 100, so an input of 15 becomes 0.15. The
                // division writes back into cfg.Value, so the caller's config holds the scaled
                // value afterwards.
                if (!attrConfig.IsValue)
                {
                    cfg.Value /= 100f;
                }

                if (index >= 15001)
                {
                    // A config that carries a SubKey is rejected with an error log, and nothing is
                    // stored.
                    if (cfg.SubKey > 0)
                    {
                        Log.Error("subkey不需要存在，需要修改");
                        return;
                    }

                    // This branch stores the value under cfg.KeyStr, while the other branch uses
                    // key. In the recursive call made for an extended name, KeyStr still holds the
                    // extended name while key holds the base name.
                    self.Refresh(cfg.AttribType, cfg.KeyStr, cfg.Value);
                }
                else
                {
                    if (cfg.SubKey > 0)
                    {
                        Log.Error("subkey不需要存在，需要修改");
                        return;
                    }

                    self.Refresh(cfg.AttribType, key, cfg.Value);
                }
            }
            else
            {
                // The name is not a base attribute. An extended name is resolved to its base
                // attribute and retried with the same cfg; a name found in neither table is
                // ignored without error.
                var extAttrConfig = ExtAttrConfigCategory.Instance.GetConfig(key);
                if (extAttrConfig != null)
                {
                    var config = AttrConfigCategory.Instance.Get(extAttrConfig.KeyStr);
                    self.RefreshGroup(config.Key, cfg);
                }
            }
        }

        public static void Refresh(this AttrGroups self, long type, string attr, Fix64 value)
        {
            AttrGroup attrGroup = self.GetGroup(type);
            attrGroup.AddAttr(attr, value);
        }

        public static void SetGroupValue(this AttrGroups self, long type, string attr, Fix64 value,
            bool addIfNoExist = true)
        {
            // When no group comes back, the value is dropped.
            AttrGroup attrGroup = self.GetGroup(type, addIfNoExist);
            if (attrGroup != null)
            {
                attrGroup.SetAttr(attr, value);
            }
        }
    }
}
