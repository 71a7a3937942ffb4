/*
 * Stores a role's maze run under "maze". It covers the seed and refresh time, the position as
 * chapter, storey and node, and sub-records for enemy, player, unit, reward, non-battle and death
 * data. It also holds int lists for remains and equipment quality, plus assorted counters.
 * Properties map one-to-one onto keys "p1" to "p27": sub-records go through GetData and lists
 * through GetIntList with the generic Set. Bonus flags live in one static BitFlagValue32, set by
 * index and cleared together by ClearBoxRecord.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class MazeInfo : IRoleObject
    {
		/// <summary>
		/// Public constant for callers; nothing in this class reads it.
		/// </summary>
		public const int SEASONTIME = 172800;

		private static readonly BitFlagValue32 s_BonusFlags = new BitFlagValue32("0a", 1);

        public override string DataKey
        {
            get { return "maze"; }
        }

		//迷宫随机数
        public long RandomSeed
        {
            get { return GetLong("p1", 0); }
            set { SetLong("p1", value); }
        }
		//迷宫刷新时间
		public int RefreshTime
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}
		//挑战次数
		public int BeatCount
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}
		//最高战力值
		public long MaxPower
		{
			get { return GetLong("p4", 0); }
			set { SetLong("p4", value); }
		}
		//当前大关
		public int InChapter
		{
			// InChapter, InStorey and InNode all default to 0, so a fresh record reads as position
			// 0, 0, 0.
			get { return GetInt("p5", 0); }
			set { SetInt("p5", value); }
		}
		//当前层数
		public int InStorey
		{
			get { return GetInt("p6", 0); }
			set { SetInt("p6", value); }
		}
		//当前节点
		public int InNode
		{
			get { return GetInt("p7", 0); }
			set { SetInt("p7", value); }
		}
		//敌人数据
		public DData EnemyData
		{
			get { return GetData("p8"); }
			set { SetData("p8", value); }
		}
		//玩家数据
		public DData PlayerData
		{
			get { return GetData("p9"); }
			set { Set("p9", value); }
		}
		//战斗结果
		public bool IsWin
		{
			get { return GetBoolean("p10", false); }
			set { SetBoolean("p10", value); }
		}
		//辉子恢复
		public List<int> Remains
		{
			// List getters take no fallback; what an unset key yields depends on GetIntList.
			get { return GetIntList("p11"); }
			set { Set("p11", value); }
		}
		//赢辉子恢复
		public List<int> WinCureRemains
		{
			get { return GetIntList("p12"); }
			set { Set("p12", value); }
		}
		//酒馆等级
		public int PubLevel
		{
			get { return GetInt("p13", 0); }
			set { SetInt("p13", value); }
		}
		//神器忍耐度
		public int PubQulity
		{
			get { return GetInt("p14", 0); }
			set { SetInt("p14", value); }
		}
		//装备品质
		public List<int> EquipQulity
		{
			get { return GetIntList("p15"); }
			set { Set("p15", value); }
		}
		//圣物等级
		public int HolyItemLv
		{
			get { return GetInt("p16", 0); }
			set { SetInt("p16", value); }
		}
		//遇到战概率
		public int BattleProb
		{
			get { return GetInt("p17", 0); }
			set { SetInt("p17", value); }
		}
		//宝箱次数
		public int BoxCount
		{
			get { return GetInt("p18", 0); }
			set { SetInt("p18", value); }
		}
		public DData UnitData
		{
			get { return GetData("p19"); }
			set { Set("p19", value); }
		}
		public string BaseTeamIndex
		{
			// String on "p20", null when unset.
			get { return GetString("p20", null); }
			set { SetString("p20", value); }
		}
		//战斗次数1
		public int BattleCount1
		{
			get { return GetInt("p21", 0); }
			set { SetInt("p21", value); }
		}
		//战斗次数2
		public int BattleCount2
		{
			get { return GetInt("p22", 0); }
			set { SetInt("p22", value); }
		}
		//最终奖励
		public DData RewardData
		{
			get { return GetData("p23"); }
			set { Set("p23", value); }
		}
		//BUFF次数
		public int BattleBuffCount
		{
			get { return GetInt("p24", 0); }
			set { SetInt("p24", value); }
		}
		//非战斗数据
		public DData NoBattleData
		{
			get { return GetData("p25"); }
			set { Set("p25", value); }
		}
		//觉醒等级
		public int PubAwakenLevel
		{
			get { return GetInt("p26", 0); }
			set { SetInt("p26", value); }
		}






		public DData DieData
		{
			get { return GetData("p27"); }
			set { Set("p27", value); }
		}






		public void SetBonusFlags(int index)
		{
			// Only sets bits to true; ClearBoxRecord is the way to clear them.
			s_BonusFlags.Set(this, index, true);
		}

		public bool GetBonusFlags(int index)
		{
			return s_BonusFlags.Check(this, index);
		}

		public void ClearBoxRecord()
		{
			// Calls Reset with 1, 2 and 3 in turn on the bonus flags and leaves every other maze
			// key as it was.
			s_BonusFlags.Reset(this, 1);
			s_BonusFlags.Reset(this, 2);
			s_BonusFlags.Reset(this, 3);
		}

		public MazeInfo(DDomain domain, DData db) : base(domain, db, true, true) { }
    }
}
