/*
 * Keeps one T for each activity period, keyed by id and start time; id 5 starting at 1000 gives
 * "5_1000". Start makes or reuses a period's entry and marks it as the one running for that id.
 * Stop drops only that mark. Read and Export move every period to and from storage.
 */
using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 天域主题模块：每期活动一条 T，键为 "ID_开始时间"
	/// </summary>
	public abstract class ZoneThemeModule<T> : ThemeModule, IZoneThemeModule where T : ThemeModuleData
	{
		/// <summary>
		/// Holds every period, including stopped ones, so Get and Export still reach them.
		/// </summary>
		private readonly Dictionary<string, T> m_Values = new Dictionary<string, T>();
		private readonly Dictionary<int, T> m_Working = new Dictionary<int, T>();

		protected abstract T Create(string key, DData data, bool markAsDirty);

		private static string Key(int id, long startTime) => $"{id}_{startTime}";

		public T GetValue(int id, long startTime)
		{
			return m_Values.TryGetValue(Key(id, startTime), out T value) ? value : null;
		}

		/// <summary>
		/// 进行中的数据，活动未开始时为 null
		/// </summary>
		public T GetWorking(int id)
		{
			return m_Working.TryGetValue(id, out T value) ? value : null;
		}

		public override ThemeModuleData Get(int id, long startTime) => GetValue(id, startTime);

		public override void Start(int id, long startTime)
		{
			string key = Key(id, startTime);
			if (!m_Values.TryGetValue(key, out T value))
			{
				// A new period starts empty and marked dirty, so the next Export writes it.
				value = Create(key, new DData(), true);
				m_Values.Add(key, value);
			}
			// The indexer replaces any earlier running period of the same id.
			m_Working[id] = value;
		}

		public override void Stop(int id)
		{
			m_Working.Remove(id);
		}

		public override void Clear()
		{
			foreach (T value in m_Values.Values)
			{
				value.Clear();
			}
		}

		public override ETTask Read(DData data)
		{
			foreach (var pair in data)
			{
				// Entries that are not DData are skipped. Loaded entries are not dirty, and a key
				// already held is replaced.
				if (pair.Value is DData value)
				{
					m_Values[pair.Key] = Create(pair.Key, value, false);
				}
			}
			return ETTask.CompletedTask;
		}

		protected override DData Export(bool all)
		{
			// If all is set, or any period is dirty, every period is written and its dirty flag
			// cleared; otherwise the result is null.
			bool dirty = all;
			foreach (T value in m_Values.Values)
			{
				dirty |= value.IsDirty;
			}
			if (!dirty)
				return null;

			DData data = new DData(m_Values.Count);
			foreach (var pair in m_Values)
			{
				data[pair.Key] = pair.Value.Export();
				pair.Value.ClearDirty();
			}
			return data;
		}
	}
}
