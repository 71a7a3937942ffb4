using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 骰子地图信息扩展: the map layouts (bound by DiceMapHelper once they are loaded), where the role
    /// plays, its buffs, the upgradable events and the shop.
    /// </summary>
    public static partial class DiceMapInfoExtension
    {
        /// <summary>
        /// A map's layout by its key (DiceMapHelper.GetMapInfo).
        /// </summary>
        public static Func<int, DiceMapLvInfo> GetLvInfo;

        /// <summary>
        /// The level whose tiles the role stands on: 0 on a match map, else its map level.
        /// </summary>
        public static int GetMapLevel(this DiceMapInfo self)
        {
            return self.InMatchMap ? 0 : self.Level;
        }

        /// <summary>
        /// The role's tile on the map it plays.
        /// </summary>
        public static int GetPosIndex(this DiceMapInfo self)
        {
            return self.InMatchMap ? self.MatchPosIndex : self.PosIndex;
        }

        /// <summary>
        /// Adds times to a buff (a mystery event id); on the match map the buffs are kept apart.
        /// </summary>
        public static void AddBuffTimes(this DiceMapInfo self, int id, int times, bool isMatch = false)
        {
            DData buffs = (isMatch ? self.MatchBuffs : self.Buffs) ?? new DData();
            buffs.AddInt(id.ToString(), times);
            if (isMatch)
            {
                self.MatchBuffs = buffs;
            }
            else
            {
                self.Buffs = buffs;
            }
        }

        /// <summary>
        /// Uses one time of the buff on the map the role plays; false when it has none left.
        /// </summary>
        public static bool TryMysteryType(this DiceMapInfo self, DiceMapMysteryType type)
        {
            bool isMatch = self.InMatchMap;
            DData buffs = isMatch ? self.MatchBuffs : self.Buffs;
            if (buffs == null || buffs.QueryInt(((int)type).ToString()) <= 0)
            {
                return false;
            }

            self.AddBuffTimes((int)type, -1, isMatch);
            return true;
        }

        public static void AddEventStopNum(this DiceMapInfo self, int id)
        {
            DData nums = self.EventStopNums ?? new DData();
            nums.AddInt(id.ToString(), 1);
            self.EventStopNums = nums;
        }

        public static int GetEventStopNum(this DiceMapInfo self, int id)
        {
            return self.EventStopNums?.QueryInt(id.ToString()) ?? 0;
        }

        public static int GetEventLevel(this DiceMapInfo self, int id)
        {
            return self.EventLevels?.QueryInt(id.ToString()) ?? 0;
        }

        public static void SetEventLevel(this DiceMapInfo self, int id, int level)
        {
            DData levels = self.EventLevels ?? new DData();
            levels.Set(id.ToString(), level);
            self.EventLevels = levels;
        }

        public static bool CheckShopSaled(this DiceMapInfo self, int index)
        {
            return self.ShopSaled.Contains(index);
        }

        public static void SetShopSaled(this DiceMapInfo self, int index, bool saled)
        {
            List<int> list = self.ShopSaled;
            list.Remove(index);
            if (saled)
            {
                list.Add(index);
            }
            self.ShopSaled = list;
        }

        /// <summary>
        /// Gives a random event's bonus (its config's first bonus) and puts what came into the response.
        /// </summary>
        public static void GiveBonusEvent(this DiceMapInfo self, int eventId, DData response)
        {
            DiceMapRandomEventConfig config = DiceMapRandomEventConfigCategory.Instance.Get(eventId);
            if (config == null)
            {
                return;
            }

            self.Domain.GiveBonus(config.GetFirstBonus(), "骰子玩法事件奖励");
            response.Set("bonus", self.Domain.ExportBonus());
        }

        /// <summary>
        /// The day's refresh: the score shop is drawn again (the dice given at 0:00 and 12:00 are a rule no file shows).
        /// </summary>
        public static void UpdateDaily(this DiceMapInfo self)
        {
            self.ScoreShopList = null;
        }
    }
}
