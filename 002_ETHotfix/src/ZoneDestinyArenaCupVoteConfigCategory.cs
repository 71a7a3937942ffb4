/*
 * Loads destiny arena cup vote rows and finds one by VoteCount with a linear scan over GetAll;
 * Instance is set in EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class ZoneDestinyArenaCupVoteConfigCategory: ACategory<ZoneDestinyArenaCupVoteConfig>
    {
        public static ZoneDestinyArenaCupVoteConfigCategory Instance;

        public ZoneDestinyArenaCupVoteConfig GetByVoteCount(int voteCount)
        {
            var configs = GetAll();
            if (configs == null)
            {
                return null;
            }

            foreach (var item in configs)
            {
                // The type pattern skips null entries. The first match in GetAll's order is
                // returned, and no match gives null.
                if (item is ZoneDestinyArenaCupVoteConfig config && config.VoteCount == voteCount)
                {
                    return config;
                }
            }

            return null;
        }

        public override Type ConfigType
        {
            get { return typeof(ZoneDestinyArenaCupVoteConfig); }
        }

        public override string ConfigFile
        {
            get { return "DestinyArena/ZoneDestinyArenaCupVoteConfig"; }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
