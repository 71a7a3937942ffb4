/*
 * Toggles the lock flag of one owned unit, so sending the same request twice locks and then
 * unlocks it. An unknown iid returns Data_Error, and success returns an empty reply.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
  public class CMD_UNIT_LOCK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_LOCK;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDb = new DData();
            long iid = args.QueryLong("iid");
            if (!player.ContainsUnit(iid))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            UnitEns card = player.GetUnit(iid);
            card.Lock = !card.Lock;

            return resDb;
        }
    }
}
