/*
 * Keeps a theme's region survey state under one "survey" data entry: six region tasks keyed by
 * region id, a running instance sequence, a day-refresh record and a closed flag. Every read
 * rebuilds and checks the task list through GetSurveyTasks, so a bad stored entry throws instead
 * of being returned. Every write copies the current entry, edits the copy and stores it back with
 * a single SetData. Any validation failure throws before that call, so a rejected save leaves the
 * stored entry as it was. Once MarkSurveyClosed runs, the write methods throw and the hero and
 * shape queries report nothing assigned.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>区域调查活动数据封装。</summary>
    public class ThemeRegionSurvey : Theme
    {
        /// <summary>
        /// Both the stored task set and every batch passed to WriteSurveyTasks or built by
        /// EnsureSurveyDay must have exactly this many entries.
        /// </summary>
        public const int RegionCount = 6;
        private const string SurveyKey = "survey";

        public ThemeRegionSurvey(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }

        public bool SurveyClosed => GetData(SurveyKey)?.QueryBoolean("closed", false) ?? false;

        /// <summary>
        /// Returns the tasks sorted by ascending region id, whatever order they are stored in. A
        /// missing entry, or a closed entry without tasks, gives an empty array, while an open
        /// entry without tasks throws.
        /// </summary>
        public RegionSurveyTaskData[] GetSurveyTasks()
        {
            DData root = GetData(SurveyKey);
            if (root == null)
            {
                return Array.Empty<RegionSurveyTaskData>();
            }
            DData tasks = root.QueryData("tasks");
            if (tasks == null && SurveyClosed)
            {
                return Array.Empty<RegionSurveyTaskData>();
            }
            if (tasks == null || tasks.Count != RegionCount)
            {
                throw new InvalidOperationException("区域调查存档必须包含六个区域。");
            }
            List<RegionSurveyTaskData> values = new List<RegionSurveyTaskData>(RegionCount);
            HashSet<long> instanceIds = new HashSet<long>();
            foreach (KeyValuePair<string, object> pair in tasks)
            {
                RegionSurveyTaskData task = RegionSurveyTaskData.FromData(pair.Value as DData);
                // Each stored key must be the decimal text of its task's region id, which is how
                // WriteSurveyTasks writes them, and instance ids must be unique across all six
                // regions.
                if (pair.Key != task.RegionId.ToString() || !instanceIds.Add(task.InstanceId))
                {
                    throw new InvalidOperationException("区域调查存档区域或实例重复。");
                }
                values.Add(task);
            }
            values.Sort((left, right) => left.RegionId.CompareTo(right.RegionId));
            return values.ToArray();
        }

        /// <summary>
        /// Scans the checked list, so it throws whenever GetSurveyTasks does; it returns null for a
        /// region outside the set.
        /// </summary>
        public RegionSurveyTaskData GetSurveyTask(int regionId)
        {
            foreach (RegionSurveyTaskData task in GetSurveyTasks())
            {
                if (task.RegionId == regionId)
                {
                    return task;
                }
            }
            return null;
        }

        /// <summary>
        /// The next id is one past the larger of the stored sequence and the highest task instance,
        /// e.g. sequence 7 with instances up to 9 gives 10. The checked addition makes
        /// long.MaxValue throw instead of wrapping.
        /// </summary>
        public long GetNextSurveyInstanceId()
        {
            DData root = GetData(SurveyKey);
            long next = root?.QueryLong("sequence", 0L) ?? 0L;
            foreach (RegionSurveyTaskData task in GetSurveyTasks())
            {
                next = Math.Max(next, task.InstanceId);
            }
            return checked(next + 1L);
        }

        /// <summary>
        /// Collects hero ids only from tasks whose HoldsAssignments is true. The set drops a hero
        /// listed by more than one task, and the array follows HashSet order, not task order.
        /// </summary>
        public long[] GetSurveyAssignedHeroes()
        {
            if (SurveyClosed)
            {
                return Array.Empty<long>();
            }
            HashSet<long> heroes = new HashSet<long>();
            foreach (RegionSurveyTaskData task in GetSurveyTasks())
            {
                if (!task.HoldsAssignments)
                {
                    continue;
                }
                foreach (long heroId in task.HeroIids)
                {
                    heroes.Add(heroId);
                }
            }
            long[] result = new long[heroes.Count];
            heroes.CopyTo(result);
            return result;
        }

        public bool IsSurveyHeroAssigned(long iid)
        {
            // Ids of zero or below are never reported as assigned; any other id rebuilds the whole
            // assigned list on each call.
            return iid > 0 && Array.IndexOf(GetSurveyAssignedHeroes(), iid) >= 0;
        }

        /// <summary>判断当前不可刷新任务是否占用了指定模板形态。</summary>
        public bool IsSurveyShapeAssigned(int shapeId)
        {
            if (shapeId <= 0 || SurveyClosed)
            {
                return false;
            }
            foreach (RegionSurveyTaskData task in GetSurveyTasks())
            {
                if (task.HoldsAssignments && task.ShapeId == shapeId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>活动内部整包保存六个区域；任一候选非法则整包拒绝。</summary>
        public void SaveSurveyTasks(RegionSurveyTaskData[] tasks)
        {
            // Refuses writes after MarkSurveyClosed. The copy keeps keys such as "closed" and
            // "refresh" that WriteSurveyTasks does not touch.
            EnsureSurveyOpen();
            DData root = CopySurveyRoot();
            WriteSurveyTasks(root, tasks);
            SetData(SurveyKey, root);
        }

        /// <summary>写入六个区域任务，并更新实例序号。</summary>
        private void WriteSurveyTasks(DData root, RegionSurveyTaskData[] tasks)
        {
            if (tasks == null || tasks.Length != RegionCount)
            {
                throw new ArgumentException("区域调查必须一次保存六个区域。", nameof(tasks));
            }
            // Starts from the stored sequence and only ever raises it, so the sequence never drops
            // below an id that was saved, even after that task is replaced.
            long sequence = GetData(SurveyKey)?.QueryLong("sequence", 0L) ?? 0L;
            DData values = new DData(RegionCount);
            HashSet<long> instances = new HashSet<long>();
            foreach (RegionSurveyTaskData task in tasks)
            {
                if (task == null || !instances.Add(task.InstanceId))
                {
                    throw new ArgumentException("区域调查任务为空或实例重复。", nameof(tasks));
                }
                string key = task.RegionId.ToString();
                // Keys use the same region-id text that GetSurveyTasks later compares against, so
                // a second task for one region is rejected before it can overwrite the first.
                if (values.ContainsKey(key))
                {
                    throw new ArgumentException("区域调查区域 ID 不能重复。", nameof(tasks));
                }
                values.SetData(key, task.ToData());
                sequence = Math.Max(sequence, task.InstanceId);
            }
            root.SetLong("sequence", sequence);
            root.SetData("tasks", values);
        }

        /// <summary>
        /// Replaces one region's task only while the stored task still has expectedInstanceId. It
        /// then saves all six tasks through SaveSurveyTasks, so a closed survey or a repeated
        /// instance id still throws.
        /// </summary>
        public void SaveSurveyTask(RegionSurveyTaskData task, long expectedInstanceId)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }
            RegionSurveyTaskData[] tasks = GetSurveyTasks();
            for (int i = 0; i < tasks.Length; ++i)
            {
                if (tasks[i].RegionId == task.RegionId)
                {
                    if (tasks[i].InstanceId != expectedInstanceId)
                    {
                        throw new InvalidOperationException("区域调查任务实例已过期。");
                    }
                    // The replacement may keep the expected id, as an in-place update, or take an
                    // id at or above the next free one. E.g. with stored id 5 and next id 10, ids
                    // 5 and 12 pass and 7 throws.
                    if (task.InstanceId != expectedInstanceId && task.InstanceId < GetNextSurveyInstanceId())
                    {
                        throw new InvalidOperationException("区域调查刷新不能复用旧实例编号。");
                    }
                    tasks[i] = task;
                    SaveSurveyTasks(tasks);
                    return;
                }
            }
            throw new InvalidOperationException("区域调查区域不存在。");
        }

        /// <summary>读取当前天对应的跨天刷新状态。</summary>
        public RegionSurveyRefreshData GetSurveyRefresh(int today)
        {
            if (today <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(today));
            }
            DData root = GetData(SurveyKey);
            DData refresh = root?.QueryData("refresh");
            // A stored record is brought to today through ForDay.
            if (refresh != null)
            {
                return RegionSurveyRefreshData.FromData(refresh).ForDay(today);
            }
            // Without a record, the day is raised to the latest task GenerationDay, so a new
            // record never dates before the existing tasks; e.g. today 3 with a task from day 5
            // gives day 5.
            foreach (RegionSurveyTaskData task in GetSurveyTasks())
            {
                today = Math.Max(today, task.GenerationDay);
            }
            return new RegionSurveyRefreshData(today, 0L, 0L);
        }

        /// <summary>按天为需要替换的区域生成新任务。</summary>
        public bool EnsureSurveyDay(
            int today,
            int[] regionIds,
            Func<int, long, int, RegionSurveyTaskData> generate)
        {
            EnsureSurveyOpen();
            // The generator gets the region id, instance id and day, in that order, and must
            // return a Ready task with exactly those values.
            if (regionIds == null || regionIds.Length != RegionCount || generate == null)
            {
                throw new ArgumentException("调查每日生成需要六区配置和生成器。");
            }
            HashSet<int> expected = new HashSet<int>(regionIds);
            if (expected.Count != RegionCount || expected.Contains(0))
            {
                throw new ArgumentException("调查区域 ID 必须是六个不同的正数。");
            }
            foreach (int region in regionIds)
            {
                // Zero is already excluded by the set check above, so together these checks
                // require six distinct positive ids.
                if (region < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(regionIds));
                }
            }
            RegionSurveyRefreshData refresh = GetSurveyRefresh(today);
            int currentDay = refresh.Day;
            RegionSurveyTaskData[] current = GetSurveyTasks();
            // A missing refresh record, or one for an earlier day, forces a write even when no
            // task is replaced, so the day change itself is stored.
            bool mutated = GetData(SurveyKey)?.QueryData("refresh") == null ||
                GetData(SurveyKey).QueryData("refresh").QueryInt("day", 0) < currentDay;
            RegionSurveyTaskData[] result = new RegionSurveyTaskData[RegionCount];
            long nextInstance = GetNextSurveyInstanceId();
            for (int i = 0; i < regionIds.Length; ++i)
            {
                RegionSurveyTaskData previous = null;
                foreach (RegionSurveyTaskData task in current)
                {
                    if (task.RegionId == regionIds[i])
                    {
                        previous = task;
                        break;
                    }
                }
                // GetSurveyTasks returns either no tasks or all six, so once tasks exist, every
                // configured region must already be among them.
                if (current.Length != 0 && previous == null)
                {
                    throw new InvalidOperationException("活动期间不能直接更换调查区域集合。");
                }
                // Regions with no task yet, and tasks that NeedsDailyReplacement reports for the
                // current day, get new tasks. Instance ids are handed out in regionIds order, e.g.
                // next id 10 with regions 2 and 5 due gives 10 and 11.
                if (previous == null || previous.NeedsDailyReplacement(currentDay))
                {
                    result[i] = generate(regionIds[i], nextInstance, currentDay);
                    // Checks that the generator returned the requested region, instance and day,
                    // in the Ready state.
                    ValidateSurveyCandidate(result[i], regionIds[i], nextInstance, currentDay);
                    nextInstance = checked(nextInstance + 1L);
                    mutated = true;
                    continue;
                }
                result[i] = previous;
            }
            // When nothing is due and the record is already current, it returns false and stores
            // nothing.
            if (!mutated)
            {
                return false;
            }
            DData root = CopySurveyRoot();
            WriteSurveyTasks(root, result);
            // The record goes into the same copied root as the tasks, so one SetData stores both.
            root.SetData("refresh", refresh.ToData());
            SetData(SurveyKey, root);
            return true;
        }

        /// <summary>区域目标和跨天刷新计数必须原子提交。</summary>
        public void CommitSurveyRefresh(
            RegionSurveyTaskData replacement,
            long expectedInstanceId,
            int today,
            int expectedPrice,
            int freeLimit,
            int[] prices)
        {
            EnsureSurveyOpen();
            if (replacement == null)
            {
                throw new ArgumentNullException(nameof(replacement));
            }
            RegionSurveyRefreshData refresh = GetSurveyRefresh(today);
            // GetPrice on the current refresh record must give the price the caller quoted; a
            // mismatch means the record changed since the caller read it.
            if (refresh.GetPrice(freeLimit, prices) != expectedPrice)
            {
                throw new InvalidOperationException("调查刷新价格已变化。");
            }
            // The replacement must carry the very next instance id and the refresh record's day,
            // not today. The two can differ when the day was raised from task generation days.
            ValidateSurveyCandidate(replacement, replacement.RegionId, GetNextSurveyInstanceId(), refresh.Day);
            RegionSurveyTaskData[] tasks = GetSurveyTasks();
            for (int i = 0; i < tasks.Length; ++i)
            {
                if (tasks[i].RegionId == replacement.RegionId)
                {
                    // Only an unchanged task in the Ready state can be refreshed.
                    if (tasks[i].InstanceId != expectedInstanceId || tasks[i].StoredState != RegionSurveyTaskState.Ready)
                    {
                        throw new InvalidOperationException("调查任务已变化或不能刷新。");
                    }
                    tasks[i] = replacement;
                    DData root = CopySurveyRoot();
                    WriteSurveyTasks(root, tasks);
                    // Use gives the record after this refresh is counted, and it is stored with
                    // the new task in one SetData.
                    root.SetData("refresh", refresh.Use(freeLimit, prices).ToData());
                    SetData(SurveyKey, root);
                    return;
                }
            }
            throw new InvalidOperationException("区域调查区域不存在。");
        }

        /// <summary>
        /// Can be called again without effect. It sets only the closed flag and keeps the tasks,
        /// sequence and refresh record, so GetSurveyTasks can still read them afterwards.
        /// </summary>
        public void MarkSurveyClosed()
        {
            if (SurveyClosed)
            {
                return;
            }
            DData root = CopySurveyRoot();
            root.SetBoolean("closed", true);
            SetData(SurveyKey, root);
        }

        private static void ValidateSurveyCandidate(RegionSurveyTaskData task, int region, long instance, int day)
        {
            if (task == null || task.RegionId != region || task.InstanceId != instance ||
                task.GenerationDay != day || task.StoredState != RegionSurveyTaskState.Ready)
            {
                throw new InvalidOperationException("调查生成器返回了错误的任务实例。");
            }
        }

        /// <summary>
        /// Builds a new DData from the stored entry. Callers change keys on this new object and
        /// commit it with a single SetData; with no stored entry it starts empty.
        /// </summary>
        private DData CopySurveyRoot()
        {
            DData root = new DData();
            DData current = GetData(SurveyKey);
            if (current != null)
            {
                root.Copy(current);
            }
            return root;
        }

        /// <summary>
        /// EnsureSurveyDay, CommitSurveyRefresh and SaveSurveyTasks call this first, so a closed
        /// survey throws before the generator runs or anything is written.
        /// </summary>
        private void EnsureSurveyOpen()
        {
            if (SurveyClosed)
            {
                throw new InvalidOperationException("区域调查活动已关闭。");
            }
        }
    }
}
