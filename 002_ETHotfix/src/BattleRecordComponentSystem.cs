/*
 * Coordinates battle-record handlers, each keyed by an integer battle type, and the BattleRecords
 * groups they keep. The awake system calls Load synchronously, then starts Init, which restores
 * every handler through one shared MultiTask; Save and Clear fan out the same way. The Record
 * methods route each battle to a handler's Insert by BattleType. BattleRecords keeps a
 * capacity-bounded list per group and marks changed groups in Dirties, so GetForSave exports only
 * those. The query commands forward a request to another app when the record id belongs to it.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class BattleRecordAwakeSystem : AwakeSystem<BattleRecordComponent>
	{
		/// <summary>
		/// Init is started as a coroutine and not awaited, so records may still be restoring after
		/// Awake returns.
		/// </summary>
		public override void Awake(BattleRecordComponent self)
		{
			BattleRecordSystem.Awake(self);
			self.Init().Coroutine();
		}
	}

	[ObjectSystem]
	public class BattleRecordLoadSystem : LoadSystem<BattleRecordComponent>
	{
		public override void Load(BattleRecordComponent self)
		{
			BattleRecordSystem.Load(self);
		}
	}

	public static partial class BattleRecordSystem
	{
		public static void Awake(this BattleRecordComponent self)
		{
			// Awake only calls Load; the awake system then restores the stored records by Init.
			self.Load();
		}

		public static ETTask Init(this BattleRecordComponent self)
		{
			return self.Restore();
		}

        /// <summary>
        /// Unloading saves every handler before the component goes away.
        /// </summary>
        public static ETTask Unload(this BattleRecordComponent self)
        {
            return self.Save();
        }

        static async ETTask Restore(this BattleRecordComponent self)
		{
            // Each handler adds its restore work to the shared task; Run awaits all of it, and the
            // using block disposes the task afterwards.
            using (MultiTask task = MultiTask.Create())
			{
				foreach (KeyValuePair<int, IBattleRecordHandler> e in self.Handlers)
				{
					e.Value.Init(task);
				}

				await task.Run();
			}
		}

		static void Scan(this BattleRecordComponent self)
		{
			// Starts a save without awaiting it, so Scan returns before the save completes.
			self.Save().Coroutine();
		}

		static async ETTask Save(this BattleRecordComponent self)
		{
            using (MultiTask task = MultiTask.Create())
			{
				foreach (KeyValuePair<int, IBattleRecordHandler> e in self.Handlers)
				{
					e.Value.Save(task);
				}

				await task.Run();
			}
		}

		public static async ETTask Clear(this BattleRecordComponent self)
		{
			using (MultiTask task = MultiTask.Create())
			{
				foreach (KeyValuePair<int, IBattleRecordHandler> e in self.Handlers)
				{
					e.Value.Clear(task);
				}

				await task.Run();
			}
		}

		public static IBattleRecordHandler Get(this BattleRecordComponent self, int type)
		{
			// An unknown type gives null; the Record methods call Insert on this result with no
			// null check, so they need a handler registered for that type.
			if (self.Handlers.TryGetValue(type, out IBattleRecordHandler value)) return value;
			return null;
		}

		public static IBattleRecordHandler Get(this BattleRecordComponent self, BattleType type)
		{
			return self.Get((int)type);
		}

		public static BattleRecords GetRecords(this BattleRecordComponent self, string type, bool addIfNotExist = false)
		{

			// When addIfNotExist is false, a missing type returns null and nothing is added.
			if (!self.Records.TryGetValue(type, out BattleRecords value))
			{
				if (addIfNotExist)
				{
					value = new BattleRecords();
					self.Records.Add(type, value);
				}
            }
            return value;
		}

		public static void RecordNormal(this BattleRecordComponent self, Player player, int chapter, int level, DData data, long power)
		{
			// Chapter and level are combined into a single group id by
			// BattleRecordGroup.GetNormal.
			self.Record(BattleType.Normal, player, BattleRecordGroup.GetNormal(chapter, level), data, power);
		}

		public static void RecordTower(this BattleRecordComponent self, Player player, int level, DData data, long power)
		{
			// The tower level itself is used as the group.
			self.Record(BattleType.Tower, player, level, data, power);
		}

		public static void RecordRaceTower(this BattleRecordComponent self, Player player, int race, int level, DData data, long power)
		{
			self.Record(BattleType.RaceTower, player, BattleRecordGroup.GetRaceTower(race, level), data, power);
		}
		public static void RecordTrialTowerTower(this BattleRecordComponent self, Player player, int level, DData data, long power, BattleType type)
		{
			self.Record(type, player, level, data, power);
		}
		public static void Record(this BattleRecordComponent self, BattleType type, Player player, int group, DData data, long power)
		{
			self.Get(type).Insert(player.Guid, group, data, power);
		}

		/// <summary>
		/// These string-guid variants use group 0 and, except for ZoneDestinyArena, power 0; they
		/// return whatever the handler's Insert returns.
		/// </summary>
		public static string RecordLadder(this BattleRecordComponent self, string guid, DData data)
		{
			return self.Record(BattleType.Ladder, guid, 0, data, 0);
		}

		public static string RecordLegionBoss(this BattleRecordComponent self, string guid, DData data)
		{
			return self.Record(BattleType.LegionBoss, guid, 0, data, 0);
		}

        public static string RecordLegionWar(this BattleRecordComponent self, string guid, DData data)
        {
            return self.Record(BattleType.LegionWar, guid, 0, data, 0);
        }

        public static string RecordCastlePeak(this BattleRecordComponent self, string guid, DData data)
		{
			return self.Record(BattleType.CastlePeak, guid, 0, data, 0);
		}
        public static string RecordZoneDan(this BattleRecordComponent self, string guid, DData data)
        {
            return self.Record(BattleType.ZoneDan, guid, 0, data, 0);
        }
        public static string RecordCastleTrainCamp(this BattleRecordComponent self, string guid, DData data)
        {
            return self.Record(BattleType.CastleTrainCamp, guid, 0, data, 0);
        }

        public static string RecordGodRegion(this BattleRecordComponent self, string guid, DData data)
        {
            return self.Record(BattleType.GodRegion, guid, 0, data, 0);
        }

		public static string RecordRallyMatch(this BattleRecordComponent self, string guid, DData data)
		{
			return self.Record(BattleType.RallyMatch, guid, 0, data, 0);
		}

		public static string RecordAreaGodFall(this BattleRecordComponent self, string guid, DData data)
		{
			return self.Record(BattleType.GodFall, guid, 0, data, 0);
		}

		public static string RecordZoneCup(this BattleRecordComponent self, string guid, DData data)
		{
			return self.Record(BattleType.ZoneCup, guid, 0, data, 0);
		}

		public static string RecordZoneDestinyArena(this BattleRecordComponent self, string guid, DData data, long power)
		{
			return self.Record(BattleType.ZoneDestinyArena, guid, 0, data, power);
		}

		public static string Record(this BattleRecordComponent self, BattleType type, string guid, int group, DData data, long power = 0)
		{
			return self.Get(type).Insert(guid, group, data, power);
		}

		/// <summary>
		/// When the list is full, the last entry is evicted if byPower is set; otherwise the oldest
		/// is evicted. Example with capacity 3 and [a,b,c], not byPower: a goes, d is appended,
		/// giving [b,c,d].
		/// </summary>
		public static void Insert(this BattleRecords self, int group, string id, string guid, long power, long time, int capacity, bool byPower = false)
		{
			BattleRecord record = BattleRecord.Create(id, guid, time, power);
			if (!self.Datas.TryGetValue(group, out List<BattleRecord> list))
			{
				list = new List<BattleRecord>(capacity);
				self.Datas.Add(group, list);
			}

			// Evicting before Add keeps the count at capacity, provided the list did not already
			// exceed it; Restore caps lists on load.
			if (list.Count >= capacity)
			{
				if (byPower)
				{
					list.RemoveAt(list.Count - 1);
				}
				else
				{
					list.RemoveAt(0);
				}
			}

			list.Add(record);

			if (byPower)
			{
				// With byPower the list is re-sorted by Power after every insert, so the end entry
				// is the one that gets evicted and the one CheckInsert compares against.
				SortHelper.SortQ(list, v => (ulong)v.Power, true);
			}

			// Marks the group so GetForSave includes it.
			self.Dirties.Add(group);
		}

		public static bool CheckInsert(this BattleRecords self, int group, long power, int capacity)
		{
			// Example with capacity 2 and a full list whose end entry has power 5000: power 4000
			// returns true, 5000 returns false.
			if (!self.Datas.TryGetValue(group, out List<BattleRecord> list) || list.Count < capacity)
			{
				return true;
			}
			else
			{
				return power < list[list.Count - 1].Power;
			}
		}

		/// <summary>
		/// Keys must parse as int groups and values must be DData[]; each list stops at capacity.
		/// Any exception ends the loop and logs the data, and groups added before it remain.
		/// </summary>
		public static void Restore(this BattleRecords self, DData data, int capacity)
		{
			if (data != null)
			{
				try
				{
					foreach (KeyValuePair<string, object> kv in data)
					{
						int group = int.Parse(kv.Key);
						DData[] records = kv.Value as DData[];
						List<BattleRecord> list = new List<BattleRecord>(capacity);
						foreach (DData record in records)
						{
							list.Add(BattleRecord.Restore(record));
							if (list.Count >= capacity) break;
						}

						self.Datas.Add(group, list);
					}
				}
				catch (Exception)
				{
					Log.Error(data.ToString());
				}
			}
		}

		public static void Clear(this BattleRecords self)
		{
			self.Datas.Clear();
			self.Dirties.Clear();
		}

		public static void Remove(this BattleRecords self, string guid, Dictionary<int, string> removed)
		{
			foreach (KeyValuePair<int, List<BattleRecord>> kv in self.Datas)
			{
				List<BattleRecord> list = kv.Value;
				// Iterating backwards lets RemoveAt run without skipping entries; if a guid
				// appears twice in one group, removed keeps the id found last, at the lower index.
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (list[i].Guid == guid)
					{
						string removedId = list[i].ID;
						list.RemoveAt(i);
						self.Dirties.Add(kv.Key);
						removed[kv.Key] = removedId;
					}
				}
			}
		}

		public static DData GetForSave(this BattleRecords self)
		{
			// Only dirty groups are exported, keyed by group.ToString() to match the int.Parse in
			// Restore; Dirties is not cleared here, and null means nothing changed.
			if (self.Dirties.Count > 0)
			{
				DData data = new DData();

				foreach (int group in self.Dirties)
				{
					List<BattleRecord> list = self.Datas[group];
					List<DData> saved = new List<DData>(list.Count);
					foreach (BattleRecord l in list)
					{
						saved.Add(l.Export());
					}

					data.Set(group.ToString(), saved);
				}

				return data;
			}

			return null;
		}

		public static List<DData> ExportToClient(this BattleRecords self, int group)
		{
			// An unknown group gives null rather than an empty list.
			if (!self.Datas.TryGetValue(group, out List<BattleRecord> list))
			{
				return null;
			}
			else
			{
				List<DData> result = new List<DData>(list.Count);
				foreach (BattleRecord record in list)
				{
					result.Add(record.ExportToClient());
				}

				return result;
			}
		}

		public static DData ExportToClient(this BattleRecord self)
		{
            // The first export is cached in Client; later calls refresh only icon, name and frame,
            // so id, guid, time and power stay as first exported, and every caller gets the same
            // instance.
            if (self.Client != null)
            {
                self.Client.Set("icon", FigureComponentSystem.GetIcon(SingleComponent<FigureComponent>.Instance, self.Guid));
                self.Client.Set("name", FigureComponentSystem.GetName(SingleComponent<FigureComponent>.Instance, self.Guid));
                self.Client.Set("frame", FigureComponentSystem.GetFrame(SingleComponent<FigureComponent>.Instance, self.Guid));
                return self.Client;
            }
            // The capacity of 7 matches the seven keys set below.
            DData data = new DData(7);
			data.Set("id", self.ID);
			data.Set("guid", self.Guid);
			data.Set("time", self.Time);
			data.Set("power", self.Power);
			data.Set("icon", FigureComponentSystem.GetIcon(SingleComponent<FigureComponent>.Instance, self.Guid));
			data.Set("name", FigureComponentSystem.GetName(SingleComponent<FigureComponent>.Instance, self.Guid));
			data.Set("frame", FigureComponentSystem.GetFrame(SingleComponent<FigureComponent>.Instance, self.Guid));
            self.Client = data;

            return data;
		}

		public static async ETTask<DData> CMD_LOAD_BATTLE_RECORD(this BattleRecordComponent self, DData args)
		{
			// A missing type defaults to 0, which returns the common error unless a handler is
			// registered for 0.
			IBattleRecordHandler handler = self.Get(args.QueryInt("type", 0));
			if (handler == null) return ResponseUtil.CommonError("");
			return handler.LoadRecords(args.QueryInt("group", 0));
		}

        public static async ETTask<DData> CMD_QUERY_BATTLE_RECORD(this BattleRecordComponent self, Player player, DData args)
		{
			IBattleRecordHandler handler = self.Get(args.QueryInt("type", 0));
			if (handler == null) return ResponseUtil.CommonError("");

			long owner = args.QueryLong("group", 0);
			// A group of 0 falls back to the player's ActorId and is written back into args so a
			// forwarded request carries it.
			if (owner == 0)
			{
				owner = player.ActorId;
				args.Set("group", owner);
			}

            string id = args.QueryString("id");
            // When the app id encoded in the record id differs from this app, the request goes to
            // the owning app as a G2G query and its reply is returned as is.
            if (App.AppId != RadixHelper.AppId(id))
            {
                return await Api.Zone.SendDist(id, (ushort)MessageId.CMD_G2G_QUERY_BATTLE_RECORD, args);
            }

            // The raw log bytes are returned under the key "b".
            byte[] log = await handler.QueryAsync(owner, id, args.QueryBoolean("power", false));
			return new DData("b", log);
		}

		public static async ETTask<DData> CMD_G2G_QUERY_BATTLE_LOG(this BattleRecordComponent self, DData args)
		{
			IBattleRecordHandler handler = self.Get(args.QueryInt("type", 0));
			if (handler == null) return ResponseUtil.CommonError("");
			// Unlike the player-facing query, this G2G entry uses group and id exactly as
			// received, with no owner fallback and no further forwarding.
			byte[] log = await handler.QueryAsync(args.QueryLong("group", 0), args.QueryString("id", null), args.QueryBoolean("power", false));
			return new DData("b", log);
		}
	}
}
