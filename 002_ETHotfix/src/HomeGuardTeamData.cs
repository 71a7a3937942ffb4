/*
 * Rebuilds a home-guard battle team from its data record. The record gives the name, player flag,
 * formation shape and team number, then fixed attributes and per-slot units are refreshed. The
 * team's total power is written back under "fpower". Units are built from slot records in slot
 * order.
 */
using System.Collections.Generic;
using ETModel;
using NLog;

namespace ETHotfix
{
    public class HomeGuardTeamData : BattleTeamData
    {
        public override void Refresh()
        {
            // Re-reads the currently held record, so a refresh never switches to new data.
            RefreshHomeGuardTeamData(Data);
        }

        private void RefreshHomeGuardTeamData(DData data)
        {
            Reset(true);

            Data = data;
            Name = data.QueryString("Name");
            // A robot with a positive ActorId still counts as non-player.
            IsPlayer = Data.QueryLong("ActorId") > 0 && !Data.QueryBoolean("IsRobot");

            DData team = data.QueryData("team");
            m_Shape = team.QueryInt("Shape");
            m_TeamNo = TeamConfig.GetTeam((TeamType)team.QueryInt("TeamType"));

            InitShape();
            m_Records = Data.QueryData("Records");
            RefreshFixedAttrs();
            RefreshTeam();

            Data.SetLong("fpower", TotalPower);
        }

        protected override void RefreshTeam()
        {
            DData teamObj1 = Data.QueryData("team");
            List<DData> listSlots = teamObj1.QueryDataList("SlotInfos", false);
            if (listSlots != null)
            {
                SortHelper.SortQ<DData>(listSlots, delegate(DData slotDb)
                {
                    ulong sortValue = 0;
                    // Only the slot number, packed into bits 0–19, decides the order.
                    SortHelper.SetSortValueBits(ref sortValue, 0, 20, slotDb.QueryInt("Slot"), true);
                    return sortValue;
                }, false);
                for (int i = 0, iMax = listSlots.Count; i < iMax; i++)
                {
                    DData slotDb = listSlots[i];

                    int slot = slotDb.QueryInt("Slot");
                    int charaId = slotDb.QueryInt("UnitId");
                    long UID = slotDb.QueryLong("IID");
                    // The generated id is written back so the next refresh reuses the same IID.
                    if (UID <= 0)
                    {
                        UID = BattleField.IDGenerater.Get();
                        slotDb.SetLong("IID", UID);
                    }

                    // If two slots share a UnitId, the later slot's IID wins in m_ID2Unit.
                    m_IID2Slot[UID] = slot;
                    m_ID2Unit[charaId] = UID;

                    HomeGuardUnitData unitData = UnitData.Create<HomeGuardUnitData>(this, this, slotDb);
                    m_Units[UID] = unitData;

                    BindUnit(slot, unitData, true);
                }
            }
        }
    }
}
