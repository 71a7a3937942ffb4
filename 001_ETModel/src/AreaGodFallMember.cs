namespace ETModel
{
	public class AreaGodFallMember : AGameplayEntity
	{
		public string       Guid  => m_Index;
		public int          JoinState { get => GetInt("p1");     set => SetInt("p1", value); }
		public int          Score { get => GetInt("p2");          set => SetInt("p2", value); }
		public long         Power { get => GetLong("p3");          set => SetLong("p3", value); }
		public int          Time  { get => GetInt("p4");          set => SetInt("p4", value); }
		public DData        Team1 { get => GetData("p5");        set => SetData("p5", value); }
		public DData        Team2 { get => GetData("p6");       set => SetData("p6", value); }
		public DData        Team3 { get => GetData("p7");       set => SetData("p7", value); }
		/// <summary>
		/// AreaGodFallMemberContainer.RefreshMembers with init set empties this and the other two
		/// enemy records, or creates them if missing.
		/// </summary>
		public DData        Enemy1 { get => GetData("p8");    set => SetData("p8", value); } // 记录敌人
		public DData        Enemy2 { get => GetData("p9");    set => SetData("p9", value); }
		public int          WinStreak { get => GetInt("p10");  set => SetInt("p10", value); }  // 连胜次数
		public int          LoseStreak  { get => GetInt("p11");   set => SetInt("p11", value); }  // 连败次数
		public int          RankMajor  { get => GetInt("p12");   set => SetInt("p12", value); }  // 评级 S、A、B、C、D
		public int          RankMinor  { get => GetInt("p13");   set => SetInt("p13", value); }  // 就是上面那个子类 1、2、3、4、5
		public int          PrevRankMajor  { get => GetInt("p14");   set => SetInt("p14", value); }  // 上一场评级
		// 新增阵容 直接追加，用于兼容旧数据
		public DData        Team4 { get => GetData("p18");       set => SetData("p18", value); }
		public DData        Team5 { get => GetData("p19");       set => SetData("p19", value); }
		public DData        Enemy3 { get => GetData("p20");    set => SetData("p20", value); } // 记录敌人
		public AreaGodFallMember(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		/// <summary>
		/// The member's Score, cast to ulong, is the key SortHelper.SortQ uses to order the
		/// container's list.
		/// </summary>
		public static ulong GetSortScore(AreaGodFallMember member)
		{
			return (ulong)member.Score;
		}
	}
}
