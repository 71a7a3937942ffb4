using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 秘境信息扩展: the level layouts (bound by SecretMapHelper once they are loaded), the buffs the
    /// role picked up in its chapter, and the effect shown on a node.
    /// </summary>
    public static class SecretMapInfoExtension
    {
        /// <summary>
        /// A level's layout by chapter and map (SecretMapHelper.GetMapInfo).
        /// </summary>
        public static Func<int, int, SecretMapLvInfo> GetLvInfo;

        /// <summary>
        /// The attributes the buffs picked up in the role's chapter give its battles (each buff
        /// config's BuffKeys with their BuffValues, summed); null when it has none.
        /// </summary>
        /// <summary>
        /// The role may skip the secret map's battles (its jump unlock, UnLockNameType.SecretMapJump).
        /// </summary>
        public static bool IsUnlockJump(this SecretMapInfo self)
        {
            return self.Domain.IsUnlock(UnLockNameType.SecretMapJump);
        }

        public static Dictionary<string, Fix64> GetAttrDict(this SecretMapInfo self)
        {
            List<int> list = self.GetBuffList(self.Chapter);
            if (list == null || list.Count == 0)
            {
                return null;
            }

            Dictionary<string, Fix64> dict = new Dictionary<string, Fix64>();
            foreach (int id in list)
            {
                SecretMapConfig config = SecretMapConfigCategory.Instance.Get(id);
                if (config == null)
                {
                    continue;
                }

                for (int i = 0; i < config.BuffKeys.Length && i < config.BuffValues.Length; i++)
                {
                    dict.AddValue(config.BuffKeys[i], config.BuffValues[i]);
                }
            }

            return dict;
        }

        /// <summary>
        /// The effect shown on the node; null or empty removes it (its key is guessed).
        /// </summary>
        public static void SetEffect(this SecretMapNodeEns ens, string effect)
        {
            ens.SetString("ef", string.IsNullOrEmpty(effect) ? null : effect);
        }
    }
}
