/*
 * Marks a tutorial key as finished through SetTutorials, after rejecting an empty key or one that
 * TutorialMgr maps to 0. It grants nothing and returns an empty response.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TUTORIAL_DONE : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_TUTORIAL_DONE; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDB = new DData();
            string key = args.QueryString("key");
            if (string.IsNullOrEmpty(key) || TutorialMgr.Instance.GetTypeKey(key) == 0)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            player.SetTutorials(key);
            return resDB;
        }
    }
}
