/*
 * Drives a scripted exercise PvE battle in which waves of enemies come from the level's detail
 * configs rather than from a fixed enemy team. FillData sets the chapter, level and config id.
 * OnEnterBattle collects each enemy's extra data, adds the same two camp buffs to both sides and
 * applies exercise special values to the player's units. OnLoad starts the LoadLevel coroutine,
 * which precomputes enemy HP and random spawn offsets, then waits for preloading and for
 * OnStartBattle. It then builds a timed spawn list and plays it back, replaying it in loop battle
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ETModel;

namespace ETHotfix
{
	public class ExercisePveBattleField : NormalBattleField
	{
		public Dictionary<int, DData> EnemysDatas;
		/// <summary>
		/// Created at the start of LoadLevel and completed by OnStartBattle, so OnStartBattle must
		/// run only after OnLoad has started the coroutine.
		/// </summary>
		private TaskCompletionSource<bool> m_Tcs;

		public int ConfigId;

		public bool GoTeam;

		public override BattleType BattleType
		{
			get => BattleType.ExercisePve;
		}

		public override TeamType TeamType
		{
			get => (TeamType)104;
		}

		protected override void OnAwake()
		{
			base.OnAwake();
		}

		protected override void OnEnterBattle()
		{
			base.OnEnterBattle();
			FillLogDb.SetInt("level", BattleInfo.Level);
			FillLogDb.SetInt("cid", ConfigId);
			BattleTime = 180;
			// Keyed by unit id. When several detail entries share a unit, the first entry's Other
			// data is kept.
			EnemysDatas = new Dictionary<int, DData>();
			foreach (var levelDetailConfigs in LevelDict.Values)
			{
				for (var i = 0; i < levelDetailConfigs.Count; i++)
				{
					if (!EnemysDatas.ContainsKey(levelDetailConfigs[i].UnitID))
					{
						EnemysDatas.Add(levelDetailConfigs[i].UnitID, levelDetailConfigs[i].Other);
					}
				}
			}
			// Both camps get the same pair of buffs, so neither side gains an edge from them.
			AddCampBuff(BattleCamp.Player, 0, false, 400);
			AddCampBuff(BattleCamp.Player, 0, false, 438);
			
			AddCampBuff(BattleCamp.Enemy, 0, false, 400);
			AddCampBuff(BattleCamp.Enemy, 0, false, 438);
			// Player units take their special values from the exercise unit config, looked up by
			// ConfigId and unit id.
			var campTeams = GetCampTeams(BattleCamp.Player);
			if (campTeams != null)
			{
				for (var i = 0; i < campTeams.Count; i++)
				{
					var teamData = campTeams[i];
					if (teamData != null)
					{
						var teamDataUnitDatas = teamData.GetUnitDatas();
						foreach (var unitData in teamDataUnitDatas)
						{
							unitData.SetSpecialValue(ExerciseUnitConfigCategory.Instance.GetSpecialData(ConfigId, unitData.UnitId));
						}
					}
				}
			}
		}

		public override void FillData(DData data)
		{
			BattleInfo.Chapter = 80000;
			BattleInfo.Level = data.QueryInt("level");
			ConfigId = data.QueryInt("cid");
		}

		protected override void OnLoad()
		{
			LoadLevel().Coroutine();
		}

		public override void OnStartBattle()
		{
			m_Tcs.SetResult(true);
		}

		private async ETVoid LoadLevel()
		{
			try
			{
				m_Tcs = new TaskCompletionSource<bool>();
				BattleInfo.AddLog("LoadLevel1", 6);
				var interval = FixHelper.MicroSec(LevelConfig.Interval);
				BattleInfo.AddLog("LoadLevel2", 6);
				Fix64 wait = 0;
				var randomTime = new Dictionary<LevelDetailConfig, IntArray>();
				// Fills randomTime and the total spawn time in `wait`, and passes the summed enemy
				// HP to SetEnemyMaxHp.
				SetEnemyMaxHp(LoadLevel(ExtMonsterLv, LevelDict, randomTime, out wait));
				// Adds one interval for each gap between waves. With 3 waves, for example, two
				// intervals are added. The result is used only in the log line below.
				wait += (LevelConfig.Wave - 1) * interval / 1000;
				// If loading is cancelled, the random offset arrays are disposed and randomTime is
				// cleared, so the spawn loop stops adding offsets.
				LoadToken.Token.Register(() =>
				{
					if (randomTime != null)
					{
						foreach (var array in randomTime.Values)
						{
							array.Dispose();
						}
						randomTime = null;
					}
				});
				// A failed preload or start wait ends the coroutine without spawning anything.
				var b = await BattleInfo.PreloadBattle();
				if (!b)
				{
					return;
				}
				BattleInfo.AddLog("LoadLevel3", 6);
				var b1 = await WaitForStart();
				if (!b1)
				{
					return;
				}
				// Default pause between replays of the spawn list. The first delay of a team entry
				// overrides it.
				var loopTime = 5000L;
				var waveTime = 0;
				// Set from the first non-team entry whose unit is of the Orchin monster type. If
				// there is none, it stays 0.
				EnemyLv = 0;
				var loadInfos = new List<BattleLoadInfo>();
				{
					var wave = 1;
					var lastWaveTime = 0;
					// Entry times add up across waves. waveTime carries the latest time of the
					// previous wave, and lastWaveTime adds one interval from wave 2 on. For
					// example, wave 1 entries at 0 and 3000 with an interval of 2000 put a wave 2
					// entry with delay 500 at 3000+2000+500 = 5500.
					while (wave <= LevelConfig.Wave)
					{
						if (LevelDict.ContainsKey(wave))
						{
							var levelDetailConfigs = LevelDict[wave];
							var maxWaveTime = 0;
							for (var i = 0; i < levelDetailConfigs.Count; i++)
							{
								var config = levelDetailConfigs[i];
								if (!config.IsTeam)
								{
									if (EnemyLv == 0)
									{
										var unitConfig = UnitConfigCategory.Instance.Get(config.UnitID);
										if (unitConfig != null && unitConfig.MonsterType == MonsterType.Orchin)
										{
											EnemyLv = config.Level;
										}
									}
									for (var index = 0; index < config.Num; index++)
									{
										// Delays cycle by spawn index. With delays [0, 1] and Num
										// 3, spawns use delays 0, 1 and 0.
										var configTime = config.Delay.Length == 0
											? 0
											: FixHelper.MicroSec(config.Delay[index % config.Delay.Length]);
										if (randomTime != null)
											configTime += randomTime.ContainsKey(config) &&
												randomTime[config].Count > index
												? randomTime[config][index]
												: 0;
										var loadInfo = new BattleLoadInfo()
										{
											Wave = wave, DetailIndex = i, Index = index,
											Time = waveTime + lastWaveTime + configTime
										};
										loadInfos.Add(loadInfo);
										if (maxWaveTime < loadInfo.Time)
											maxWaveTime = loadInfo.Time;
									}
								}
								else
								{
									if (config.Delay.Length != 0)
									{
										loopTime = FixHelper.MicroSec(config.Delay[0]);
									}
								}
							}

							waveTime = maxWaveTime;
							lastWaveTime = interval;
						}

						++wave;
					}
				}
				// Entries are spawned in the order that BattleLoadSort gives.
				loadInfos.SortQ(BattleLoadSort);
				BattleInfo.AddLog($"Lv.{BattleInfo.Level} 敌人数量：{loadInfos.Count}，波数{LevelConfig.Wave}, 刷怪总时长: {wait} 循环时长：{loopTime * 1f / 1000f}");
				var posKey = LevelConfig.Id;
				while (true)
				{
					// A fresh RandomX seeded with the level id on each pass means every replay
					// picks the same rows.
					var randomHelper = new RandomX(posKey);
					long lastTime = 0;
					for (var i = 0; i < loadInfos.Count; i++)
					{
						if (IsOver)
							return;
						var loadInfo = loadInfos[i];
						var config = LevelDict[loadInfo.Wave][loadInfo.DetailIndex];
						var row = GetRow(randomHelper, loadInfo.Index, config);
						// Only the gap since the last wait is slept. An entry whose time is not
						// beyond the time already waited spawns at once.
						var time = loadInfo.Time - lastTime;
						if (time > 0)
						{
							// A false result means the load token was cancelled, so spawning
							// stops.
							if (!await FrameTimer.WaitAsync(time, LoadToken.Token))
								return;
							if (IsOver)
								return;
							lastTime += time;
						}
						var level = config.Level + ExtMonsterLv;
						var unitData = BattleUnit.CreateEnemyUnitData(config.UnitID, level);
						if (unitData != null)
						{
							unitData.SetSpecialValue(config.Other);
							BattleUnit.LoadEnemy(row, unitData);
							MsgManager.Publish("MonsterAppear", config.UnitID, level);
						}
					}
					// Non-loop kinds stop after one pass. Loop kinds wait loopTime and then
					// replay; if loopTime is 0 or less, they replay at once. A cancelled wait ends
					// the loop.
					if (!IsLoopType(BattleKind) ||
						(loopTime > 0 &&
						!await FrameTimer.WaitAsync(loopTime, LoadToken.Token)))
						break;
					else
						randomHelper = null;
				}
				BattleInfo.AddLog($"LoadLevelSucess", 6);
				RefreshLoadState();
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
		}
		
		/// <summary>
		/// Walks every detail entry once per spawn. It returns the summed enemy HP, records random
		/// spawn offsets and gives the sum of each wave's longest spawn time in totalTime.
		/// </summary>
		protected override long LoadLevel(int extMonsterLv, Dictionary<int, List<LevelDetailConfig>> levelDict, 
			Dictionary<LevelDetailConfig, IntArray> randomTime, out Fix64 totalTime)
		{
			totalTime = Fix64.zero;
			long enemyHp = 0;
			var minTime = 81;
			// The random seed comes from the chapter and level key, so offsets are the same for a
			// given level.
			RandomX randomHelper = new RandomX(SingleComponent<LevelHelper>.Instance.GetLevelKey
				(BattleInfo.Chapter, BattleInfo.Level));
			Dictionary<string, bool> monsterIds = new Dictionary<string, bool>();
			foreach (var configs in levelDict.Values)
			{
				Fix64 maxTime = 0;
				for (var i = 0; i < configs.Count; i++)
				{
					var config = configs[i];
					for (var index = 0; index < config.Num; index++)
					{
						long hp = 0;
						if (config.IsTeam)
						{
							// Team entries build a team from the team config instead of adding
							// single units.
							enemyHp = CreateTeamByConfig(TeamConfigCategory.Instance.Get(config.UnitID), config.Level);
						}
						else
						{
							Fix64 time = 0;
							// Only entries with at most one delay and BirthType 0 get random
							// offsets. Index 0 always gets 0, and later indices get a draw times
							// 100. For example, a draw of 5 stores 500, which adds 0.5 to the time
							// after dividing by 1000.
							if (config.Delay.Length <= 1 && config.BirthType == 0)
							{
								if (!randomTime.ContainsKey(config))
								{
									randomTime[config] = IntArray.Create(config.Num);
								}

								randomTime[config].Add(index == 0 ? 0 : randomHelper.Next(1, minTime) * 100);
								time = Fix64.New(randomTime[config][index]) / 1000;
							}
							if (config.Delay.Length != 0)
							{
								time += config.Delay[index % config.Delay.Length];
							}
							if (maxTime < time)
							{
								maxTime = time;
							}
							DamageCount.SaveShowLv(config.UnitID, config.ShowLv);
							// HP is measured only in Fight battles, using temporary unit data that
							// is disposed right after its Hp, model and totem id are read.
							if (BattleKind == BattleKind.Fight)
							{
								var level = config.Level + extMonsterLv;
								var unitData = BattleUnit.CreateEnemyUnitData(config.UnitID, level);
								if (unitData != null)
								{
									unitData.SetSpecialValue(config.Other);
									hp = unitData.Hp;
									var model = unitData.Model;
									if (!monsterIds.ContainsKey(model))
										monsterIds[model] = true;
									if (unitData.Race == UnitRace.AbyssTotems)
									{
										BattleInfo.Other.SetInt("Totem", unitData.UnitId);
									}

									unitData.Dispose();
								}

								enemyHp += hp;
							}
						}
					}
				}

				// Each wave adds its longest spawn time to the total.
				totalTime += maxTime;
			}
			return enemyHp;
		}

		protected override int GetRow(RandomX randomHelper, int index, LevelDetailConfig config)
		{
			int pos;
			// An explicit birth position for this spawn index takes priority over all other rules.
			if (config.BirthPos.Length > index)
			{
				pos = config.BirthPos[index];
			}
			else if (config.Site == 2 && config.Num == 1)
			{
				pos = 0;
			}
			else
			{
				var maxRow = SingleComponent<MapComponent>.Instance.GetMaxRow(config.Site);
				if (config.Num == 1)
				{
					// A single unit elsewhere spawns in the middle row. With a max row of 5, for
					// example, it uses row 2.
					pos = maxRow / 2;
				}
				else
				{
					pos = randomHelper.Next(0, maxRow);
				}
			}

			return pos;
		}

		private async ETTask<bool> WaitForStart()
		{
			return await m_Tcs.Task;
		}
	}
	
}
