/*
 * Prepares GloryJourney battles with logging off, direct checking and 180 seconds. The requested
 * node number picks a node from the player's container, and that node supplies both the enemy team
 * and the sneak flag.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.GloryJourney)]
    public class BattleArgs_GloryJourney : BaseBattleArgs
    {

        public override bool NeedLog { get => false; }

        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Direct;
        }

        protected override int GetMaxTime()
        {
            return 180;
        }

        protected override DData FillData(DData battleDb)
        {
            var journeyInfo = player.GloryJourneyInfo;
            // Difficulty is read from the player's journey state, not from the request.
            var diff = journeyInfo.Diff;

            var no = args.QueryInt("no");
            GloryJourneyNodeContainer container = player.GloryJourneyNodeContainer;
            GloryJourneyNodeEns node = container.GetNode(no);

            battleDb.SetData("eteam", node.GetTeamDb());

            var ext = new DData();
            ext.SetInt("diff", diff);
            ext.SetInt("no", no);
            ext.SetBoolean("isSneak", node.IsSneak);

            return ext;
        }
    }
}
