/*
 * Extension methods on a role's engram forge state that draw items with a red guarantee and
 * balanced red picks, roll item attribute entries, store equipped item ids per team and slot, and
 * check conflicts between mutually exclusive teams. A draw flows from DrawEngramForgeOnce through
 * index selection (a forced first-draw quality, the red guarantee, or plain weights), then item
 * selection by quality, then reward delivery and forge experience. Equip state lives in the "p6"
 * data of EngramForgeInfo as one map per team key, each holding main ("e") and child ("c") ids for
 * slots 1 to 4. Per-class red draw counts live in "p7". Snapshot import, export and base snapshots
 * all go through CloneEngramForgeItemData, which copies deeply.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class EngramForgeInfoExtension
    {
        /// <summary>
        /// This is a draw index, not a config quality: SelectEngramForgeItem subtracts two, so
        /// index 6 looks up items of quality 4.
        /// </summary>
        private const int EngramForgeRedQuality = 6;
        /// <summary>
        /// Number of lowest distinct red draw-count tiers whose classes get the main weight in
        /// SelectBalancedRedEngramForgeItem.
        /// </summary>
        private const int EngramForgeRedBalancePickCount = 3;
        /// <summary>
        /// Relative weights for the balanced red pick: classes in the main tiers get 100, every
        /// other red class gets 8.
        /// </summary>
        private const int EngramForgeRedBalanceMainWeight = 100;
        private const int EngramForgeRedBalanceOffWeight = 8;
        /// <summary>
        /// Precision argument passed along with each red probability to RandomX.I.True.
        /// </summary>
        private const int EngramForgeRedProbabilityPrecision = 1000000;
        /// <summary>
        /// Exclusive upper bound for a configured red probability, and also the cap above which the
        /// adjusted chance falls back to the base rate.
        /// </summary>
        private const float EngramForgeRedMaxProbability = 1f;

        /// <summary>
        /// Reads the "p7" map, which is keyed by the class id as a string. Null info, a
        /// non-positive id or missing data all read as 0.
        /// </summary>
        public static int GetRedDrawTimes(this EngramForgeInfo info, int classId)
        {
            if (info == null || classId <= 0) return 0;
            return info.GetData("p7")?.QueryInt(classId.ToString(), 0) ?? 0;
        }

        /// <summary>
        /// Adds times to the class's red count and returns the new total. Bad arguments write
        /// nothing and return the current count. The "p7" map is created on first use.
        /// </summary>
        public static int AddRedDrawTimes(this EngramForgeInfo info, int classId, int times = 1)
        {
            if (info == null || classId <= 0 || times <= 0) return info.GetRedDrawTimes(classId);
            DData redData = info.GetData("p7");
            if (redData == null)
            {
                redData = new DData();
                info.SetData("p7", redData);
            }
            string key = classId.ToString();
            int count = redData.QueryInt(key, 0) + times;
            redData.SetInt(key, count);
            // Stores the map again after the change, the same way the equip setters store "p6"
            // again.
            info.SetData("p7", redData);
            return count;
        }
        /// <summary>
        /// Custom levels are delegated to EngramForgeInfo.CustomLevelValue. Non-positive ids are
        /// ignored here and read as level 0 in GetCustomLevel.
        /// </summary>
        public static void SetCustomLevel(this EngramForgeInfo info, int id, int level)
        {
            if (info == null || id <= 0) return;
            EngramForgeInfo.CustomLevelValue.Set(info, id, level);
        }

        /// <summary>
        /// A non-positive increment leaves the level unchanged and returns the current level.
        /// </summary>
        public static int AddCustomLevel(this EngramForgeInfo info, int id, int level = 1)
        {
            if (info == null || id <= 0 || level <= 0) return info.GetCustomLevel(id);
            return EngramForgeInfo.CustomLevelValue.Add(info, id, level);
        }

        /// <summary>
        /// Passes maxId through to Clear. A non-positive maxId does nothing.
        /// </summary>
        public static void ResetCustomLevels(this EngramForgeInfo info, int maxId)
        {
            if (info == null || maxId <= 0) return;
            EngramForgeInfo.CustomLevelValue.Clear(info, maxId);
        }

        /// <summary>
        /// Core writer behind every equip setter. Slots outside 1..4 are ignored and a team type ≤0
        /// is stored under Main. After "e{slot}" or "c{slot}" is written, the team map and "p6" are
        /// stored again. Example: team 3, slot 2, child is written to map "3" under key "c2".
        /// </summary>
        private static void SetEquipIid(EngramForgeInfo info, TeamType teamType, int slot, bool child, long iid)
        {
            if (info == null || slot <= 0 || slot > 4) return;
            teamType = NormalizeEquipStorageTeamType(teamType);
            DData equipTeams = GetEquipTeamsData(info);
            string teamKey = GetEquipTeamKey(teamType);
            DData equipData = equipTeams.QueryData(teamKey) ?? new DData();
            equipData.SetLong(GetEquipSlotKey(slot, child), iid);
            equipTeams.SetData(teamKey, equipData);
            info.SetData("p6", equipTeams);
        }

        /// <summary>
        /// The overloads without a team type pass 0, which NormalizeEquipStorageTeamType turns into
        /// Main.
        /// </summary>
        public static void SetEquipIid(this EngramForgeInfo info, TeamType teamType, int slot, long iid)
        {
            SetEquipIid(info, teamType, slot, false, iid);
        }

        public static void SetEquipIid(this EngramForgeInfo info, int slot, long iid)
        {
            SetEquipIid(info, 0, slot, iid);
        }

        public static void SetEquipChildIid(this EngramForgeInfo info, TeamType teamType, int slot, long iid)
        {
            SetEquipIid(info, teamType, slot, true, iid);
        }

        public static void SetEquipChildIid(this EngramForgeInfo info, int slot, long iid)
        {
            SetEquipChildIid(info, 0, slot, iid);
        }

        /// <summary>
        /// Clearing writes 0 into both the main id and the child id of the slot. Lookups treat 0 as
        /// empty because they only match positive ids.
        /// </summary>
        public static void ClearEquipSlot(this EngramForgeInfo info, TeamType teamType, int slot)
        {
            info.SetEquipIid(teamType, slot, 0);
            info.SetEquipChildIid(teamType, slot, 0);
        }

        public static void ClearEquipSlot(this EngramForgeInfo info, int slot)
        {
            info.ClearEquipSlot(0, slot);
        }

        /// <summary>
        /// Clears only the child id and leaves the main item in place.
        /// </summary>
        public static void ClearEquipChildSlot(this EngramForgeInfo info, TeamType teamType, int slot)
        {
            info.SetEquipChildIid(teamType, slot, 0);
        }

        public static void ClearEquipChildSlot(this EngramForgeInfo info, int slot)
        {
            info.ClearEquipChildSlot(0, slot);
        }

        /// <summary>
        /// If no keep slot falls in 1..4, the whole "p6" map is replaced, which drops every team.
        /// Otherwise each stored team keeps the listed slots and zeroes the rest. Example:
        /// keepSlots {2} zeroes e1, c1, e3, c3, e4 and c4 in every team, while keepSlots {0, 9}
        /// counts as empty and clears everything.
        /// </summary>
        public static void ClearAllEquipSlots(this EngramForgeInfo info, int[] keepSlots = null)
        {
            if (info == null) return;
            if (!HasValidKeepSlot(keepSlots))
            {
                info.SetData("p6", new DData());
                return;
            }

            DData equipTeams = info.GetData("p6");
            // Nothing has been stored yet, so there is nothing to clear.
            if (equipTeams == null) return;

            foreach (object value in equipTeams.Values)
            {
                DData equipData = value as DData;
                if (equipData == null) continue;
                for (int slot = 1; slot <= 4; slot++)
                {
                    if (IsKeepSlot(keepSlots, slot)) continue;
                    equipData.SetLong(GetEquipSlotKey(slot, false), 0);
                    equipData.SetLong(GetEquipSlotKey(slot, true), 0);
                }
            }

            info.SetData("p6", equipTeams);
        }

        /// <summary>
        /// Builds a new array from the existing consume list plus a deep copy of each non-null
        /// snapshot. An empty result is stored as null rather than as an empty array.
        /// </summary>
        public static void AppendConsumeSnapshots(this EngramForgeItemEns item, IEnumerable<DData> snapshots)
        {
            if (item == null || snapshots == null) return;
            List<DData> list = new List<DData>();
            if (item.ConsumeList != null) list.AddRange(item.ConsumeList);
            foreach (DData snapshot in snapshots)
            {
                DData clone = CloneEngramForgeItemData(snapshot);
                if (clone != null) list.Add(clone);
            }
            item.ConsumeList = list.Count > 0 ? list.ToArray() : null;
        }

        public static void ClearRebuildAttrs(this EngramForgeItemEns item)
        {
            item?.Remove("rb");
        }

        /// <summary>
        /// Promotes the pending rebuild attributes: Attrs becomes a deep copy of them, the base
        /// snapshot's "attrs" is updated to match, and "rb" is removed. Returns false and changes
        /// nothing when RebuildAttrs is missing.
        /// </summary>
        public static bool ApplyRebuildAttrs(this EngramForgeItemEns item)
        {
            if (item?.RebuildAttrs == null) return false;
            item.Attrs = CloneEngramForgeItemData(item.RebuildAttrs) ?? new DData();
            item.SyncBaseItemAttrs();
            item.ClearRebuildAttrs();
            return true;
        }

        /// <summary>
        /// Rewrites only the "attrs" of an existing base snapshot and deep-copies both sides. Items
        /// without a base snapshot are left alone.
        /// </summary>
        private static void SyncBaseItemAttrs(this EngramForgeItemEns item)
        {
            if (item?.BaseItemData == null) return;
            DData baseData = CloneEngramForgeItemData(item.BaseItemData) ?? new DData();
            baseData.SetData("attrs", CloneEngramForgeItemData(item.Attrs) ?? new DData());
            item.BaseItemData = baseData;
        }

        /// <summary>
        /// Creates amount new items of classId one at a time. Each gets the defaults "lv" 1, "st"
        /// 1, "ak" 0 plus freshly rolled attributes and is handed to AddEngramForgeSnapshot. A
        /// positive seed is tried as the id for every unit, but once it is taken new ids are
        /// generated. So with seed 500 and amount 3, at most one item can get id 500.
        /// </summary>
        public static void AddEngramForge(this Role role, long seed, int classId, int amount, string from, int magicType = 0)
        {
            if (amount <= 0) return;
            var config = EngramForgeItemConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                role.LogError($"Bad engram forge item({classId}) to add, please check!!!");
                return;
            }

            for (int i = 0; i < amount; i++)
            {
                long sd = seed > 0 ? seed : IdGenerater.GenerateId();
                while (role.EngramForgeItems.Contains(sd.UID())) sd = IdGenerater.GenerateId();
                var data = new DData("ClassId", classId, "lv", 1, "st", 1, "ak", 0);
                data.Set("attrs", BuildEngramForgeAttrs(config));
                role.AddEngramForgeSnapshot(data, from, magicType, sd);
                // Logged once per unit with a count of 1.
                LogUtil.LogItem(role, classId, 1, 1, from);
            }
        }

        /// <summary>
        /// Adds a copy of a snapshot as a new item and returns its id. Returns 0 if data is null or
        /// its "ClassId" has no config. The id is seed when it is positive and unused, otherwise a
        /// freshly generated unused id. A base snapshot is built when the copied data lacks one,
        /// and a reward entry is recorded unless magicType is 1.
        /// </summary>
        public static long AddEngramForgeSnapshot(this Role role, DData data, string from, int magicType = 0, long seed = 0)
        {
            if (data == null) return 0;
            int classId = data.QueryInt("ClassId", 0);
            var config = EngramForgeItemConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                role.LogError($"Bad engram forge snapshot({classId}) to add, please check!!!");
                return 0;
            }

            long sd = seed > 0 ? seed : IdGenerater.GenerateId();
            while (role.EngramForgeItems.Contains(sd.UID())) sd = IdGenerater.GenerateId();
            // Deep copy, so later changes to data do not reach the stored item.
            DData itemData = CloneEngramForgeItemData(data);
            EngramForgeItemEns item = role.EngramForgeItems.New(sd.UID(), itemData) as EngramForgeItemEns;
            if (item != null && item.BaseItemData == null) item.BaseItemData = item.BuildBaseSnapshot();
            if (magicType != 1)
            {
                role.Rewards.Add(sd, classId, 1, magicType);
            }
            return sd;
        }

        /// <summary>
        /// Runs the same validity check that AddEngramForgeSnapshot performs before adding, without
        /// touching any role.
        /// </summary>
        public static bool CanAddEngramForgeSnapshot(DData data)
        {
            if (data == null) return false;
            int classId = data.QueryInt("ClassId", 0);
            return classId > 0 && EngramForgeItemConfigCategory.Instance.Get(classId) != null;
        }

        /// <summary>
        /// Performs one draw and returns "id", "num", "iid" and "red". The draw count record is
        /// bumped before it is read, so the very first draw sees drawNum 1. A forced first-draw
        /// quality takes priority over random selection. Index 0, or a quality with no items, gives
        /// a compensation of 20 ETCounterId.CJ with iid 0. Forge exp rises by one on every
        /// completed draw.
        /// </summary>
        public static DData DrawEngramForgeOnce(this Role role, string logFrom)
        {
            EngramForgeInfo info = role.EngramForgeInfo;
            EngramForgeLevelConfig config = GetDrawLevelConfig(info.ForgeLevel);
            // Without a level config the draw stops here, before the record is incremented.
            if (config == null) return null;

            role.AddRecord((int)MyTaskTargetEnum.EngramForgeDrawCount, 1);
            int drawNum = role.GetRecord((int)MyTaskTargetEnum.EngramForgeDrawCount);
            bool red = false, guarantee = false;
            int random;
            if (TryGetEngramForgeFirstQuality(drawNum, out int firstQuality))
            {
                random = GetEngramForgeDrowIndexByQuality(role, firstQuality, config, out red, out guarantee);
            }
            else
            {
                random = SelectEngramForgeDrowIndex(role, config, out red, out guarantee);
            }
            int classId = SelectEngramForgeItem(role, random);
            int num = 1;
            long itemSeed = 0;
            bool selectedItem = classId > 0;
            if (classId <= 0)
            {
                classId = (int)ETCounterId.CJ;
                num = 20;
            }
            else
            {
                itemSeed = IdGenerater.GenerateId();
            }
            role.GiveBonus(classId, num, logFrom, 0, itemSeed);
            // The guarantee state resets only when a red item is actually delivered in guarantee
            // mode. The number of draws it took becomes Guarantee, which HitEngramForgeRed uses to
            // adjust the next chance, and DrawNum restarts at 0.
            if (guarantee && red && selectedItem)
            {
                info.Guarantee = info.DrawNum;
                info.DrawNum = 0;
            }
            // Feeds the per-class balancing in SelectBalancedRedEngramForgeItem.
            if (red && selectedItem)
            {
                info.AddRedDrawTimes(classId);
            }
            AddEngramForgeExp(role);
            return new DData("id", classId, "num", num, "iid", itemSeed, "red", red && selectedItem);
        }

        /// <summary>
        /// Checks the four configured pairs [drawNum, quality], and the first pair whose first
        /// value equals drawNum decides. The result is true only for a quality from -1 up to, but
        /// not including, Red. A matching pair with any other quality returns false without
        /// checking later pairs, and the draw then uses random selection.
        /// </summary>
        private static bool TryGetEngramForgeFirstQuality(int drawNum, out int quality)
        {
            quality = 0;
            int[][] firstQualities = new int[][]
            {
                CommonConfig.EngramForgeFirst1,
                CommonConfig.EngramForgeFirst2,
                CommonConfig.EngramForgeFirst3,
                CommonConfig.EngramForgeFirst4
            };
            foreach (int[] firstQuality in firstQualities)
            {
                if (firstQuality == null || firstQuality.Length < 2 || firstQuality[0] != drawNum) continue;
                quality = firstQuality[1];
                return quality >= -1 && quality < (int)EngramForgeQuality.Red;
            }
            return false;
        }

        /// <summary>
        /// Turns a forced quality into a draw index as quality + 2, so -1 becomes 1 and 3 becomes
        /// 5. When the guarantee is active its counter still advances, but isRed stays false.
        /// Forced draws therefore count toward BottomLine without ever resetting it.
        /// </summary>
        private static int GetEngramForgeDrowIndexByQuality(Role role, int quality, EngramForgeLevelConfig levelConfig, out bool isRed, out bool useGuarantee)
        {
            isRed = false;
            useGuarantee = false;
            int index = quality + 2;
            if (index < 0) return 0;
            if (CanUseEngramForgeRedGuarantee(role, levelConfig))
            {
                useGuarantee = true;
                role.EngramForgeInfo.DrawNum += 1;
            }
            return index;
        }

        /// <summary>
        /// Guarantee mode needs a role with forge info, a red probability strictly between 0 and 1,
        /// and a positive BottomLine.
        /// </summary>
        private static bool CanUseEngramForgeRedGuarantee(Role role, EngramForgeLevelConfig levelConfig)
        {
            return role?.EngramForgeInfo != null &&
                levelConfig != null &&
                IsValidEngramForgeRedProbability(levelConfig.Red) &&
                levelConfig.BottomLine > 0;
        }

        /// <summary>
        /// With the guarantee off, the red index gets weight 0, so red can never come from this
        /// path. With it on, the counter advances first and a red hit returns index 6 directly. A
        /// miss rolls the other indices with red still weighted 0. An empty probability array
        /// returns index 0.
        /// </summary>
        private static int SelectEngramForgeDrowIndex(Role role, EngramForgeLevelConfig levelConfig, out bool isRed, out bool useGuarantee)
        {
            isRed = false;
            useGuarantee = false;
            int[] probability = levelConfig.Probability;
            if (probability == null || probability.Length == 0) return 0;

            if (!CanUseEngramForgeRedGuarantee(role, levelConfig))
            {
                return SelectEngramForgeWeightWithoutRed(probability);
            }

            useGuarantee = true;
            role.EngramForgeInfo.DrawNum += 1;
            if (HitEngramForgeRed(role, levelConfig))
            {
                isRed = true;
                return EngramForgeRedQuality;
            }

            int[] weights = new int[probability.Length];
            for (int i = 0; i < probability.Length; i++)
            {
                weights[i] = i == EngramForgeRedQuality ? 0 : probability[i];
            }
            return SelectEngramForgeWeight(weights);
        }

        /// <summary>
        /// Returns true outright once DrawNum reaches BottomLine. Otherwise it rolls at rp1 = Red
        /// when Guarantee is 0, or at a rate adjusted by how many draws the previous guaranteed red
        /// took.
        /// </summary>
        private static bool HitEngramForgeRed(Role role, EngramForgeLevelConfig levelConfig)
        {
            if (role?.EngramForgeInfo == null ||
                levelConfig == null ||
                !IsValidEngramForgeRedProbability(levelConfig.Red) ||
                levelConfig.BottomLine <= 0)
            {
                return false;
            }

            if (role.EngramForgeInfo.DrawNum >= levelConfig.BottomLine) return true;
            float rp1 = levelConfig.Red;
            if (role.EngramForgeInfo.Guarantee == 0) return RandomX.I.True(rp1, EngramForgeRedProbabilityPrecision);

            // Worked numbers for Red 0.01, where 1/rp1 is 100. Guarantee 150 gives rp2 = -50 and
            // rp3 = 0.01 + 0.02 = 0.03. Guarantee 100 gives rp2 = 0, so rp3 = rp1. Guarantee 40
            // gives rp2 = 60 and rp3 = 0.01 - 0.0167 < 0, which returns false, so only BottomLine
            // can then give red. Guarantee 101 gives rp3 = 1.01, which falls back to rp1.
            float rp2 = 1f / rp1 - role.EngramForgeInfo.Guarantee;
            float rp3 = rp2 == 0 ? rp1 : rp1 - 1f / rp2;
            if (float.IsNaN(rp3) || float.IsInfinity(rp3) || rp3 <= 0) return false;
            if (rp3 >= EngramForgeRedMaxProbability) return RandomX.I.True(rp1, EngramForgeRedProbabilityPrecision);
            return RandomX.I.True(rp3, EngramForgeRedProbabilityPrecision);
        }

        /// <summary>
        /// Both ends are excluded, so 0 and 1 are invalid.
        /// </summary>
        private static bool IsValidEngramForgeRedProbability(float probability)
        {
            return probability > 0 && probability < EngramForgeRedMaxProbability;
        }

        /// <summary>
        /// Negative weights count as 0 in the total. If no weight is positive, index 0 is returned
        /// without rolling. Otherwise the original array, including any negative entries, goes to
        /// RandomX.I.Select.
        /// </summary>
        private static int SelectEngramForgeWeight(int[] weights)
        {
            int total = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                total += System.Math.Max(0, weights[i]);
            }
            if (total <= 0) return 0;
            return RandomX.I.Select(weights);
        }

        /// <summary>
        /// Works on a copy with the red index zeroed, so the config's array stays unchanged.
        /// </summary>
        private static int SelectEngramForgeWeightWithoutRed(int[] probability)
        {
            if (probability == null || probability.Length == 0) return 0;
            int[] weights = new int[probability.Length];
            for (int i = 0; i < probability.Length; i++)
            {
                weights[i] = i == EngramForgeRedQuality ? 0 : probability[i];
            }
            return SelectEngramForgeWeight(weights);
        }

        /// <summary>
        /// Picks one pool index from candidates, weighting each by attrWeights at that pool index;
        /// a missing or negative weight counts as 0. Example: candidates {0,2,3} with attrWeights
        /// {5,9,0,4} give activeWeights {5,0,4}. If every weight is zero, the pick is uniform. An
        /// out-of-range result falls back to the first candidate, and no candidates returns -1.
        /// </summary>
        internal static int SelectEngramForgeAttrPoolIndex(List<int> candidates, int[] attrWeights)
        {
            if (candidates == null || candidates.Count <= 0) return -1;

            int[] activeWeights = new int[candidates.Count];
            int total = 0;
            for (int i = 0; i < candidates.Count; i++)
            {
                int poolIndex = candidates[i];
                int weight = attrWeights != null && poolIndex >= 0 && poolIndex < attrWeights.Length ? attrWeights[poolIndex] : 0;
                weight = System.Math.Max(0, weight);
                activeWeights[i] = weight;
                total += weight;
            }

            int activeIndex = total > 0 ? RandomX.I.Select(activeWeights) : RandomX.I.Next(candidates.Count);
            if (activeIndex < 0 || activeIndex >= candidates.Count) return candidates[0];
            return candidates[activeIndex];
        }

        /// <summary>
        /// Maps the draw index to an item quality as index - 2 and gathers every config with that
        /// quality. Index 0 and an empty quality both return 0, which the caller turns into the
        /// compensation. The red quality goes through balancing, and any other quality is picked
        /// uniformly.
        /// </summary>
        private static int SelectEngramForgeItem(Role role, int index)
        {
            if (index == 0) return 0;
            List<int> ids = new List<int>();
            int quality = index - 2;
            foreach (EngramForgeItemConfig config in EngramForgeItemConfigCategory.Instance.Values)
            {
                if (config.Quality == quality) ids.Add(config.Id);
            }
            if (ids.Count <= 0) return 0;
            if (quality == (int)EngramForgeQuality.Red) return SelectBalancedRedEngramForgeItem(role, ids);
            return ids[RandomX.I.Next(ids.Count)];
        }

        /// <summary>
        /// Gives weight 100 to classes in the three lowest distinct red draw-count tiers and 8 to
        /// the rest. Classes with equal counts are ordered by class id. Example: counts A=0, B=0,
        /// C=1, D=2, E=5 form tiers 0, 1 and 2, so A to D get 100 and E gets 8.
        /// </summary>
        private static int SelectBalancedRedEngramForgeItem(Role role, List<int> redClassIds)
        {
            EngramForgeInfo info = role?.EngramForgeInfo;
            if (info == null || redClassIds == null || redClassIds.Count <= 0) return 0;

            List<int> orderedClassIds = redClassIds
                .OrderBy(classId => info.GetRedDrawTimes(classId))
                .ThenBy(classId => classId)
                .ToList();
            HashSet<int> mainSet = new HashSet<int>();
            int pickCount = 0;
            int previousTimes = int.MinValue;
            foreach (int classId in orderedClassIds)
            {
                int times = info.GetRedDrawTimes(classId);
                if (times != previousTimes)
                {
                    pickCount++;
                    previousTimes = times;
                }
                // A fourth distinct count stops the loop, and every later class has a higher count
                // because the list is sorted.
                if (pickCount > EngramForgeRedBalancePickCount) break;
                mainSet.Add(classId);
            }

            // Weights follow the original list order, not the sorted order, so the selected index
            // maps straight back into redClassIds.
            int[] weights = new int[redClassIds.Count];
            for (int i = 0; i < redClassIds.Count; i++)
            {
                weights[i] = mainSet.Contains(redClassIds[i]) ? EngramForgeRedBalanceMainWeight : EngramForgeRedBalanceOffWeight;
            }
            int selectedIndex = RandomX.I.Select(weights);
            if (selectedIndex < 0 || selectedIndex >= redClassIds.Count) return redClassIds[RandomX.I.Next(redClassIds.Count)];
            return redClassIds[selectedIndex];
        }

        /// <summary>
        /// Rolls config.EntryNum entries, stored as "a{i}" (a pool index) and "l{i}" (a level index
        /// from the quality's level weights). Pool indices are drawn without repeats until the pool
        /// runs out, then the pool is refilled. Example: a pool of 3 with EntryNum 5 gives three
        /// distinct attributes, then two more from the refilled pool. Afterwards the init guarantee
        /// may overwrite one entry.
        /// </summary>
        private static DData BuildEngramForgeAttrs(EngramForgeItemConfig config)
        {
            DData d = new DData();
            string[] pool = GetEngramForgeAttrPool(config.Quality);
            int[] attrWeights = GetEngramForgeAttrWeight(config.Quality);
            int[] levelWeights = GetEngramForgeAttrLevelWeights(config.Quality);
            // No pool or no entries gives an empty attrs map, and the guarantee step is skipped.
            if (pool == null || pool.Length == 0 || config.EntryNum <= 0) return d;

            List<int> candidates = new List<int>(pool.Length);
            for (int i = 0; i < pool.Length; i++)
            {
                candidates.Add(i);
            }

            for (int i = 0; i < config.EntryNum; i++)
            {
                // 配置表中的权重是每条词条抽取前的独立权重。
                // 词条池小于词条条数时，只允许在当前词条条数内重抽，词条条数仍由品质配置决定。
                if (candidates.Count <= 0)
                {
                    for (int j = 0; j < pool.Length; j++)
                    {
                        candidates.Add(j);
                    }
                }

                int attrIndex = SelectEngramForgeAttrPoolIndex(candidates, attrWeights);
                // List<int>.Remove removes by value, so this drops the chosen pool index rather
                // than the element at that position.
                candidates.Remove(attrIndex);
                d.SetInt($"a{i}", attrIndex);
                d.SetInt($"l{i}", SelectEngramForgeWeight(levelWeights));
            }
            TryApplyInitGuaranteeEntry(config, pool, d);
            return d;
        }

        /// <summary>
        /// If no rolled entry already reaches the guarantee level, one entry is overwritten with a
        /// guarantee attribute at that level. Only qualities 3 to 5 have a guarantee pool.
        /// </summary>
        private static void TryApplyInitGuaranteeEntry(EngramForgeItemConfig config, string[] pool, DData attrs)
        {
            if (config == null || attrs == null || config.EntryNum <= 0) return;
            if (!TryBuildInitGuaranteeEntry(config.Quality, pool, out int guaranteeAttrPoolIndex, out int guaranteeAttrLevel)) return;

            for (int i = 0; i < config.EntryNum; i++)
            {
                if (attrs.Query($"l{i}") == null) continue;
                // Any single entry at or above the level is enough. Slots without an "l" key are
                // skipped.
                if (attrs.QueryInt($"l{i}", 0) >= guaranteeAttrLevel) return;
            }

            int replaceIndex = SelectInitGuaranteeReplaceSlot(attrs, config.EntryNum, guaranteeAttrPoolIndex);
            attrs.SetInt($"a{replaceIndex}", guaranteeAttrPoolIndex);
            attrs.SetInt($"l{replaceIndex}", guaranteeAttrLevel);
        }

        /// <summary>
        /// Prefers a slot that already holds the guarantee attribute, so that entry's level is
        /// raised instead of the attribute appearing twice. Otherwise a random slot in
        /// 0..entryNum-1 is used.
        /// </summary>
        private static int SelectInitGuaranteeReplaceSlot(DData attrs, int entryNum, int guaranteeAttrPoolIndex)
        {
            List<int> sameAttrSlots = new List<int>();
            for (int i = 0; i < entryNum; i++)
            {
                if (attrs.Query($"a{i}") == null) continue;
                if (attrs.QueryInt($"a{i}", 0) == guaranteeAttrPoolIndex)
                {
                    sameAttrSlots.Add(i);
                }
            }
            if (sameAttrSlots.Count > 0)
            {
                return sameAttrSlots[RandomX.I.Next(sameAttrSlots.Count)];
            }
            return RandomX.I.Next(entryNum);
        }

        /// <summary>
        /// Starts at a random position in the guarantee pool and walks it cyclically, taking the
        /// first attribute that also exists in the quality's main pool and returning its index
        /// there. Fails if no such attribute is found or the quality has no level above 0.
        /// </summary>
        private static bool TryBuildInitGuaranteeEntry(int quality, string[] pool, out int attrPoolIndex, out int attrLevel)
        {
            attrPoolIndex = -1;
            attrLevel = -1;
            string[] guaranteeAttrPool = GetEngramForgeInitGuaranteeAttrPool(quality);
            if (pool == null || pool.Length == 0 || guaranteeAttrPool == null || guaranteeAttrPool.Length == 0) return false;

            int start = RandomX.I.Next(guaranteeAttrPool.Length);
            for (int i = 0; i < guaranteeAttrPool.Length; i++)
            {
                string attr = guaranteeAttrPool[(start + i) % guaranteeAttrPool.Length];
                attrPoolIndex = IndexOfEngramForgeAttr(pool, attr);
                if (attrPoolIndex >= 0) break;
            }

            int level = GetEngramForgeInitGuaranteeAttrLevel(quality);
            if (attrPoolIndex < 0 || level < 0) return false;
            attrLevel = level;
            return true;
        }

        /// <summary>
        /// One below the highest level index with a positive weight. Example: level weights
        /// {50,30,15,5} give a maximum of 3 and a guarantee level of 2. A maximum of 0 returns -1.
        /// </summary>
        private static int GetEngramForgeInitGuaranteeAttrLevel(int quality)
        {
            int maxLevel = GetEngramForgeMaxAttrLevel(quality);
            if (maxLevel <= 0) return -1;
            return maxLevel - 1;
        }

        /// <summary>
        /// Highest index with a positive weight, or -1 if there is none.
        /// </summary>
        private static int GetEngramForgeMaxAttrLevel(int quality)
        {
            int[] weights = GetEngramForgeAttrLevelWeights(quality);
            if (weights == null) return -1;
            for (int i = weights.Length - 1; i >= 0; i--)
            {
                if (weights[i] > 0) return i;
            }
            return -1;
        }

        private static string[] GetEngramForgeInitGuaranteeAttrPool(int quality)
        {
            switch (quality)
            {
                case 3: return CommonConfig.EngramForgeItemAttrPoolEx3;
                case 4: return CommonConfig.EngramForgeItemAttrPoolEx4;
                case 5: return CommonConfig.EngramForgeItemAttrPoolEx5;
                default: return null;
            }
        }

        /// <summary>
        /// Exact string match, returning the first occurrence.
        /// </summary>
        private static int IndexOfEngramForgeAttr(string[] pool, string attr)
        {
            if (pool == null || string.IsNullOrEmpty(attr)) return -1;
            for (int i = 0; i < pool.Length; i++)
            {
                if (pool[i] == attr) return i;
            }
            return -1;
        }

        /// <summary>
        /// Adds one exp per draw toward the next level's Exp, carrying the remainder, so several
        /// level-ups can happen in a row. Example: next.Exp 3 with ForgeExp 2 becomes 3, which
        /// levels up and leaves 0. It stops when there is no next level or its Exp is not positive.
        /// Each level-up refreshes the draw attributes and sends a task message.
        /// </summary>
        private static void AddEngramForgeExp(Role role)
        {
            EngramForgeInfo info = role.EngramForgeInfo;
            EngramForgeLevelConfig next = EngramForgeLevelConfigCategory.Instance.Get(info.ForgeLevel + 1);
            if (next == null || next.Exp <= 0) return;

            info.ForgeExp += 1;
            while (next != null && next.Exp > 0 && info.ForgeExp >= next.Exp)
            {
                info.ForgeExp -= next.Exp;
                info.ForgeLevel += 1;
                next = EngramForgeLevelConfigCategory.Instance.Get(info.ForgeLevel + 1);
                role.CultivateData.RefreshEngramForgeDrawAttr();
                role.AddExtraMessage(TaskEnum.EngramForgeTargetPromote, (long)EngramLevelDrawType.Normal);
            }
        }

        /// <summary>
        /// Used by the mutex logic and the equip views. A team ≤0 becomes Team1, and any team whose
        /// config is missing or not marked EngramMutex becomes Main. This differs from
        /// NormalizeEquipStorageTeamType, which maps ≤0 straight to Main.
        /// </summary>
        public static TeamType NormalizeEquipTeamType(TeamType teamType)
        {
            if (teamType <= 0) teamType = TeamType.Team1;
            RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(teamType);
            if (config == null || !config.EngramMutex) return TeamType.Main;
            return teamType;
        }

        /// <summary>
        /// Lists the teams that share engram exclusivity with teamType: every EngramMutex team in
        /// its config group, normalized and without duplicates, plus teamType itself. Main, a group
        /// ≤0 or an empty group all give just the team itself.
        /// </summary>
        public static List<TeamType> GetEngramMutexTeamTypes(TeamType teamType)
        {
            teamType = NormalizeEquipTeamType(teamType);
            List<TeamType> teamTypes = new List<TeamType>();
            if (teamType == TeamType.Main)
            {
                teamTypes.Add(TeamType.Main);
                return teamTypes;
            }

            RoleTeamConfig sourceConfig = RoleTeamConfigCategory.Instance.GetConfig(teamType);
            if (sourceConfig == null || !sourceConfig.EngramMutex || sourceConfig.Group <= 0)
            {
                teamTypes.Add(teamType);
                return teamTypes;
            }

            List<RoleTeamConfig> configs = RoleTeamConfigCategory.Instance.GetConfigs(sourceConfig.Group);
            if (configs == null || configs.Count <= 0)
            {
                teamTypes.Add(teamType);
                return teamTypes;
            }

            for (int i = 0; i < configs.Count; i++)
            {
                RoleTeamConfig config = configs[i];
                if (config == null || !config.EngramMutex) continue;
                TeamType current = NormalizeEquipTeamType(TeamConfig.GetTeamType(config.Id));
                if (!teamTypes.Contains(current)) teamTypes.Add(current);
            }
            if (!teamTypes.Contains(teamType)) teamTypes.Add(teamType);
            return teamTypes;
        }

        /// <summary>
        /// Team maps are keyed by the team's integer value as a string.
        /// </summary>
        private static string GetEquipTeamKey(TeamType teamType)
        {
            return ((int)teamType).ToString();
        }

        private static TeamType NormalizeEquipStorageTeamType(TeamType teamType)
        {
            if (teamType <= 0) return TeamType.Main;
            return teamType;
        }

        /// <summary>
        /// Slot key "e{slot}" is for the main item and "c{slot}" for the child, for example slot 3
        /// child gives "c3".
        /// </summary>
        private static string GetEquipSlotKey(int slot, bool child)
        {
            return $"{(child ? "c" : "e")}{slot}";
        }

        /// <summary>
        /// Creates and stores an empty "p6" map on first access.
        /// </summary>
        private static DData GetEquipTeamsData(EngramForgeInfo info)
        {
            DData data = info.GetData("p6");
            if (data == null)
            {
                data = new DData();
                info.SetData("p6", data);
            }
            return data;
        }

        /// <summary>
        /// With create false this only reads and may return null. With create true, missing maps
        /// are created and stored.
        /// </summary>
        private static DData GetTeamEquipData(EngramForgeInfo info, TeamType teamType, bool create)
        {
            if (info == null) return null;
            teamType = NormalizeEquipStorageTeamType(teamType);
            DData equipTeams = create ? GetEquipTeamsData(info) : info.GetData("p6");
            if (equipTeams == null) return null;
            string teamKey = GetEquipTeamKey(teamType);
            DData equipData = equipTeams.QueryData(teamKey);
            if (equipData == null && create)
            {
                equipData = new DData();
                equipTeams.SetData(teamKey, equipData);
                info.SetData("p6", equipTeams);
            }
            return equipData;
        }

        /// <summary>
        /// Returns 0 for missing data or slots outside 1..4, the same value a cleared slot holds.
        /// </summary>
        private static long QueryEquipIid(DData teamData, int slot, bool child)
        {
            if (teamData == null || slot <= 0 || slot > 4) return 0;
            return teamData.QueryLong(GetEquipSlotKey(slot, child), 0);
        }

        /// <summary>
        /// True only if at least one entry is a real slot from 1 to 4.
        /// </summary>
        private static bool HasValidKeepSlot(int[] keepSlots)
        {
            if (keepSlots == null || keepSlots.Length == 0) return false;
            for (int i = 0; i < keepSlots.Length; i++)
            {
                if (keepSlots[i] >= 1 && keepSlots[i] <= 4) return true;
            }
            return false;
        }

        private static bool IsKeepSlot(int[] keepSlots, int slot)
        {
            if (keepSlots == null) return false;
            for (int i = 0; i < keepSlots.Length; i++)
            {
                if (keepSlots[i] == slot) return true;
            }
            return false;
        }

        /// <summary>
        /// Null info or a non-positive id reads as 0. Any level above 0 counts as active.
        /// </summary>
        public static int GetCustomLevel(this EngramForgeInfo info, int id)
        {
            if (info == null || id <= 0) return 0;
            return EngramForgeInfo.CustomLevelValue.Get(info, id);
        }

        public static bool IsCustomActive(this EngramForgeInfo info, int id)
        {
            return info.GetCustomLevel(id) > 0;
        }

        public static long GetEquipIid(this EngramForgeInfo info, TeamType teamType, int slot)
        {
            return QueryEquipIid(GetTeamEquipData(info, teamType, false), slot, false);
        }

        public static long GetEquipIid(this EngramForgeInfo info, int slot)
        {
            return info.GetEquipIid(0, slot);
        }

        public static long GetEquipChildIid(this EngramForgeInfo info, TeamType teamType, int slot)
        {
            return QueryEquipIid(GetTeamEquipData(info, teamType, false), slot, true);
        }

        public static long GetEquipChildIid(this EngramForgeInfo info, int slot)
        {
            return info.GetEquipChildIid(0, slot);
        }

        /// <summary>
        /// Returns the main slot holding iid in this team, or 0 when it is not equipped there or
        /// iid ≤0.
        /// </summary>
        public static int GetEquipSlot(this EngramForgeInfo info, TeamType teamType, long iid)
        {
            if (iid <= 0) return 0;
            DData equipData = GetTeamEquipData(info, teamType, false);
            for (int slot = 1; slot <= 4; slot++)
            {
                if (QueryEquipIid(equipData, slot, false) == iid) return slot;
            }
            return 0;
        }

        /// <summary>
        /// Searches every stored team and returns the slot of the first match in map order, without
        /// saying which team it was in. Values that are not DData read as empty.
        /// </summary>
        public static int GetEquipSlot(this EngramForgeInfo info, long iid)
        {
            if (info == null || iid <= 0) return 0;
            DData equipTeams = info.GetData("p6");
            if (equipTeams == null) return 0;
            foreach (object value in equipTeams.Values)
            {
                DData equipData = value as DData;
                for (int slot = 1; slot <= 4; slot++)
                {
                    if (QueryEquipIid(equipData, slot, false) == iid) return slot;
                }
            }
            return 0;
        }

        public static int GetEquipChildSlot(this EngramForgeInfo info, TeamType teamType, long iid)
        {
            if (iid <= 0) return 0;
            DData equipData = GetTeamEquipData(info, teamType, false);
            for (int slot = 1; slot <= 4; slot++)
            {
                if (QueryEquipIid(equipData, slot, true) == iid) return slot;
            }
            return 0;
        }

        public static int GetEquipChildSlot(this EngramForgeInfo info, long iid)
        {
            if (info == null || iid <= 0) return 0;
            DData equipTeams = info.GetData("p6");
            if (equipTeams == null) return 0;
            foreach (object value in equipTeams.Values)
            {
                DData equipData = value as DData;
                for (int slot = 1; slot <= 4; slot++)
                {
                    if (QueryEquipIid(equipData, slot, true) == iid) return slot;
                }
            }
            return 0;
        }

        /// <summary>
        /// An item counts as equipped if it sits in either a main or a child slot.
        /// </summary>
        public static bool IsEquipped(this EngramForgeInfo info, TeamType teamType, long iid)
        {
            return info.GetEquipSlot(teamType, iid) > 0 || info.GetEquipChildSlot(teamType, iid) > 0;
        }

        public static bool IsEquipped(this EngramForgeInfo info, long iid)
        {
            return info.GetEquipSlot(iid) > 0 || info.GetEquipChildSlot(iid) > 0;
        }

        /// <summary>
        /// Looks for iid, or for any item of classId, equipped in the other teams of the mutex
        /// group, skipping the team's own entries. Returns the first conflicting slot, or 0.
        /// </summary>
        public static int GetEngramMutexConflictSlot(this EngramForgeInfo info, EngramForgeItemContainer container, TeamType teamType, long iid, int classId)
        {
            if (info == null || (iid <= 0 && classId <= 0)) return 0;
            teamType = NormalizeEquipTeamType(teamType);
            List<TeamType> teamTypes = GetEngramMutexTeamTypes(teamType);
            for (int i = 0; i < teamTypes.Count; i++)
            {
                TeamType current = teamTypes[i];
                if (current == teamType) continue;
                int slot = GetEngramTeamConflictSlot(info, container, current, iid, classId);
                if (slot > 0) return slot;
            }
            return 0;
        }

        /// <summary>
        /// Runs the same search but returns the conflicting team. Main is returned both when
        /// nothing conflicts and on bad input.
        /// </summary>
        public static TeamType GetEngramMutexConflictTeamType(this EngramForgeInfo info, EngramForgeItemContainer container, TeamType teamType, long iid, int classId)
        {
            if (info == null || (iid <= 0 && classId <= 0)) return TeamType.Main;
            teamType = NormalizeEquipTeamType(teamType);
            List<TeamType> teamTypes = GetEngramMutexTeamTypes(teamType);
            for (int i = 0; i < teamTypes.Count; i++)
            {
                TeamType current = teamTypes[i];
                if (current == teamType) continue;
                if (GetEngramTeamConflictSlot(info, container, current, iid, classId) > 0) return current;
            }
            return TeamType.Main;
        }

        public static bool HasEngramMutexConflict(this EngramForgeInfo info, EngramForgeItemContainer container, TeamType teamType, long iid, int classId)
        {
            return info.GetEngramMutexConflictSlot(container, teamType, iid, classId) > 0;
        }

        /// <summary>
        /// Checks main then child in each slot, so a slot is reported once whichever of the two
        /// conflicts.
        /// </summary>
        private static int GetEngramTeamConflictSlot(EngramForgeInfo info, EngramForgeItemContainer container, TeamType teamType, long iid, int classId)
        {
            for (int slot = 1; slot <= 4; slot++)
            {
                long equippedIid = info.GetEquipIid(teamType, slot);
                if (IsEngramConflictItem(container, equippedIid, iid, classId)) return slot;
                long childIid = info.GetEquipChildIid(teamType, slot);
                if (IsEngramConflictItem(container, childIid, iid, classId)) return slot;
            }
            return 0;
        }

        /// <summary>
        /// Matches by exact id first. A class match is checked only when classId &gt; 0 and a
        /// container is available to look up the equipped item.
        /// </summary>
        private static bool IsEngramConflictItem(EngramForgeItemContainer container, long equippedIid, long iid, int classId)
        {
            if (equippedIid <= 0) return false;
            if (iid > 0 && equippedIid == iid) return true;
            if (classId <= 0 || container == null) return false;
            EngramForgeItemEns equippedItem = container.Get(equippedIid);
            return equippedItem?.ClassId == classId;
        }

        /// <summary>
        /// Deep copy of the item's data with the "rb" entry removed.
        /// </summary>
        public static DData ExportSnapshot(this EngramForgeItemEns item)
        {
            if (item == null) return null;
            DData data = CloneEngramForgeItemData(item.GetReadOnlyData());
            data?.Remove("rb");
            return data;
        }

        /// <summary>
        /// Prefers a copy of the stored base snapshot. Without one, it builds a new snapshot from
        /// the current attrs.
        /// </summary>
        public static DData ExportBaseSnapshot(this EngramForgeItemEns item)
        {
            if (item == null) return null;
            return CloneEngramForgeItemData(item.BaseItemData) ?? item.BuildBaseSnapshot();
        }

        /// <summary>
        /// Uses the same defaults as AddEngramForge ("lv" 1, "st" 1, "ak" 0) plus a deep copy of
        /// the current Attrs.
        /// </summary>
        public static DData BuildBaseSnapshot(this EngramForgeItemEns item)
        {
            if (item == null) return null;
            DData data = new DData("ClassId", item.ClassId, "lv", 1, "st", 1, "ak", 0);
            data.SetData("attrs", CloneEngramForgeItemData(item.Attrs) ?? new DData());
            return data;
        }

        /// <summary>
        /// Null in gives null out. Otherwise it returns a fresh DData filled by CopyDeeply.
        /// </summary>
        public static DData CloneEngramForgeItemData(DData data)
        {
            if (data == null) return null;
            DData clone = new DData();
            clone.CopyDeeply(data);
            return clone;
        }

        /// <summary>
        /// Child items are only counted under parents of quality above 5, as GetEquipSkillDatas
        /// does.
        /// </summary>
        public static bool CanEquipEngramForgeChild(this EngramForgeItemConfig parentConfig)
        {
            return parentConfig != null && parentConfig.Quality > 5;
        }

        /// <summary>
        /// Draws use the next level's config and fall back to the current level when no next level
        /// exists.
        /// </summary>
        public static EngramForgeLevelConfig GetDrawLevelConfig(int forgeLevel)
        {
            return EngramForgeLevelConfigCategory.Instance.Get(forgeLevel + 1) ?? EngramForgeLevelConfigCategory.Instance.Get(forgeLevel);
        }

        /// <summary>
        /// Qualities outside 0..5 fall back to the quality 0 tables, here and in the two lookups
        /// below.
        /// </summary>
        public static string[] GetEngramForgeAttrPool(int quality)
        {
            switch (quality)
            {
                case 0: return CommonConfig.EngramForgeItemAttrPool0;
                case 1: return CommonConfig.EngramForgeItemAttrPool1;
                case 2: return CommonConfig.EngramForgeItemAttrPool2;
                case 3: return CommonConfig.EngramForgeItemAttrPool3;
                case 4: return CommonConfig.EngramForgeItemAttrPool4;
                case 5: return CommonConfig.EngramForgeItemAttrPool5;
                default: return CommonConfig.EngramForgeItemAttrPool0;
            }
        }

        public static int[] GetEngramForgeAttrWeight(int quality)
        {
            switch (quality)
            {
                case 0: return CommonConfig.EngramForgeItemAttrWeight0;
                case 1: return CommonConfig.EngramForgeItemAttrWeight1;
                case 2: return CommonConfig.EngramForgeItemAttrWeight2;
                case 3: return CommonConfig.EngramForgeItemAttrWeight3;
                case 4: return CommonConfig.EngramForgeItemAttrWeight4;
                case 5: return CommonConfig.EngramForgeItemAttrWeight5;
                default: return CommonConfig.EngramForgeItemAttrWeight0;
            }
        }

        public static int[] GetEngramForgeAttrLevelWeights(int quality)
        {
            switch (quality)
            {
                case 0: return CommonConfig.EngramForgeItemAttrLevel0;
                case 1: return CommonConfig.EngramForgeItemAttrLevel1;
                case 2: return CommonConfig.EngramForgeItemAttrLevel2;
                case 3: return CommonConfig.EngramForgeItemAttrLevel3;
                case 4: return CommonConfig.EngramForgeItemAttrLevel4;
                case 5: return CommonConfig.EngramForgeItemAttrLevel5;
                default: return CommonConfig.EngramForgeItemAttrLevel0;
            }
        }

        /// <summary>
        /// "a{slot}" may hold the attribute key itself, or a pool index (int or long) into the
        /// quality's pool; any other type is returned as ToString. Example: quality 2 with a0 = 3
        /// resolves to EngramForgeItemAttrPool2[3]. An out-of-range index returns null.
        /// </summary>
        public static string ResolveAttrKey(DData attrs, int quality, int slot)
        {
            object value = attrs?.Query($"a{slot}");
            if (value == null) return null;
            if (value is string text) return text;

            int poolIndex;
            if (value is int intValue) poolIndex = intValue;
            else if (value is long longValue) poolIndex = (int)longValue;
            else return value.ToString();

            string[] pool = GetEngramForgeAttrPool(quality);
            if (pool == null || poolIndex < 0 || poolIndex >= pool.Length) return null;
            return pool[poolIndex];
        }

        /// <summary>
        /// Adds one row per occupied main slot whose item still exists; child items are not
        /// included. The team goes through NormalizeEquipTeamType, so the default 0 reads Team1 if
        /// that is a mutex team and Main otherwise.
        /// </summary>
        public static List<DData> GetEquipDatas(this EngramForgeInfo info, TeamType teamType = 0)
        {
            List<DData> datas = new List<DData>();
            if (((IRoleObject)info)?.Domain == null) return datas;
            teamType = NormalizeEquipTeamType(teamType);
            Role role = ((IRoleObject)info).Domain;
            if (role.EngramForgeItems == null) return datas;
            for (int slot = 1; slot <= 4; slot++)
            {
                long iid = info.GetEquipIid(teamType, slot);
                if (iid <= 0) continue;
                EngramForgeItemEns item = role.EngramForgeItems.Get(iid);
                if (item == null) continue;

                DData row = new DData();
                row.SetInt("slot", slot);
                row.SetInt("classId", item.ClassId);
                row.SetInt("st", item.Star);
                row.SetInt("ak", item.Awake);
                row.SetData("attrs", item.Attrs);
                datas.Add(row);
            }
            return datas;
        }

        /// <summary>
        /// "num" counts the unlocked slots among 1..4, whatever is equipped. "list" holds one entry
        /// per equipped item with its skill level. The child's class and level are added only when
        /// the parent's quality allows children.
        /// </summary>
        public static DData GetEquipSkillDatas(this EngramForgeInfo info, TeamType teamType = 0)
        {
            DData skillData = new DData();
            List<DData> skillList = new List<DData>();
            skillData.SetInt("num", 0);
            skillData.Set("list", skillList);
            if (((IRoleObject)info)?.Domain == null) return skillData;
            teamType = NormalizeEquipTeamType(teamType);
            Role role = ((IRoleObject)info).Domain;
            int activeCount = 0;
            for (int slot = 1; slot <= 4; slot++)
            {
                if (EngramForgeEquipHelper.IsSlotUnlocked(info, slot)) activeCount++;
            }
            skillData.SetInt("num", activeCount);
            if (role.EngramForgeItems == null) return skillData;
            for (int slot = 1; slot <= 4; slot++)
            {
                long iid = info.GetEquipIid(teamType, slot);
                if (iid <= 0) continue;
                EngramForgeItemEns item = role.EngramForgeItems.Get(iid);
                if (item == null) continue;

                EngramForgeItemConfig itemConfig = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
                DData itemData = new DData(
                    "id", item.ClassId,
                    "lv", item.GetEquipSkillLevel(),
                    "slot", slot);
                long childIid = info.GetEquipChildIid(teamType, slot);
                EngramForgeItemEns child = childIid > 0 ? role.EngramForgeItems.Get(childIid) : null;
                if (child != null && CanEquipEngramForgeChild(itemConfig))
                {
                    itemData.SetInt("cid", child.ClassId);
                    itemData.SetInt("clv", child.GetEquipSkillLevel());
                }
                skillList.Add(itemData);
            }
            return skillData;
        }

        /// <summary>
        /// Star + Awake clamped to 1..10, for example 7 + 5 gives 10 and 0 + 0 gives 1.
        /// </summary>
        private static int GetEquipSkillLevel(this EngramForgeItemEns item)
        {
            return System.Math.Max(1, System.Math.Min(10, item.Star + item.Awake));
        }

        /// <summary>
        /// Counts every item of classId in container.
        /// </summary>
        public static int GetItemHave(EngramForgeItemContainer container, int classId)
        {
            int num = 0;
            foreach (EngramForgeItemEns value in container.Values)
            {
                if (classId == value.ClassId) num++;
            }
            return num;
        }
    }
}
