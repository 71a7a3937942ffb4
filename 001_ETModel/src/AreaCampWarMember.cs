/*
 * Holds a camp-war member's record in the entity's data, one short key (p1 to p29) per property,
 * and uses the entity index as Guid. Every setter goes through a CompareSet* helper for its type.
 * Stored records are read back by these same keys, so a key must not be renamed or reused by
 * another property. The getters are read by AreaCampWarMemberContainer, which groups members by
 * FactionId and Dist and orders each faction by No.
 */
namespace ETModel
{
	public class AreaCampWarMember : AGameplayEntity
	{
		/// <summary>
		/// The entity index is the member's identity; the container also uses it as the query key
		/// and as the sort tie-breaker.
		/// </summary>
		public string Guid => m_Index;

		// 分组所需

		public int Dist
		{
			get => GetInt("p1");
			// The container adds a member to its Dist indexes only when Dist is greater than 0.
			set => CompareSetInt("p1", value);
		}

		// 列表及战斗所需数据如下

		public string Name
		{
			get => GetString("p2");
			set => CompareSetString("p2", value);
		}

		public int Level
		{
			get => GetInt("p3");
			set => CompareSetInt("p3", value);
		}

		public int Icon
		{
			get => GetInt("p4");
			set => CompareSetInt("p4", value);
		}

		public int Frame
		{
			get => GetInt("p5");
			set => CompareSetInt("p5", value);
		}

		public long Power
		{
			get => GetLong("p6");
			set => CompareSetLong("p6", value);
		}

		public int FactionId
		{
			get => GetInt("p7");
			// The container groups a member by faction only when FactionId is greater than 0.
			set => CompareSetInt("p7", value);
		}

		public int No
		{
			get => GetInt("p8");
			// No is the main sort key in each faction's member list. Ties are broken by ordinal
			// Guid comparison.
			set => CompareSetInt("p8", value);
		}

		public int Post
		{
			get => GetInt("p9");
			set => CompareSetInt("p9", value);
		}

		// 申请、防守及战报所需数据如下

		public int CityId
		{
			get => GetInt("p10");
			set => CompareSetInt("p10", value);
		}

		public int LocationType
		{
			get => GetInt("p11");
			set => CompareSetInt("p11", value);
		}

		public int DefenseLayer
		{
			get => GetInt("p12");
			set => CompareSetInt("p12", value);
		}

		// 使用令牌相关数据

		public int AttackToken
		{
			// NewMember sets this key and p14 at creation; the other keys are not written then.
			get => GetInt("p13");
			set => CompareSetInt("p13", value);
		}

		public int MoveToken
		{
			get => GetInt("p14");
			set => CompareSetInt("p14", value);
		}

		public bool AllowDispatch
		{
			get => GetBoolean("p15");
			set => CompareSetBoolean("p15", value);
		}

		public bool AllowOnlineDispatch
		{
			get => GetBoolean("p16");
			set => CompareSetBoolean("p16", value);
		}

		// 战目击杀信息
		public int KillCount
		{
			get => GetInt("p17");
			set => CompareSetInt("p17", value);
		}

		// 战目伤害信息
		public long Damage
		{
			get => GetLong("p18");
			set => CompareSetLong("p18", value);
		}

		// 战目占领信息
		public int OccupyCount
		{
			get => GetInt("p19");
			set => CompareSetInt("p19", value);
		}

		// 荣耀主动领取累计数
		public int ClaimedHonor
		{
			get => GetInt("p20");
			set => CompareSetInt("p20", value);
		}

		// 候选人类型:0无,1为成员,2为攻坚军
		public int CandidateType
		{
			get => GetInt("p21");
			set => CompareSetInt("p21", value);
		}

		// 候选人文字
		public string CandidateText
		{
			get => GetString("p22");
			set => CompareSetString("p22", value);
		}

		// 历史总攻击次数
		public int AttackCount
		{
			get => GetInt("p23");
			set => CompareSetInt("p23", value);
		}

		// 当日攻击次数
		public int TodayAttackCount
		{
			get => GetInt("p24");
			set => CompareSetInt("p24", value);
		}

		// 攻击日期
		public int AttackCountDay
		{
			get => GetInt("p25");
			set => CompareSetInt("p25", value);
		}

		// 投票序号
		public int VoteNo
		{
			get => GetInt("p26");
			set => CompareSetInt("p26", value);
		}

		// 付费攻击令牌
		public int PaidAttackToken
		{
			get => GetInt("p27");
			set => CompareSetInt("p27", value);
		}

		// 付费调动令牌
		public int PaidMoveToken
		{
			get => GetInt("p28");
			set => CompareSetInt("p28", value);
		}

		// 本周期已领取的冠军拍卖分红总额(阵营币)
		public long ClaimedAuctionDividend
		{
			get => GetLong("p29");
			set => CompareSetLong("p29", value);
		}

		/// <summary>
		/// Free and paid tokens add up; for example, AttackToken 3 and PaidAttackToken 2 give 5.
		/// Neither total is stored.
		/// </summary>
		public int TotalAttackToken => AttackToken + PaidAttackToken;
		/// <summary>
		/// Works the same way as TotalAttackToken, with MoveToken and PaidMoveToken.
		/// </summary>
		public int TotalMoveToken => MoveToken + PaidMoveToken;

		public AreaCampWarMember(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty) { }
	}
}
