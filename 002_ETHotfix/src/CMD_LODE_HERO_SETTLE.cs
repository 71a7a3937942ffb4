/*
 * Replaces a lode's three entry-hero slots with the "change" array for message 6015. A slot is
 * updated only when its value differs, the slot is unlocked, and the new id is 0 or a unit the
 * role owns; other slots stay as they are without an error. Newly placed heroes, or the hero taken
 * out when a slot is emptied, are added to LockHeros without duplicates.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_HERO_SETTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6015;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var id = args.QueryInt("id");
            var lode = role.Lodes.Get(id);
            if(lode == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var change = args.QueryLongArray("change");
            if(change == null || change.Length != 3)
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
                // With slots [5,0,7], change [5,9,0], all slots unlocked and unit 9 owned, slot 1
                // becomes 9 and locks 9, and slot 2 becomes 0 and locks 7.
                if(beforeData[j] != change[j] && lode.GetEntryHeroUnlcck(j))
                {
                    if(role.GetUnit(change[j]) != null || change[j] == 0)
                    {
                        var lastId = beforeData[j];
                        beforeData[j] = change[j];
                        lode.EntryHero = beforeData;
                        if(lode.LockHeros == null)
                        {
                            lode.LockHeros = new List<long>();
                        }
                        if(!lode.LockHeros.Contains(change[j]) && change[j] != 0)
                        {
                            lode.LockHeros.Add(change[j]);
                            lode.LockHeros = lode.LockHeros;
                        }
                        else if(!lode.LockHeros.Contains(lastId) && change[j] == 0 && lastId != 0)
                        {
                            lode.LockHeros.Add(lastId);
                            lode.LockHeros = lode.LockHeros;
                        }
                    }
                }
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
