namespace ETModel
{
	public class ThemeBossData : ThemeModuleData
	{
		/// <summary>
		/// 是否激活
		/// </summary>
		public override bool IsActive => ServerTime > 0;

		/// <summary>
		/// 服务器运行时间（常在）
		/// </summary>
		public long ServerTime
		{
			get => GetLong("time");
			// CompareSet writes through a compare-and-set path keyed by "time"; the other
			// properties use "step", "damage" and "target" in the same way.
			set => CompareSetLong("time", value);
		}

		/// <summary>
		/// 当前阶段
		/// </summary>
		public int Stage
		{
			get => GetInt("step");
			set => CompareSetInt("step", value);
		}

		/// <summary>
		/// 当前伤害
		/// </summary>
		public long Damage
		{
			get => GetLong("damage");
			set => CompareSetLong("damage", value);
		}

		/// <summary>
		/// 目标伤害值
		/// </summary>
		public long TargetDamage
		{
			get => GetLong("target");
			set => CompareSetLong("target", value);
		}

		public ThemeBossData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}
	}
}/// namespace ETModel
