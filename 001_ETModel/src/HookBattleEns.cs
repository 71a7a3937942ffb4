/*
 * Role entity for one idle (hook) battle record, whose battle type is parsed from the index in
 * OnCreated. Times, level, state and flag are read and written through short stored keys, and
 * bonus, team and extra data are kept as nested DData. The three constants are the values that
 * IsFinish compares against.
 */
using System;


namespace ETModel
{
	public class HookBattleEns : IRoleEntity
	{
		// 战斗查看
		public const int Created = 1;
		// 正在挂机
		public const int Hooking = 2;
		// 挂机结束
		public const int Finished = 3;
		public int Type { get; private set; }
		public int CacheReslut { get; private set; }


		public int BeginTime 
		{
			get { return GetInt("bt", 0); }
			set { this.SetInt("bt", value); }
		}

		public int EndTime
		{
			get { return GetInt("et", 0); }
			set { this.SetInt("et", value); }
		}

		public int Level
		{
			get { return GetInt("lv", 0); }
			set { this.SetInt("lv", value); }
		}

		public DData Bonus
		{
			get { return GetData("bs"); }
			set { this.SetData("bs", value); }
		}

		public DData Team
		{
			get { return GetData("tm"); }
			set { this.SetData("tm", value); }
		}

		public DData OtherData
		{
			get { return GetData("odt"); }
			set { this.SetData("odt", value); }
		}
		public int State
		{
			get { return GetInt("st", 0); }
			set { this.SetInt("st", value); }
		}
		public int Flag
		{
			get { return GetInt("fg", 0); }
			set { this.SetInt("fg", value); }
		}

		/// <summary>
		/// True only when Flag equals Finished (3); State is not consulted.
		/// </summary>
		public bool IsFinish
		{
			get { return Flag == HookBattleEns.Finished; }
		}

		public static HookBattleEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new HookBattleEns(container, index, db, isDirty);
		}

		public HookBattleEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}
		/// <summary>
		/// int.Parse throws on a non-numeric index, so a bad battle type fails here instead of
		/// producing type 0.
		/// </summary>
		protected override void OnCreated()
		{
			// index表示战斗类型
			Type = int.Parse(Index);
		}
	}
}
