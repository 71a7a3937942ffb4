using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class RelicLevelConfigCategory : ACategory<RelicLevelConfig>
	{
		public static RelicLevelConfigCategory Instance;

		private readonly Dictionary<long, RelicLevelConfig> m_Levels = new Dictionary<long, RelicLevelConfig>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			m_Levels.Clear();
			foreach (RelicLevelConfig config in dict.Values)
			{
				m_Levels[((long)config.ClassId << 32) | (uint)config.Level] = config;
			}
		}

		/// <summary>
		/// The relic's row at that level, or null past its last level.
		/// </summary>
		public RelicLevelConfig GetConfig(int classId, int level)
		{
			return m_Levels.TryGetValue(((long)classId << 32) | (uint)level, out RelicLevelConfig config) ? config : null;
		}
	}

	/// <summary>
	/// One level of a relic: the cost to reach it, its energy (one per Period seconds, up to
	/// Capacity), and the uses it offers, each an IntArgs entry with its energy Consume and its
	/// SubIntArgs amount at the same index.
	/// </summary>
	public class RelicLevelConfig : IConfig
	{
		protected int m_ClassId;
		protected int m_Level;
		protected int m_Cost;
		protected int m_Period;
		protected int m_Capacity;
		protected int[] m_Consume;
		protected int[] m_IntArgs;
		protected int[] m_SubIntArgs;
		protected int m_Args1;

		public int ClassId { get { Initialize(); return m_ClassId; } protected set { m_ClassId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }
		public int Period { get { Initialize(); return m_Period; } protected set { m_Period = value; } }
		public int Capacity { get { Initialize(); return m_Capacity; } protected set { m_Capacity = value; } }
		public int[] IntArgs { get { Initialize(); return m_IntArgs; } protected set { m_IntArgs = value; } }
		// 抽奖券保底：每 Args1 次内随机一次额外奖励，0 为无
		public int Args1 { get { Initialize(); return m_Args1; } protected set { m_Args1 = value; } }

		public int GetConsume(int index)
		{
			Initialize();
			return m_Consume[index];
		}

		public int GetIntArg(int index)
		{
			return IntArgs[index];
		}

		public int GetSubIntArg(int index)
		{
			Initialize();
			return m_SubIntArgs[index];
		}

		/// <summary>
		/// The index of the value in IntArgs, or -1.
		/// </summary>
		public int IntArgIndex(int arg)
		{
			return Array.IndexOf(IntArgs, arg);
		}

		public bool HasIntArg(int arg)
		{
			return IntArgIndex(arg) >= 0;
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.ClassId = this.QueryInt("ClassId");
			this.Level = this.QueryInt("Level");
			this.Cost = this.QueryInt("Cost");
			this.Period = this.QueryInt("Period");
			this.Capacity = this.QueryInt("Capacity");
			this.m_Consume = this.QueryIntArrayS("Consume");
			this.IntArgs = this.QueryIntArrayS("IntArgs");
			this.m_SubIntArgs = this.QueryIntArrayS("SubIntArgs");
			this.Args1 = this.QueryInt("Args1");
			return base.Initialize();
		}
	}
}
