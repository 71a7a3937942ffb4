/*
 * Edits the role profile's shape-guide progress. "shapeguide_reset" zeroes the level and time,
 * "shapeguide_time" stamps the time with the game clock's now, and "shapeguide_lv" sets the level
 * from "lv" and clears the time.
 */
using ETModel;

namespace ETHotfix
{
    public class shape_oper: IGMCommand
    {
        public override ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");

            switch (type)
            {
                case "shapeguide_reset":
                    player.Role.Profile.ShapeGuideLv = 0;
                    player.Role.Profile.ShapeGuideTime = 0;
                    break;
                case "shapeguide_time":
                    player.Role.Profile.ShapeGuideTime = DateMgr.Game.Now;
                    break;
                case "shapeguide_lv":
                    player.Role.Profile.ShapeGuideLv = args.QueryInt("lv");
                    player.Role.Profile.ShapeGuideTime = 0;
                    break;
            }
            return ResponseUtil.SuccessTask();
        }
    }
}
