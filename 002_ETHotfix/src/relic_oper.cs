/*
 * Handles relic GM commands by "type", reading one "num" argument that each branch uses
 * differently. Unknown types do nothing, and all paths report success.
 */
namespace ETHotfix
{
    using ETModel;

    public class relic_oper : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            int num = args.QueryInt("num");
            switch (args.QueryString("type"))
            {
                case "addrelickey":
                    // Classes 1033 and 1034 are granted 100 when num is zero or negative.
                    player.GiveBonus(1033, num > 0 ? num: 100, "GM");
                    break;
                case "addreliccore":
                    player.GiveBonus(1034, num > 0 ? num : 100, "GM");
                    break;
                case "relicupdateweekly":
                    player.Relics.UpdateWeekly();
                    break;
                case "setrelicprog":
                    player.Role.SetRelicProg(num);
                    break;
                case "addrelicenergy":
                    foreach (RelicEns ens in player.Relics.Values)
                    {
                        // Each relic gains a flat 500 energy, whatever num is.
                        ens.Energy += 500;
                    }
                    break;
                case "resetrelic":
                    // Reset order: clear the relics, set progress to 0, then run the weekly update
                    // on the emptied set.
                    player.Relics.Clear();
                    player.Role.SetRelicProg(0);
                    player.Relics.UpdateWeekly();
                    break;
                default:
                    break;
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
