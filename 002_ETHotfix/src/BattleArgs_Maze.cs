/*
 * Prepares Maze battles with logging off and direct checking. The request's id selects a node from
 * the player's maze container, and that node's team fills the battle record. Two buff flags are
 * copied into the extra data.
 */
using ETModel;

namespace ETHotfix
{
    [BattleKind(BattleKind.Maze)]
    public class BattleArgs_Maze : BaseBattleArgs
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
            // Maze node ids are read as strings, not ints.
            var mazeNodeEns = player.MazeNodeContainer.GetNode(args.QueryString("id"));

            battleDb.SetData("eteam", mazeNodeEns.GetTeamDb());

            var ext = new DData();
            ext.SetBoolean("mbuff", args.QueryBoolean("mbuff"));
            ext.SetBoolean("ebuff", args.QueryBoolean("ebuff"));
           
            return ext;
        }
    }
}
