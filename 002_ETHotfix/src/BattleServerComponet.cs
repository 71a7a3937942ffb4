/*
 * Throttles battle simulations by holding each incoming battle request in priority queues and
 * starting them only as run slots free up. Enqueue or EnqueueTask files a request under a priority
 * chosen from its battle type and hook flag. Update computes the free slots each tick and calls
 * RefreshTask, which pulls the best waiting request through DequeueBattle and starts DoCheck
 * without awaiting it. DoCheck builds the battle, routes it by type to a wrapper around DoCommon,
 * and hands the result log to the awaiting caller. Per-type counts and durations in
 * BattleServerData records are logged when the game hour changes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class BattleServerTestAwakeSystem : AwakeSystem<BattleServerTestComponent>
	{
		/// <summary>
		/// Forwards the framework's awake event to the component's own Awake.
		/// </summary>
		public override void Awake(BattleServerTestComponent self)
		{
			self.Awake();
		}
	}

	/**
	 * 限制同时战斗任务数量，超出后排队
	 **/
	public class BattleServerComponent : SingleComponent<BattleServerComponent>
	{
		/// <summary>
		/// Higher numbers are served first, so this negative value puts qualifying hook battles
		/// behind ordinary priority-0 battles.
		/// </summary>
		private const int HOOK_BATTLE_PRIORITY = -50;

		/// <summary>
		/// Target number of battles running at once; Update compares it with BattleMgr's running
		/// count.
		/// </summary>
		private int m_BattleTaskNum;
		/// <summary>
		/// Battles started from the queue whose DoCheck has not yet reached its finally block.
		/// </summary>
		private int m_InBattleTask;
		/// <summary>
		/// Total requests waiting across all queues; DequeueBattle relies on it being above zero.
		/// </summary>
		private int m_BattleQueueCount;
		/// <summary>
		/// One FIFO queue per priority value; a queue is removed as soon as it empties, so every
		/// entry holds at least one task.
		/// </summary>
		private Dictionary<int, Queue<BattleServerTask>> m_BattleQueue;
		/// <summary>
		/// Keys of m_BattleQueue, kept unique and sorted ascending so the highest priority is at
		/// the end.
		/// </summary>
		private List<int> m_BattleQueuePriorityList;
		/// <summary>
		/// Arrival counter for ties; restarts at 1 whenever the queue has fully drained.
		/// </summary>
		private long m_BattleTaskNo;
		/// <summary>
		/// Configured priority per battle type; types missing here get 0.
		/// </summary>
		private Dictionary<int, int> m_BattlePriority;
		/// <summary>
		/// Seconds of waiting that add one point of effective priority; 0 turns aging off.
		/// </summary>
		private int m_BattlePriorityAgingSecond;

		private int m_Hour;
		private int m_RecordCount;
		/// <summary>
		/// Per-battle-type statistics, created on a type's first Enqueue and kept for the
		/// component's lifetime.
		/// </summary>
		private Dictionary<int, BattleServerData> m_SortRecordCount;

		public bool InReload { get; private set; }
		public bool InPause { get; set; }
		public bool OpenLimit { get; set; }

		public void Awake()
		{
			m_BattleQueueCount = 0;
			m_BattleQueue = new Dictionary<int, Queue<BattleServerTask>>();
			m_BattleQueuePriorityList = new List<int>();
			m_BattleTaskNo = 0;
			m_BattlePriority = new Dictionary<int, int>();
			InitBattlePriority();
			m_BattlePriorityAgingSecond = 6;
			// At least 12 slots; with 8 cores this gives 12, with 32 cores it gives 30.
			m_BattleTaskNum = Math.Max(12, Environment.ProcessorCount - 2);
			m_InBattleTask = 0;
			m_RecordCount = 0;
			m_SortRecordCount = new Dictionary<int, BattleServerData>();
			InReload = false;
			OpenLimit = true;

			// Starting hour, so Update can detect the first hour change and log the finished hour.
			m_Hour = DateMgr.Game.GetHourOfDay();
		}

		protected override void OnDisposed()
		{
			// Update, RefreshTask and RefreshBattlePriority check m_BattleQueue for null, so they
			// do nothing after disposal.
			m_BattleQueue = null;
			m_BattleQueuePriorityList = null;
			m_BattlePriority = null;
			base.OnDisposed();
		}

		public void Update()
		{
			if (this.InPause)
				return;

			int temp = DateMgr.Game.GetHourOfDay();
			if (temp != m_Hour)
			{
				// Runs before m_Hour is updated, so the report is labelled with the hour that just
				// ended.
				this.PrintEx(true);
				m_Hour = temp;
			}

			if (SingleEntity<BattleMgr>.Instance == null)
				return;
			if (m_BattleQueue == null || m_BattleQueueCount <= 0)
				return;

			int battleCount = SingleEntity<BattleMgr>.Instance.GetBattleCount();
			int temp2 = m_BattleTaskNum - battleCount;
			// If other battles already fill every slot and none of this component's tasks are in
			// flight, one request is still released so the queue keeps moving; e.g. limit 12, 14
			// running, none ours gives 1.
			if (temp2 <= 0 && m_InBattleTask == 0)
				temp2 = 1;

			if (temp2 > 0)
				this.RefreshTask(temp2);
		}

		public void SetBattleLimit(int limit)
		{
			m_BattleTaskNum = limit;
		}

		public DData GetDiagnostics()
		{
			return new DData("BattleTaskLimit", m_BattleTaskNum,
				"InBattleTask", m_InBattleTask,
				"WaitingBattleCount", m_BattleQueueCount,
				"RunningBattleCount", SingleEntity<BattleMgr>.Instance?.GetBattleCount() ?? 0,
				"Executor", Executor.I.GetDiagnostics());
		}

		public DData SetDiagnosticsEnabled(bool enabled)
		{
			Executor.I.SetDiagnosticsEnabled(enabled);
			return GetDiagnostics();
		}

		public void SetBattlePriority(int battleType, int priority)
		{
			if (m_BattlePriority == null)
				m_BattlePriority = new Dictionary<int, int>();
			m_BattlePriority[battleType] = priority;
			// Tasks already waiting are re-filed under the new value, not only future ones.
			RefreshBattlePriority(battleType, priority);
			Log.Info($"设置战斗优先级: [{(BattleType)battleType}] {priority}");
		}

		private int GetBattlePriority(DData data, int battleType)
		{
			// The hook rule comes first, so a configured priority for Normal, Tower, LegionBoss or
			// DailyBoss does not apply to hook requests.
			if (IsHookBattlePriority(battleType, data))
				return HOOK_BATTLE_PRIORITY;
			if (m_BattlePriority != null && m_BattlePriority.TryGetValue(battleType, out
				int priority))
				return priority;
			return 0;
		}

		private bool IsHookBattlePriority(int battleType, DData data)
		{
			if (data == null || !data.QueryBoolean("isHook", false))
				return false;
			switch ((BattleType)battleType)
			{
				case BattleType.Normal:
				case BattleType.Tower:
				case BattleType.LegionBoss:
				case BattleType.DailyBoss:
					return true;
			}
			return false;
		}

		public void SetBattlePriorityAging(int second)
		{
			// Negative input is clamped to 0, which disables aging in GetBattleEffectivePriority.
			m_BattlePriorityAgingSecond = Math.Max(0, second);
			Log.Info($"设置战斗优先级等待提升时间: {m_BattlePriorityAgingSecond}秒");
		}

		private void InitBattlePriority()
		{
			SetDefaultBattlePriority(BattleType.GodFall, -100);
			SetDefaultBattlePriority(BattleType.VoidClash, -90);
		}

		private void SetDefaultBattlePriority(BattleType battleType, int priority)
		{
			this.m_BattlePriority[(int)battleType] = priority;
		}

		public void Print()
		{
			this.PrintEx(false);
		}

		/// <summary>
		/// isAuto is passed on to BattleServerData.Print for the daily summary.
		/// </summary>
		private void PrintEx(bool isAuto)
		{
			if (m_SortRecordCount == null || m_SortRecordCount.Count <= 0)
				return;

			string res = string.Empty;
			// Iterates over a snapshot of the records.
			var temp = new List<BattleServerData>(m_SortRecordCount.Values);
			foreach (BattleServerData bsd in temp)
			{
				string str = bsd.RefreshHour(m_Hour);
				if (!string.IsNullOrEmpty(str))
					res = res + "\n" + str;
			}

			if (!string.IsNullOrEmpty(res))
				Log.Info($"{m_Hour}时内战斗记录：" + res);

			// At the last hour of the day the totals are also logged and the queue-size logging
			// mark in Enqueue is reset.
			if (m_Hour == 23)
			{
				res = string.Empty;

				foreach (BattleServerData bsd in temp)
				{
					string str = bsd.Print(isAuto);
					if (!string.IsNullOrEmpty(str))
						res = res + "\n" + str;
				}

				if (!string.IsNullOrEmpty(res))
					Log.Info("总战斗记录：" + res);

				m_RecordCount = 0;
			}
		}

		public void Enqueue(DData data)
		{
			int type = data.QueryInt("type", 0);
			int priority = GetBattlePriority(data, type);
			// The number is drawn before m_BattleQueueCount grows, so NextBattleTaskNo sees the
			// count without this request.
			EnqueueBattleTask(new BattleServerTask(data, type, priority, NextBattleTaskNo()));
			m_BattleQueueCount++;

			if (!m_SortRecordCount.ContainsKey(type))
			{
				var dd = new BattleServerData((BattleType)type, m_Hour);
				m_SortRecordCount[type] = dd;
			}

			m_SortRecordCount[type].Add();

			// Logs each time the waiting count climbs 10 above the last logged mark; from mark 0
			// it logs at 10, then at 20.
			if (m_BattleQueueCount - m_RecordCount >= 10)
			{
				m_RecordCount = m_BattleQueueCount;
				Log.Info($"总同时战斗数量达到: {m_RecordCount}");
			}
		}

		/// <summary>
		/// With OpenLimit on, the caller waits until RefreshTask reaches this request and DoCheck
		/// sets the WaitTask result; with it off the battle runs at once and is not counted in
		/// m_InBattleTask.
		/// </summary>
		public async ETTask<DData> EnqueueTask(DData data)
		{
			if (data == null)
				return null;
			if (OpenLimit)
			{
				var task = ETTask<DData>.Create(false);
				data.Set("WaitTask", task);
				this.Enqueue(data);
				return await task;
			}

			return await this.DoCheck(data, false);
		}

		/// <summary>
		/// count is clamped to the number waiting, and 0 or less means release all of them; e.g.
		/// count 5 with 3 waiting releases 3.
		/// </summary>
		public void RefreshTask(int count = 0, bool isReload = false)
		{
			if (m_BattleQueue == null)
				return;

			int battleCount = m_BattleQueueCount;
			if (battleCount <= 0)
				return;
			if (count > battleCount)
				count = battleCount;
			if (count <= 0)
				count = battleCount;

			if (isReload)
				InReload = true;

			int battleCount2 = SingleEntity<BattleMgr>.Instance?.GetBattleCount() ?? 0;

			if (isReload && (battleCount2 > 0 || count > 0))
				Log.Info($"重载中战斗共计 {battleCount2} + {count}|{m_BattleQueueCount} 场");

			while (--count >= 0 && m_BattleQueueCount > 0)
			{
				var logWaiting = DequeueBattle();
				// Started without awaiting, so several battles can run at once; results reach
				// callers through the WaitTask set in DoCheck.
				this.DoCheck(logWaiting, true).Coroutine();
			}

			if (isReload)
				InReload = false;
		}

		/// <summary>
		/// Precondition: at least one request is waiting, otherwise m_BattleQueue[type] has no
		/// queue to read.
		/// </summary>
		private DData DequeueBattle()
		{
			int type = 0;
			long maxPriority = long.MinValue;
			long minNo = long.MaxValue;
			long now = DateMgr.Game.GetMillisecond();
			// Scans from the highest priority down, comparing only the head of each queue, since
			// each queue is FIFO.
			for (int i = m_BattleQueuePriorityList.Count - 1; i >= 0; i--)
			{
				int priority = m_BattleQueuePriorityList[i];
				var queue = m_BattleQueue[priority];
				if (queue == null || queue.Count <= 0)
					continue;

				var task = queue.Peek();
				long effectivePriority = GetBattleEffectivePriority(task, now);
				// Effective priority wins; on a tie the earlier arrival (smaller No) wins.
				if (effectivePriority > maxPriority || ((effectivePriority == maxPriority) && (task.No < minNo)))
				{
					type = priority;
					maxPriority = effectivePriority;
					minNo = task.No;
				}

				int nextPriority = i > 0 ? m_BattleQueuePriorityList[i - 1] : 0;
				if (i > 0 && maxPriority > nextPriority + GetBattleAging(now))
					break;
			}

			Queue<BattleServerTask> queueWaiting = m_BattleQueue[type];
			var task2 = queueWaiting.Dequeue();
			// Emptied queues are removed together with their priority key so the scan never meets
			// empty queues.
			if (queueWaiting.Count <= 0)
			{
				m_BattleQueue.Remove(type);
				RemoveBattleQueuePriority(type);
			}

			m_BattleQueueCount--;
			return task2.Data;
		}

		/// <summary>
		/// Adds one point per full aging period waited; with 6 seconds, a -50 task waiting 15000 ms
		/// scores -50 + 2 = -48, still below a fresh priority-0 task.
		/// </summary>
		private long GetBattleEffectivePriority(BattleServerTask task, long now)
		{
			long waitMillisecond = Math.Max(0, now - task.EnqueueTime);
			long agingPriority = m_BattlePriorityAgingSecond > 0 ? waitMillisecond /
				(m_BattlePriorityAgingSecond * 1000L) : 0;
			return task.Priority + agingPriority;
		}

		private long GetBattleAging(long now)
		{
			if (m_BattlePriorityAgingSecond <= 0)
				return 0;
			return now / (m_BattlePriorityAgingSecond * 1000L);
		}

		private long NextBattleTaskNo()
		{
			if (m_BattleQueueCount <= 0)
				m_BattleTaskNo = 0;
			// Numbers start at 1 for the first request after the queue empties.
			return ++m_BattleTaskNo;
		}

		private void EnqueueBattleTask(BattleServerTask task)
		{
			Queue<BattleServerTask> tasks = null;
			if (!m_BattleQueue.TryGetValue(task.Priority, out tasks))
			{
				tasks = new Queue<BattleServerTask>();
				m_BattleQueue[task.Priority] = tasks;
				AddBattleQueuePriority(task.Priority);
			}

			tasks.Enqueue(task);
		}

		private void AddBattleQueuePriority(int priority)
		{
			// BinarySearch returns the bitwise complement of the insertion index when the value is
			// absent, which keeps the list sorted and free of duplicates.
			int index = m_BattleQueuePriorityList.BinarySearch(priority);
			if (index < 0)
				m_BattleQueuePriorityList.Insert(~index, priority);
		}

		private void RemoveBattleQueuePriority(int priority)
		{
			int index = m_BattleQueuePriorityList.BinarySearch(priority);
			if (index >= 0)
				m_BattleQueuePriorityList.RemoveAt(index);
		}

		/// <summary>
		/// Drains every queue, recomputes priority only for tasks of battleType, then re-files all
		/// tasks sorted by arrival number so FIFO order within each priority is kept.
		/// </summary>
		private void RefreshBattlePriority(int battleType, int priority)
		{
			if (m_BattleQueue == null || m_BattleQueueCount <= 0)
				return;

			var tasks = new List<BattleServerTask>(m_BattleQueueCount);
			foreach (Queue<BattleServerTask> queue in m_BattleQueue.Values)
			{
				while (queue.Count > 0)
				{
					BattleServerTask task = queue.Dequeue();
					if (task.BattleType == battleType)
						task.Priority = GetBattlePriority(task.Data, battleType);
					tasks.Add(task);
				}
			}

			tasks.Sort((a, b) => a.No.CompareTo(b.No));
			m_BattleQueue.Clear();
			m_BattleQueuePriorityList.Clear();
			foreach (BattleServerTask task in tasks)
				EnqueueBattleTask(task);
		}

		public async ETTask<DData> DoCheck(DData args, bool isTask)
		{
			BattleCheckKind checkKind = (BattleCheckKind)args.QueryInt("checkKind", 0);
			BattleType battleType = (BattleType)args.QueryInt("type", 0);
			BaseBattleField battleField = null;
			long battleId = 0;
			// Null when the request did not come through EnqueueTask with OpenLimit on; the
			// null-conditional call in finally allows for this.
			ETTask<DData> task = args.Query("WaitTask") as ETTask<DData>;
			DData logDb = null;

			try
			{
				// Only queued runs count, matching the decrement in finally.
				if (isTask)
					m_InBattleTask++;

				battleField = SingleEntity<BattleMgr>.Instance.BattleProcess.AnalyzeFullData(args, isLogic: true);
				// battleId stays 0 if AnalyzeFullData throws, and that 0 is what the catch block
				// removes.
				battleId = battleField.BattleId;

				if (args.ContainsKey("TestKey"))
				{
					string sKey = args.QueryString("TestKey", null);
					sKey = $"Benchmark-{battleField.BattleType}-{sKey}";
					battleField.BattleInfo.Other.SetString("IsTest", sKey);
					// The number after the last dash is logged as the run index; if parsing fails
					// it is logged as 0.
					int iIndex = sKey.LastIndexOf("-", StringComparison.Ordinal);
					if (iIndex > 0)
					{
						int.TryParse(sKey.Substring(iIndex + 1), out int iIndexNum);
						Log.Warning($"第{iIndexNum}场战斗开始");
					}
				}

				switch (battleType)
				{
					case BattleType.DailyBoss:
						logDb = await this.DoDailyBoss(battleField, checkKind, args);
						break;
					case BattleType.LegionBoss:
						logDb = await this.DoLegionBoss(battleField, checkKind, args);
						break;
					case BattleType.KuroshioJoy:
					case BattleType.Kuroshio:
						logDb = await this.DoKuroshio(battleField, checkKind, args);
						break;
					case BattleType.CarnivalDungeonBoss:
						logDb = await this.DoCarnivalDungeonBoss(battleField, checkKind, args);
						break;
					case BattleType.TrialTowerSingle:
					case BattleType.TrialTowerAll:
						logDb = await this.DoTrialTower(battleField, checkKind, args);
						break;
					case BattleType.ThemeBoss:
						logDb = await this.DoThemeBoss(battleField, checkKind, args);
						break;
					case BattleType.BossRise:
					case BattleType.BossRelay:
						logDb = await this.DoBossRise(battleField, checkKind, args);
						break;
					// Types without their own wrapper use the chapter and level from the parsed
					// battle info.
					default:
						logDb = await this.DoCommon(battleField, checkKind, battleField.BattleInfo.Chapter,
							battleField.BattleInfo.Level);
						break;
				}
			}
			catch (Exception ex)
			{
				Log.Info($"[{battleType}-{checkKind}]战斗报错: {ex}");
				// Any failure becomes a Battle_Error response instead of propagating, so the
				// awaiting caller still gets a result.
				logDb = ResponseUtil.CommonError("Battle_Error");
				SingleEntity<BattleMgr>.Instance.RemoveBattle(battleId);
			}
			finally
			{
				// EndAction runs at most once and is then cleared, whether the battle succeeded or
				// failed.
				if (battleField?.BattleInfo is {IsDisposed: false, EndAction: not null })
				{
					battleField.BattleInfo.EndAction();
					battleField.BattleInfo.EndAction = null;
				}

				if (isTask)
				{
					m_InBattleTask--;
				}

				// Lazy checks started from the queue also post the result to the scene given by
				// "dist", with the response stored on the request.
				if (isTask && (checkKind == BattleCheckKind.Lazy))
				{
					args.SetData("response", logDb);
					InnerCommand.Post(args.QueryInt("dist", 0), (ushort)BattleSceneMsgCode.BattleCheck, args);
				}

				// Wakes the EnqueueTask caller with the same result returned below.
				task?.SetResult(logDb);
			}

			return logDb;
		}

		private async ETTask<DData> DoDailyBoss(BaseBattleField battleField, BattleCheckKind checkKind,
			DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = new DData();
				// Reports one less than the field's Step, or 0 when the field is not a
				// DailyBossBattleField.
				temp2.SetInt("step", (temp is DailyBossBattleField fieldTemp) ? fieldTemp.Step - 1 :
					0);
				temp2.SetLong("damage", temp.DamageCount.TotalUnitDamage);
				logDb.SetData("checkData", temp2);
			};

			DData res = await this.DoCommon(battleField, checkKind, 1, 1, action);

			return res;
		}

		private async ETTask<DData> DoThemeBoss(BaseBattleField battleField, BattleCheckKind checkKind,
			DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = new DData();
				temp2.SetInt("step", (temp is ThemeBossBattleField fieldTemp) ? fieldTemp.Step - 1 :
					0);
				temp2.SetLong("damage", temp.DamageCount.TotalUnitDamage);
				logDb.SetData("checkData", temp2);
			};

			DData res = await this.DoCommon(battleField, checkKind, 1, 1, action);

			return res;
		}

		private async ETTask<DData> DoLegionBoss(BaseBattleField battleField, BattleCheckKind checkKind,
			DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = new DData();
				temp2.SetLong("damage", temp.DamageCount.TotalUnitDamage);
				logDb.SetData("checkData", temp2);
			};

			DData res = await this.DoCommon(battleField, checkKind, 1, 1, action);

			return res;
		}

		private async ETTask<DData> DoKuroshio(BaseBattleField battleField, BattleCheckKind checkKind,
			DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = new DData();
				temp2.SetLong("damage", temp.DamageCount.TotalUnitDamage);
				logDb.SetData("checkData", temp2);
			};

			DData res = await this.DoCommon(battleField, checkKind, 1, 1, action);

			return res;
		}

		private async ETTask<DData> DoCarnivalDungeonBoss(BaseBattleField battleField,
			BattleCheckKind checkKind, DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = new DData();
				temp2.SetLong("damage", temp.DamageCount.TotalUnitDamage);
				logDb.SetData("checkData", temp2);
			};

			DData res = await this.DoCommon(battleField, checkKind,
				91000, battleField.BattleInfo.Level, action);

			return res;
		}

		private async ETTask<DData> DoTrialTower(BaseBattleField battleField, BattleCheckKind checkKind,
			DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = battleField as TrialTowerSingleBattleField;
				var temp3 = new DData(
					"PvpEnmeyWave", temp2.PvpEnmeyWave,
					"PvpMyMaxWave", temp2.PvpMyMaxWave,
					"PvpMyWave", temp2.PvpMyWave,
					"teamcache", temp2.GetTeamCache(false),
					"eteamcache", battleField.IsWin ? null : temp2.GetTeamCache(true),
					"Shape", temp2.PlayerTeam.Shape);
				logDb.SetData("trialTower", temp3);
			};

			DData res = await this.DoCommon(battleField, checkKind, battleField.BattleInfo.Chapter,
				battleField.BattleInfo.Level, action);

			return res;
		}

		private async ETTask<DData> DoBossRise(BaseBattleField battleField, BattleCheckKind checkKind,
			DData args)
		{
			void action(BaseBattleField temp, DData logDb)
			{
				var temp2 = new DData();
				temp2.SetLong("damage", temp.DamageCount.GetTotalUnitDamage());
				logDb.SetData("checkData", temp2);
			};

			DData res = await this.DoCommon(battleField, checkKind, 1, 1, action);

			return res;
		}

		private async ETTask<DData> DoCommon(BaseBattleField battleField, BattleCheckKind checkKind,
			int chapter = 1,
			int lv = 1,
			Action<BaseBattleField, DData> resAction = null)
		{
			DData logDb = null;
			int battleType = (int)battleField.BattleType;
			long startTime = DateMgr.Game.GetMillisecond();
			battleField.BattleInfo.Chapter = chapter;
			// The callback fills logDb once the battle ends; it also removes the battle from the
			// type's statistics and records its duration in seconds.
			bool res = await BattleHelper.RunBattle(battleField, lv, (temp) =>
			{
				BattleServerData data;
				if (m_SortRecordCount != null && m_SortRecordCount.TryGetValue(battleType, out data))
				{
					data.Remove();
					long tempTime = DateMgr.Game.GetMillisecond();
					long sub = tempTime - startTime;
					data.RefreshTime(sub / 1000f);
				}

				// Timeouts and disposed fields produce error responses and skip the full log.
				if (temp?.BattleInfo?.IsTimeOut == true)
				{
					logDb = ResponseUtil.CommonError("Battle_TimeOut");
					return;
				}

				if (temp.IsDisposed)
				{
					logDb = ResponseUtil.CommonError("Battle_Error");
					return;
				}

				logDb = temp.BattleInfo.GetFullLog();
				logDb.SetBoolean("iswin", temp.State == BattleState.WinOver);
				logDb.SetLong("sbv", BattleMgr.FVersion);
				if (checkKind == BattleCheckKind.Battle)
					logDb.SetLong("cbv", BattleMgr.FVersion);
				// Wrapper-specific data is added to the inner log before the Battle-kind wrapping
				// below.
				resAction?.Invoke(temp, logDb);
				if (checkKind == BattleCheckKind.Battle)
				{
					// For the Battle check kind the log is nested under "logDb", with the quick
					// result data beside it, and "checklv" goes on this outer object.
					logDb = new DData("logDb", logDb);
					logDb.SetData("resultDb", temp.ExportQuickData(true));
				}

				logDb.SetInt("checklv", lv);
			}, null);

			// A false result from RunBattle replaces whatever the callback built with
			// Battle_Error.
			if (!res)
				logDb = ResponseUtil.CommonError("Battle_Error");

			return logDb;
		}
	}
}
