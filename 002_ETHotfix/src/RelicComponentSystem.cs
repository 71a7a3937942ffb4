/*
 * Keeps one handler per relic type for RelicComponent, built by reflection on Load, and adds
 * pre-checks for upgrading and drawing relics. Handlers keep checking apart from acting: the
 * public CheckUse tests base energy and then the type's own rules, while Use spends energy, costs
 * items and grants bonuses without checking again. CheckUse returns null to allow use, an error
 * key to refuse it, and an empty string for a null relic.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class RelicComponentSystem
    {
        public static void Load(this RelicComponent self)
        {
            // Clearing first makes a reload rebuild the table from the handler types currently
            // loaded, each keyed by its own Type value.
            self.Handlers.Clear();

            var types = Game.EventSystem.GetSubclass(typeof(ARelicHandler));
            foreach (var type in types)
            {
                var t = Activator.CreateInstance(type) as ARelicHandler;
                self.Handlers.Add(t.Type, t);
            }
        }

        public static ARelicHandler GetHandler(this RelicComponent self, int type)
        {
            return self.Handlers.GetValue(type) as ARelicHandler;
        }

        public static string CheckUpgrade(this RelicComponent self, Role role, RelicEns relic)
        {
            if (relic == null) return string.Empty;

            var nextLevelConfig = RelicLevelConfigCategory.Instance.GetConfig(relic.ClassId, relic.Level + 1);
            // Having no config for the next level means the relic is already at its top level.
            if (nextLevelConfig == null) return "Relic_MaxLevel";

            var result = role.CheckCostX(1034, nextLevelConfig.Cost);
            return result;
        }

        public static string CheckDrawGuard(this RelicComponent self, Role role)
        {
            int relicId = RelicConfigCategory.Instance.GetDrawItem(role);
            RelicConfig config = RelicConfigCategory.Instance.Get(relicId);

            // Returns an empty string while no config exists or draw progress is below the
            // config's Guard, and also when the role already owns that relic; null comes back only
            // when progress has reached Guard and the relic is still unowned.
            if (config == null || role.Profile.RelicDrawProg < config.Guard)
            {
                return String.Empty;
            }

            if (role.HasRelic(relicId))
            {
                return String.Empty;
            }

            return null;
        }

        public static string CheckDraw(this RelicComponent self, Role role, int times)
        {
            return role.CheckCostX(1033, times);
        }
    }

    public abstract class ARelicHandler : IRelicHandler
    {
        public abstract int Type { get; }

        public virtual DData Use(RelicEns self, int times, int arg, int arg1)
        {
            return null;
        }

        protected void CostEnergy(RelicEns self, int value)
        {
            self.CostEnergy(value);
            DA.LogRelic(self.Domain.Player, self, "至宝使用", self.Level);
        }

        public string CheckUse(RelicEns self, int times = 1, int arg = 0)
        {
            if (self == null) return string.Empty;

            var config = self.GetLevelConfig();
            // The base test compares energy with the first consume entry only; per-type rules can
            // demand more, e.g. for several uses at once.
            if (self.GetEnergy() < config.GetConsume(0))
            {
                return "Relic_NoEnergy";
            }

            return CheckUse(self, config, times, arg);
        }

        protected virtual string CheckUse(RelicEns self, RelicLevelConfig config, int times, int arg)
        {
            return null;
        }
    }

    /// <summary>充能药</summary>
    public class Relic_DrawToken : ARelicHandler
    {
        public override DData Use(RelicEns self, int times, int arg, int arg1)
        {
            var config = self.GetLevelConfig();

            // IntArgIndex(arg) picks both the energy cost per use and the ticket count per use,
            // and each is multiplied by times.
            CostEnergy(self, config.GetConsume(config.IntArgIndex(arg)) * times);
            self.Domain.CostItem((int)ItemType.TicketMilestonesSummon, times * config.GetSubIntArg(config.IntArgIndex(arg)), "至宝使用");
            self.OldValue1 = arg;

            // Floors is the use on which an extra unit lands, drawn by RandomX.I.Next(1, Args1 +
            // 1) whenever none is pending.
            if(config.Args1 > 0 && self.Floors <= 0)
            {
                self.Floors = RandomX.I.Next(1, config.Args1 + 1);
            }

            bool trigger = false;
            int value = 0;
            int eachVal = 1;

            for (var i = 0; i < times; i++)
            {
                self.FloorsNum ++;
                
                // FloorsNum > 0 keeps a cleared Floors of 0 from matching, and after a hit Floors
                // stays 0 until the next cycle, e.g. times 3, Floors 2, FloorsNum 0: the second
                // use hits and value ends at 4.
                if (self.FloorsNum > 0 && self.Floors == self.FloorsNum)
                {
                    trigger = true;
                    self.Floors = 0;
                    value += eachVal;
                }

                value += eachVal;
            }

            // A cycle ends once FloorsNum reaches Args1; the counter resets and a new Floors is
            // drawn.
            if(config.Args1 > 0 && self.FloorsNum >= config.Args1)
            {
                self.FloorsNum = 0;

                self.Floors = RandomX.I.Next(1, config.Args1 + 1);
            }

            self.Domain.GiveBonus(arg, value, "至宝使用");

            DData data = new DData();
            // The d flag and the bonus export are set only when the extra unit landed; otherwise
            // an empty DData is returned.
            if (trigger)
            {
                data.Set("d", true);
                data.Set("bonus", self.Domain.ExportBonus());
            }
            
            return data;
        }

        public override int Type => 50001;

        protected override string CheckUse(RelicEns self, RelicLevelConfig config, int times, int arg)
        {
            // arg must be one of the configured int args, because the energy and ticket checks
            // below use that arg's entry multiplied by times.
            if (!config.HasIntArg(arg))
            {
                return "Relic_DrawToken";
            }

            if (times <= 0)
            {
                return "Data_Error";
            }

            if (self.GetEnergy() < config.GetConsume(config.IntArgIndex(arg)) * times)
            {
                return "Relic_NoEnergy";
            }

            return self.Domain.CheckCostX((int)ItemType.TicketMilestonesSummon, times * config.GetSubIntArg(config.IntArgIndex(arg)));
        }
    }

    /// <summary>探险券</summary>
    public class Relic_Explore : ARelicHandler
    {
        public override DData Use(RelicEns self, int times, int arg, int arg1)
        {
            var chapterLevel = self.Domain.Explore.GetChapterLevel();
            int chapter = chapterLevel.chapter;
            int level = chapterLevel.level;

            // At or past the last battle chapter, the target is that chapter's final level;
            // otherwise it is level 1 of the next chapter.
            if (chapter >= SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
            {
                level = SingleComponent<LevelHelper>.Instance.GetLevelNum(chapter);
            }
            else
            {
                chapter++;
                level = 1;
            }

            var config = self.GetLevelConfig();
            CostEnergy(self, config.GetConsume(0));

            self.OldValue1 = arg;
            // Energy is spent once whatever times is, and the explore advance lasts IntArg(0) ×
            // 3600, e.g. 2 gives 7200.
            self.Domain.ExploreAhead(chapter, level, config.GetIntArg(0) * 3600, "至宝使用");

            return null;
        }

        public override int Type => 50002;
    }

    /// <summary>宝箱</summary>
    public class Relic_Box : ARelicHandler
    {
        public override DData Use(RelicEns self, int times, int arg, int arg1)
        {
            var config = self.GetLevelConfig();

            CostEnergy(self, config.GetConsume(0));

            self.OldValue1 = arg;

            // Energy is spent once, but times sets how many of item IntArg(0) are granted.
            self.Domain.GiveBonus(config.GetIntArg(0), times, "至宝使用");

            return null;
        }

        public override int Type => 50003;
    }

    /// <summary>锤子</summary>
    public class Relic_Hammer : ARelicHandler
    {
        public override DData Use(RelicEns self, int times, int arg, int arg1)
        {
            var config = self.GetLevelConfig();
            // arg indexes the level config's int args to pick a hammer config, and arg1 picks an
            // item and its amount within that config.
            var classId = config.IntArgs[arg];

            var hammerConfig = RelicHammerConfigCategory.Instance.Get(classId);

            // If the hammer config is missing or arg1 is out of range, nothing is spent or
            // granted.
            if (hammerConfig != null && arg1 < hammerConfig.Items.Length && arg1 < hammerConfig.Nums.Length)
            {
                CostEnergy(self, config.GetConsume(0) * times);

                self.OldValue1 = arg;
                self.OldValue2 = arg1;

                self.Domain.GiveBonus(hammerConfig.Items[arg1], times * hammerConfig.Nums[arg1], "至宝使用");
            }
            else
            {
                ResponseUtil.CommonError("Data_Error");
            }

            return null;
        }

        public override int Type => 50004;

        protected override string CheckUse(RelicEns self, RelicLevelConfig config, int times, int arg)
        {
            if (times <= 0)
            {
                return "Data_Error";
            }

            // A single use is covered by the base energy check, so only multiple uses test the
            // consume multiplied by times.
            if (times > 1 && self.GetEnergy() < config.GetConsume(0) * times)
            {
                return "Relic_NoEnergy";
            }

            return null;
        }

    }
}
