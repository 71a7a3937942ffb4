/*
 * A GM command that sets the caller's GmLevel from "level" and reports it as None for 0 or less,
 * otherwise as G plus a letter.
 */
using ETModel;

namespace ETHotfix
{
    public class gm_oper : IGMCommand
    {
        public override int Level => 0;

        /// <summary>
        /// IsLimit is true whenever the server is not in test mode.
        /// </summary>
        public override bool IsLimit(Player player)
        {
            return !App.Options.IsTestMode;
        }

        public override async ETTask<DData> Handle(Player player, DData args)
        {
            int level = args.QueryInt("level", 0);
            player.Role.SerProfile.GmLevel = level;
            
            string logStr = level <= 0 ? "None" : null;
            if (level > 0)
            {
                // Level 1 maps to A and level 2 to B, so level 3 is shown as GC.
                char gmLv = (char)('A' + (level - 1));
                logStr = $"G{gmLv}";
            }

            return new DData("msg", "权限等级设置为" + logStr);
        }
    }
}
