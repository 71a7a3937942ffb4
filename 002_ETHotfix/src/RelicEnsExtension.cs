/*
 * Extension methods for relics and the role's relic data. Stored energy accrues over time through
 * Balance using the current level's config, and GetEnergy and SetLevel balance before they read or
 * change state. UpdateFigure keeps the role's displayed relic array ordered by level.
 */
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static class RelicEnsExtension
    {
        /// <summary>
        /// Settles theme assignment and energy at the old level before changing it, so energy
        /// already accrued uses the old level's period and capacity. The log receives Level-1 as
        /// the previous level.
        /// </summary>
        public static void SetLevel(this RelicEns self, int level)
        {
            //先结算
            SingleComponent<ThemeComponent>.Instance.AssignBalance(self.Domain, self.ClassId);
            self.Balance();
            self.Level = level;
            self.Floors = 0;
            self.FloorsNum = 0;
            self.UpdateFigure();
            self.Domain.Player.UpdateRelic();
            DA.LogRelic(self.Domain.Player, self, "至宝升星", self.Level - 1);
        }

        public static void CostEnergy(this RelicEns self, int energy)
        {
            self.Energy -= energy;
        }

        public static void SetRelicProg(this Role self, int value)
        {
            self.Profile.RelicDrawProg = value;
        }

        public static void AddRelicProg(this Role self, int value)
        {
            self.Profile.RelicDrawProg += value;
        }

        /// <summary>
        /// The first creation makes a 3-slot array holding this relic. The reverse scan leaves
        /// first0 at the lowest index that is empty, holds this relic, or holds a lower-level
        /// relic. Entries then shift down one place and this relic is written at first0. Example:
        /// [A lv5, B lv2, 0] with C at lv3 gives first0=1 and the result [A, C, B]. If no slot
        /// qualifies, nothing changes.
        /// </summary>
        public static void UpdateFigure(this RelicEns self)
        {
            var role = self.Domain;
            var arr = role.Figure.Relics;
            if (arr == null)
            {
                arr = new[] { RelicConfig.BuildFigure(self.ClassId, self.Level), 0, 0 };
                role.Figure.Relics = arr;
                return;
            }
            var idx = -1;
            var first0 = -1;
            for (int i = arr.Length - 1; i >= 0; i--)
            {
                var record = arr[i];
                if (record == 0)
                {
                    first0 = i;
                    continue;
                }
                var (classId, _) = RelicConfig.ParseFigure(record);
                if (classId == self.ClassId)
                {
                    idx = i;
                    first0 = i;
                    continue;
                }
                var ens = role.GetRelic(classId);
                if (ens != null && ens.Level < self.Level)
                {
                    first0 = i;
                }
            }

            if (first0 >= 0)
            {
                if (idx >= 0)
                {
                    for (int i = idx; i > first0; i--)
                    {
                        arr[i] = arr[i - 1];
                    }
                }
                else
                {
                    for (int i = arr.Length - 1; i > first0; i--)
                    {
                        arr[i] = arr[i - 1];
                    }
                }
                arr[first0] = RelicConfig.BuildFigure(self.ClassId, self.Level);
                role.Figure.Relics = arr;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RelicEns GetRelic(this Role self, int classId) => self.Relics.Query<RelicEns>(classId);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasRelic(this Role self, int classId) => self.Relics.Contains(classId);

        /// <summary>
        /// Balances first, so the returned energy includes anything accrued up to now.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetEnergy(this RelicEns self)
        {
            self.Balance();
            return self.Energy;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RelicLevelConfig GetLevelConfig(this RelicEns self)
        {
            return RelicLevelConfigCategory.Instance.GetConfig(self.ClassId, self.Level);
        }

        /// <summary>
        /// A negative now means the current game time. When TimeFactory reports a positive gain,
        /// both energy and balance time are stored. Otherwise only a moved balance time is kept.
        /// The level config supplies the period and capacity, and the player's relic view is
        /// updated on every call.
        /// </summary>
        public static void Balance(this RelicEns self, long now = -1)
        {
            if (now < 0) now = DateMgr.Game.Now;
            var convertor = new TimeFactory(self.Energy, self.BalanceTime);
            var cfg = self.GetLevelConfig();
            if (convertor.Balance(cfg.Period, 1, cfg.Capacity, now) > 0)
            {
                self.Energy = convertor.Value;
                self.BalanceTime = convertor.Time;
            }
            else if (convertor.Time != self.BalanceTime)
            {
                self.BalanceTime = convertor.Time;
            }
            self.Domain.Player.UpdateRelic();
        }

        /// <summary>
        /// Rebuilds the profile's relic draw item from the relic config category for this role.
        /// </summary>
        public static void UpdateWeekly(this RelicContainer self)
        {
            self.Domain.Profile.RelicDrawItem = RelicConfigCategory.Instance.BuildGuardItem(self.Domain);
        }
    }
}
