/*
 * Renames a player after a chain of checks. The new name must differ from the current one, pass
 * the word filter and be affordable. It must then be reserved by player Guid in the name registry
 * before the figure's name is changed. The first rename is free; later ones cost 200 diamonds,
 * decided by the NameChange record.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_NAME_CHANGE : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_NAME_CHANGE; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            string newName = args.QueryString("name");
            if (player.Name == newName)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Name_Same); ;
            }
            string resErrorKey;
            if ((resErrorKey = await WordFilterSystem.VerifyRoleName(SingleComponent<WordFilterComponent>.Instance, player, newName)) != null)
            {
                return ResponseUtil.CommonError(resErrorKey);
            }
            // Only a player who already holds the NameChange record must have 200 diamonds. The
            // diamonds are actually spent only after the name is reserved.
            if (player.HasRecord(RecordType.NameChange) && !player.CheckDiamond(200))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Name_NotEnough_Diamond);
            }

            // A false result here is reported as a duplicate name, and nothing on the player has
            // changed yet.
            var isSetted = await SingleComponent<NameComponent>.Instance.TrySetName(player.Guid, newName);
            if (!isSetted)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Name_Repeat);
            }
            var preName = player.Name;
            player.Figure.Name = newName;

            // 改名
            if (!player.SetRecord(RecordType.NameChange, true))
            {
                // Diamonds are spent only when SetRecord returns false, the counterpart of the
                // HasRecord check above that required 200 diamonds.
                player.UseDiamond(200, "改名");
            }
            return ResponseUtil.Success;
        }
    }
}
