/*
 * Extends Theme with void clash progress: a join count, three rolled levels and three scores,
 * several int lists, a max score and a max level. The levels use keys p1 to p3, the scores p7 to
 * p9, and the lists p13 to p15 and p18, and every getter defaults to 0 or whatever GetIntList
 * returns. The constructor sets ProgFragValue to s_ProgValue8 after the base constructor has run.
 */
using System.Collections.Generic; 

namespace ETModel
{
	/// <summary>
	/// 虚空激斗
	/// </summary>
	public class VoidClashBattle : Theme
	{
        #region 构造参数

        /// <summary>
        /// 挑战次数
        /// </summary>
        public int JoinTimes
		{
			get { return GetInt("jt", 0); }
			set { SetInt("jt", value); }
		}

		/// <summary>
		/// 随机的数据关卡
		/// </summary>
		public int NewLevel1
        {
			get { return GetInt("p1", 0); }
			set { SetInt("p1", value); }
		}

		/// <summary>
		/// 随机的数据关卡
		/// </summary>
		public int NewLevel2
        {
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}

		/// <summary>
		/// 随机的数据关卡
		/// </summary>
		public int NewLevel3
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}

		public int NewScore1
        {
			get { return GetInt("p7", 0); }
			set { SetInt("p7", value); }
		}

		public int NewScore2
        {
			get { return GetInt("p8", 0); }
			set { SetInt("p8", value); }
		}

		public int NewScore3
        {
			get { return GetInt("p9", 0); }
			set { SetInt("p9", value); }
		}

		public List<int> Recommend
        {
			get { return GetIntList("p13"); }
			set { Set("p13", value); }
		}

		public List<int> Failure
		{
			get { return GetIntList("p14"); }
			set { Set("p14", value); }
		}

		public List<int> RecommendEx
		{
			get { return GetIntList("p15"); }
			set { Set("p15", value); }
		}
		
		/// <summary>
		/// 最大关卡
		/// </summary>
		public int MaxScore
		{
			get { return GetInt("p16", 0); }
			set { SetInt("p16", value); }
		}
		
		/// <summary>
		/// 最高难度
		/// </summary>
		public int MaxLevel
		{
			get { return GetInt("p17", 0); }
			set { SetInt("p17", value); }
		}
		
		
		/// <summary>
		/// 连续难度
		/// </summary>
		public List<int> AutoLevel
		{
			get { return GetIntList("p18"); }
			set { Set("p18", value); }
		}

		#endregion
		
		public VoidClashBattle(DContainer container, string index, DData db) : base(container, index, db)
		{
			// Runs after the Theme constructor, so this descriptor replaces any value the base
			// constructor set.
			ProgFragValue = s_ProgValue8;
		}
	}
}
