/*
 * Claims a unit biography reward by id. The config must exist, must not already be received and
 * must be unlocked for the player. Its bonus list is then granted through the role and the id is
 * recorded under UnitBiography.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_BIOGRAPHY : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_BIOGRAPHY; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int biographyId = args.QueryInt("id");
            UnitBiographyConfig biographyConfig = UnitBiographyConfigCategory.Instance.Get(biographyId);
            if(biographyConfig == null || biographyConfig.IsRec(player) || !biographyConfig.IsUnlock(player))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            // 领取传记奖励
            player.Role.GiveBonus(biographyConfig.GetBonusInfos(), "单位传记");
            player.SetRecord(RecordType.UnitBiography, biographyId);
            return new DData();
        }
    }
}
