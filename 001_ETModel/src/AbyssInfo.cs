/*
 * Stores one role's abyss state as typed properties over keyed values. Each getter reads a fixed
 * key with a default, such as 0, null or false, or whatever GetIntList, GetByteList or GetData
 * return. Each setter writes the same key back. The constructor passes two true flags to
 * IRoleObject and OnCreated adds nothing, so all behaviour beyond key access comes from the base
 * class. Each of the three team slots pairs a DData block with an index string, and GetTeamIndex
 * picks the index string by slot number.
 */
using System.Collections.Generic;
 

namespace ETModel
{
	/// <summary>
	/// 深渊及深渊够金币
	/// </summary>
	public class AbyssInfo : IRoleObject
	{
        #region 固定内容

        /// <summary>
        /// Shared by every AbyssInfo; StarBoxValue and LevelBoxValue differ only in their encode
        /// string, with the same length of 1.
        /// </summary>
        public static readonly FragmentValue StarBoxValue =
            new FragmentValue(encode: "0a", length: 1);

        public static readonly FragmentValue LevelBoxValue =
            new FragmentValue(encode: "0b", length: 1);

        public override string DataKey => "abyss";
		#endregion

		#region 可配置项

		/// <summary>
		/// 你的玩家战力
		/// </summary>
		public long Power
        {
            get
            {
                return GetLong("power", 0);
            }
            set
            {
                SetLong("power", value);
            }
        }

		/// <summary>
		/// 缓存玩家战力的队伍
		/// </summary>
		public string PowerTeamIndex
		{
			// The team index cached with Power has its own "teamIndex" key, separate from the
			// three per-slot keys below.
			get { return GetString("teamIndex", null); }
			set { SetString("teamIndex", value); }
		}

		/// <summary>
		///你盘面的等级(响应服务器改成等级返回给服务器)//金币和宝石另开关卡
		/// </summary>
		public int Level
        {
            get
            {
                return GetInt("level", 0);
            }
            set
            {
                SetInt("level", value);
            }
        }

		/// <summary>
		/// Stored under "blevel", apart from Level's "level"; both default to 0.
		/// </summary>
		public int LoadLevel
		{
			get
			{
				return GetInt("blevel", 0);
			}
			set
			{
				SetInt("blevel", value);
			}
		}

		/// <summary>
		///你已获得的奇遇点数
		/// </summary>
		public long Score
        {
            get
            {
                return GetLong("score", 0);
            }
            set
            {
                SetLong("score", value);
            }
        }

		/// <summary>
		/// 额外的追加分数
		/// </summary>
		public long ExtraScore
		{
			get { return GetLong("extra", 0); }
			set { SetLong("extra", value); }
		}

		/// <summary>
		/// 第一套组合数据
		/// </summary>
		public DData Team1 {
			// Team1 to Team3 hold whole DData blocks; what GetData returns for a missing key is
			// decided by the base class.
			get { return GetData("team1"); }
			set { SetData("team1", value); }
		}

		/// <summary>
		/// 第二套组合数据
		/// </summary>
		public DData Team2
		{
			get { return GetData("team2"); }
			set { SetData("team2", value); }
		}

		/// <summary>
		/// 第三套组合数据
		/// </summary>
		public DData Team3
		{
			get { return GetData("team3"); }
			set { SetData("team3", value); }
		}

		/// <summary>
		/// Index strings for the three team slots, read by GetTeamIndex; an unset slot returns
		/// null.
		/// </summary>
		public string TeamIndex1
		{
			get { return GetString("teamIndex1", null); }
			set { SetString("teamIndex1", value); }
		}

		public string TeamIndex2
		{
			get { return GetString("teamIndex2", null); }
			set { SetString("teamIndex2", value); }
		}

		public string TeamIndex3
		{
			get { return GetString("teamIndex3", null); }
			set { SetString("teamIndex3", value); }
		}

		/// <summary>
		/// 当前用掉的次数
		/// </summary>
		public int ChallengeTimes
		{
			get { return GetInt("p1", 0); }
			set { SetInt("p1", value); }
		}

		/// <summary>
		/// 当前刷新次数
		/// </summary>
		public int RefreshTimes
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}

		/// <summary>
		/// 随机宠物英雄组的id
		/// </summary>
		public long RandomId
		{
			get { return GetLong("p4", 0); }
			set { SetLong("p4", value); }
		}

		/// <summary>
		/// 重置次数
		/// </summary>
		public int ResetTimes
		{
			get { return GetInt("p5", 0); }
			set { SetInt("p5", value); }
		}

		/// <summary>
		/// 当前诸神概率
		/// </summary>
		public int Star
		{
			get { return GetInt("p6", 0); }
			set { SetInt("p6", value); }
		}

		/// <summary>
		/// 默认三个属性
		/// </summary>
		public List<int> AttrList
		{
			get { return GetIntList("p7"); }
			set { Set("p7", value); }
		}

		public List<int> SpellList
		{
			get { return GetIntList("p8"); }
			set { Set("p8", value); }
		}

		public int Spell
		{
			get { return GetInt("p9", 0); }
			set { SetInt("p9", value); }
		}

		public int SpellCount
		{
			get { return GetInt("p10", 0); }
			set { SetInt("p10", value); }
		}

		/// <summary>
		/// 是否施法
		/// </summary>
		public bool IsSpell
		{
			get { return GetBoolean("p11", false); }
			set { SetBoolean("p11", value); }
		}

		/// <summary>
		/// 玩家选择
		/// </summary>
		public List<int> SelectList
		{
			get { return GetIntList("p12"); }
			set { Set("p12", value); }
		}
		/// <summary>
		/// A byte list under p13, read with GetByteList instead of the int list helpers used for
		/// p7, p8 and p12.
		/// </summary>
		public List<byte> LevelBoxList
		{
			get { return GetByteList("p13"); }
			set { Set("p13", value); }
		}

		/// <summary>
		/// 你盘面累积分数
		/// </summary>
		public long BattleScore
		{
			get { return GetLong("p14", 0); }
			set { SetLong("p14", value); }
		}
    
		#endregion

		/// <summary>
		/// The two true arguments go to IRoleObject unchanged; the base class decides what they
		/// control.
		/// </summary>
		public AbyssInfo(DDomain domain, DData db)
			: base(domain, db, true, true)
		{
		}

		protected override void OnCreated()
		{
		}

		/// <summary>
		/// Maps slot 1, 2 or 3 to TeamIndex1, TeamIndex2 or TeamIndex3; any other number, including
		/// 0 or a negative one, returns null, and so does a slot that was never set.
		/// </summary>
		public string GetTeamIndex(int no)
		{
			if (no == 1)
			{
				return TeamIndex1;
			}
			if (no == 2)
			{
				return TeamIndex2;
			}
			if (no == 3)
			{
				return TeamIndex3;
			}
			return null;
		}
	}
}
