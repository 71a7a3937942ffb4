/*
 * Grants secret-map archive rewards for a chapter progress milestone, either for one entry or for
 * every reachable entry in the same chapter. The requested entry is checked against the chapter's
 * finish value and the claimed record in SecretMapInfo. Rewards go through
 * SecretMapInfoSystem.RecRewards, and each granted id is marked with a byte 1 in the Archieves
 * DData.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_SECRETMAP_ARCHIEVE_REC : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6131;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("Id");
            bool isAll = args.QueryBoolean("isAll");
            var info = player.Role.SecretMapInfo;
            int finishValue = info.FinishValue;
            var config = ConfigComponentHelper.Get<SecretMapArchieveConfig>(ETModel.Game.Scene.GetComponent<ConfigComponent>(), id);
            // Rejects unknown ids, already-claimed ids, and ids whose FinishValue is above the
            // player's. For example, with finishValue 40 an entry needing 50 fails.
            if (config == null || SecretMapInfoSystem.IsRecArchieve(info, id) || finishValue < config.FinishValue)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var newArchieves = info.Archieves;
            if (newArchieves == null)
                newArchieves = new DData();

            // In the bulk path the requested id only picks the chapter, and every unclaimed,
            // reached entry of that chapter is granted, the requested one included.
            if (isAll)
            {
                var configs = SecretMapArchieveConfigCategory.Instance.Values;
                foreach (var c in configs)
                {
                    if (config.Chapter != c.Chapter) continue;
                    if (SecretMapInfoSystem.IsRecArchieve(info, c.Id)) continue;

                    if (finishValue >= c.FinishValue)
                    {
                        SecretMapInfoSystem.RecRewards(info, c.Chapter, c.Rewards, 0);
                        newArchieves.SetByte(c.Id.ToString(), 1);
                    }
                }
            }
            else
            {
                SecretMapInfoSystem.RecRewards(info, config.Chapter, config.Rewards, 0);
                newArchieves.SetByte(config.Id.ToString(), 1);
            }

            // Written back because a fresh DData is created when Archieves was null.
            info.Archieves = newArchieves;
            return ResponseUtil.Success;
        }
    }
}
