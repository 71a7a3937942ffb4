/*
 * Maintains a team's combined combat power. Each hero's modifier in HeroPowers and each part value
 * in PartPowers is registered as an integer-plus modifier on TotalPower, so the total follows
 * them. Refresh rebuilds the sum from the team's IID2Slot map. RefreshSlotChange applies one unit
 * moving in or out and keeps the role's hero cache in step through UpCacheUnit and DownCacheUnit.
 * Units whose power changed are queued by ChainUnitPower and handled in one pass by
 * FlushDirtyUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ETModel;

namespace ETHotfix
{
    public static class RoleTeamExtensions
    {
        /// <summary>
        /// Refresh reads self.Team, so Team must be assigned before it runs; TotalPower.Domain is
        /// set only after Refresh has built the modifiers.
        /// </summary>
        public static void Awake(this RoleTeam self, TeamEns teamEns)
        {
            self.Team = teamEns;
            self.Init();
            self.Refresh();
            self.TotalPower.Domain = self.Team.Domain;

        }

        //更新队伍需要标记的UnitId
        public static void ChainUnitPower(this RoleTeam self, long unitIID)
        {
            // The check keeps each IID once, so a unit queued several times before a flush is
            // processed once.
            if (!self.DirtyUnits.Contains(unitIID))
            {
                self.DirtyUnits.Add(unitIID);
            }
        }

        //处理队伍需要标记的DirtyUnits 验证英雄的战力是否有变化,并通知activity进行相应的处理
        public static void FlushDirtyUnit(this RoleTeam roleTeam)
        {
            Role role = roleTeam.Team.Domain;
            // Any exception ends the loop and is logged. The Clear after the try runs in either
            // case, so entries after the failing one are dropped along with the rest.
            try
            {
                foreach (long iid in roleTeam.DirtyUnits)
                {
                    // Only units still in the team get their Power copied from the cached hero and
                    // offered to TrySetMaxHeroPower. UpdateUnitTeamPower runs for every queued
                    // IID, including units that have left the team.
                    if (roleTeam.Team.HasUnit(iid))
                    {
                        UnitEns unit = role.GetUnit(iid);
                        unit.Power = role.CacheUnits.GetHero(iid).Power.Power;
                        role.TrySetMaxHeroPower(unit);
                    }
                    roleTeam.Team.Domain.CacheUnits.UpdateUnitTeamPower(iid);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            roleTeam.DirtyUnits.Clear();
        }

        /// <summary>
        /// 刷新当前队伍战力
        /// </summary>
        /// <param name="self"></param>
        public static void Refresh(this RoleTeam self)
        {
            //刷新玩家当前编队的战力显示
            self.TotalPower.Clear();
            Dictionary<long, int> teamUnits = self.Team.IID2Slot;
            // Keys of IID2Slot are unit IIDs and values are slots. Units the role no longer has
            // and non-hero units are skipped. TotalPower was emptied above, while existing
            // HeroPowers entries are reused by UpdateHeroPower.
            foreach (var item in teamUnits)
            {
                UnitEns unitEns = self.Team.Domain.GetUnit(item.Key);
                if (unitEns != null && unitEns.IsHero())
                {
                    self.AddHeroData(item.Value, unitEns);
                }
            }
        }

        public static void Refresh(this RoleTeam self, TeamEns teamEns)
        {
            self.Team = teamEns;
            self.Refresh();//记录英雄数值信息
        }

        public static void RefreshSlotChange(this RoleTeam self, int teamNo, int slot, long unitIID)
        {
            UnitEns unitEns = self.Team.Domain.GetUnit(unitIID);
            // GetUnit is dereferenced without a null check, so unitIID must belong to the role.
            // The stored Type is the unit's UnitEnsType (0 for a role's own unit), so the hero is told by its config.
            if (!unitEns.IsHero())
            {
                return;
            }

            // A change in another team leaves this team's power alone and only moves the hero's
            // cache state for that team: up if that team now holds it, down otherwise.
            if (self.Team.No != teamNo)//不是在医疗队
            {
                TeamEns teamEns = self.Team.Domain.GetTeam(teamNo);
                if (teamEns.HasUnit(unitIID))//医疗队有这个英雄
                {
                    self.Team.Domain.CacheUnits.UpCacheUnit(unitEns, teamNo, true);
                    return;
                }
                self.Team.Domain.CacheUnits.DownCacheUnit(unitEns, teamNo, true);
                return;
            }

            //更改队伍英雄缓存数据
            if (self.Team.HasUnit(unitIID))//队伍移动
            {
                self.ClearSlot(unitIID, (int)UnitType.Hero);
                self.AddHeroData(slot, unitEns, true);
                self.Team.Domain.CacheUnits.UpCacheUnit(unitEns, teamNo, true);
            }
            else
            {
                self.ClearSlot(unitIID, slot);
                self.Team.Domain.CacheUnits.DownCacheUnit(unitEns, teamNo, true);
            }
        }

        /// <summary>
        /// 慎用isUpdatePower
        /// </summary>
        /// <param name="self"></param>
        /// <param name="slot"></param>
        /// <param name="unit"></param>
        /// <param name="isUpdatePower">慎用此属性 true 强制让当前队伍的战力数据和缓存的战力数据一致， false 如果当前队伍未使用过该英雄 则重新读取缓存的战力数据</param>
        private static void AddHeroData(this RoleTeam self, int slot, UnitEns unit, bool isUpdatePower = false)
        {
            // Non-heroes are sorted by their configured UnitType, and castles add nothing to the
            // total.
            switch (unit.IsHero() ? UnitType.Hero : unit.Config().UnitType)
            {
                case UnitType.Castle:
                    break;
                case UnitType.Hero:
                    self.UpdateHeroPower(unit, isUpdatePower);
                    break;
                default:
                    self.UpdateComponentPower(slot, unit);
                    break;
            }
        }

        private static void UpdateHeroPower(this RoleTeam self, UnitEns unit, bool isUpdatePower = false)
        {
            long iid = unit.IID;
            // In the shown callers this path is reached only from Refresh, after TotalPower.Clear,
            // so the disposed modifier is no longer in the total before its replacement is added
            // at the end. A missing cache entry yields a fresh PowerModifiableValue instead of
            // null.
            if (self.HeroPowers.TryGetValue(iid, out PowerData heroPower))
            {
                heroPower.IID = iid;
                heroPower.Modifier.Dispose();
                HeroData heroData = self.Team.Domain.CacheUnits.GetHero(iid);
                heroPower.Modifier = Modifier.IntegerPlus(heroData?.Power ?? PowerModifiableValue.Create());
            }
            else
            {
                //没有使用过则通过信息来获取
                self.Team.Domain.CacheUnits.UpCacheUnit(unit, self.Team.No, isUpdatePower);
                // heroData is read right after UpCacheUnit for this team and is dereferenced
                // without a null check.
                HeroData heroData = self.Team.Domain.CacheUnits.GetHero(iid);
                self.HeroPowers.Add(iid, PowerData.Create(iid, Modifier.IntegerPlus(heroData.Power)));
            }

            self.TotalPower.Modifiers.Add(self.HeroPowers[iid].Modifier);
        }

        private static void UpdateComponentPower(this RoleTeam self, int slot, UnitEns unit)
        {
            // Power depends only on UnitId and Quality. The modifier is registered once per key,
            // and later calls only change the PropertyValue it reads. For example, a value of 120
            // followed by 150 moves the total by 30 without adding a second modifier.
            int unitPower = UnitPowerConfigCategory.Instance.GetPower(unit.UnitId, unit.Quality);
            if (!self.PartPowers.ContainsKey(slot))
            {
                self.PartPowers.Add(slot, PropertyValue.Create(unitPower));
                self.TotalPower.Modifiers.Add(Modifier.IntegerPlus(self.PartPowers[slot]));
            }
            else
            {
                self.PartPowers[slot].Value = unitPower;
            }
        }

        public static void ClearSlot(this RoleTeam self, long unitIID, int slot)
        {
            // A hero's modifier is taken out of the total and disposed. A part value is instead
            // set to 0 and stays registered, so UpdateComponentPower can fill it again.
            if (self.HeroPowers.TryGetValue(unitIID, out PowerData heroPower))
            {
                self.TotalPower.Modifiers.Remove(heroPower.Modifier);
                heroPower.Dispose();
                self.HeroPowers.Remove(unitIID);
            }

            if (self.PartPowers.ContainsKey(slot))
            {
                self.PartPowers[slot].Value = 0;
            }
        }

        public static void Print(this RoleTeam self)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            foreach (var item in self.HeroPowers)
            {
                // The report goes through Log.Error. Attr is cast with as and used directly, and
                // PartPowers keys are printed as UnitType values.
                HeroData heroData = self.Team.Domain.CacheUnits.GetHero(item.Key);
                (heroData.Attr as CharacterAttr).Print(heroData.Unit.UnitId, heroData.Unit.IID);
                sb.AppendLine($"[{heroData.Unit.Config().Name}]战斗力：【{heroData.Power.Value}】");
            }
            foreach (var item in self.PartPowers)
            {
                sb.AppendLine($"[{(UnitType)item.Key}]战斗力：【{item.Value.Value.int_value}】");
            }
            sb.AppendLine($"队伍总战斗力：【{self.TotalPower.Power}】");
            Log.Error(sb.ToString());
            sb.Clear();
        }
    }
}
