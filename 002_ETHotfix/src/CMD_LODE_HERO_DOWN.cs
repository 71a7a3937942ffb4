/*
 * Removes the hero given by "iid" from the lode whose entry slots hold it, for message 6020. Only
 * the first unlocked slot holding that hero is cleared, and the three slots are copied, edited and
 * assigned back as a whole. The removed hero is then added to LockHeros once, with the list
 * created on first use.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_HERO_DOWN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6020;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var heroIid = args.QueryLong("iid");
            var unit = role.GetUnit(heroIid);
            if(unit == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var lode = role.Lodes.GetHeroInLodeEns(heroIid);
            if(lode == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var beforeData = new long[3];
            for(var i = 0; i < 3; ++ i)
            {
                beforeData[i] = lode.GetEntryHero(i);
            }
            for(var j = 0; j < 3; ++ j)
            {
                // A hero sitting only in slots where GetEntryHeroUnlcck is false stays in place,
                // and the request still reports success.
                if(beforeData[j] == heroIid && lode.GetEntryHeroUnlcck(j))
                {
                    beforeData[j] = 0;
                    lode.EntryHero = beforeData;
                    if(lode.LockHeros == null)
                    {
                        lode.LockHeros = new List<long>();
                    }
                    // This check stops a hero from being added to LockHeros twice.
                    if(lode.LockHeros.Contains(heroIid) || heroIid == 0)
                    {
                        break;
                    }
                    lode.LockHeros.Add(heroIid);
                    lode.LockHeros = lode.LockHeros;
                    break;
                }
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
