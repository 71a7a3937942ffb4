/*
 * Loads the maze reward table and indexes its rows by reward type, so one reward row can be picked
 * from a type and a storey. OnInitialized runs after the base category has filled dict and puts
 * every row into a list for its RewardType. GetConfig then chooses from those lists by position.
 * Instance is published in EndInit, so lookups through Instance need EndInit to have run, and
 * m_Dictionary stays null until OnInitialized has run. Each MazeRewardConfig row reads its own
 * columns lazily on first property access.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
	[ETModel.Config(-1073741568)]
	public class MazeRewardConfigCategory : ETModel.ACategory<MazeRewardConfig>
	{
                /// <summary>
                /// Maps RewardType to its rows in the order dict.Foreach visits them. GetConfig
                /// picks by position in these lists and never reads Storey, so that order decides
                /// which row a storey gets.
                /// </summary>
                Dictionary<int, List<MazeRewardConfig>> m_Dictionary;
        public static MazeRewardConfigCategory Instance;

        #region after
        protected override void OnInitialized()
        {
			base.OnInitialized();
            
            m_Dictionary = new Dictionary<int, List<MazeRewardConfig>>();
            // A list is created the first time a RewardType is seen, so each type has exactly one
            // bucket.
            dict.Foreach((key, value) =>
            {
                if (!m_Dictionary.ContainsKey(value.RewardType))
                {
                    m_Dictionary.Add(value.RewardType, new List<MazeRewardConfig>());
                }
                m_Dictionary[value.RewardType].Add(value);
            });
        }
        
        /// <summary>
        /// Returns null for an unknown type. For Main it returns the first row whatever the storey.
        /// For Special the index is storey - 2, so storey 2 gives the first row and the default
        /// storey of 1 would index -1 and throw; Special therefore needs a storey of at least 2.
        /// For any other type the index is storey - 1, so storey 3 gives the third row. A storey
        /// past the end of the list throws ArgumentOutOfRangeException.
        /// </summary>
        public MazeRewardConfig GetConfig(int type, int storey = 1)
        {
            if (m_Dictionary.ContainsKey(type))
            {
                if (type == (int)ERewardType.Main)
                {
                    return m_Dictionary[type][0];
                }
                if (type == (int)ERewardType.Special)
                {
                    return m_Dictionary[type][storey-2];
                }
                return m_Dictionary[type][storey - 1];
            }

            return null;
        }
		#endregion
        
		public override Type ConfigType
        {
			get
			{
				return typeof(MazeRewardConfig);
			}
		}

		public override string ConfigFile
        {
			get
			{
				return "MazeRewardConfig";
			}
		}

		public override void EndInit()
        {
			base.EndInit();
			// Instance is set after base.EndInit returns; each later load replaces it with the
			// newer category.
			Instance = this;
		}
	}
	public class MazeRewardConfig : ETModel.IConfig
	{
				protected int m_RewardType;
				protected int m_Storey;
				protected int m_BonusId1;
				protected int m_BonusNum1;
				protected int m_BonusId2;
				protected int m_BonusNum2;
				protected int m_BonusId3;
				protected int m_BonusNum3;
				protected int m_BonusId4;
				protected int m_BonusNum4;
				/// <summary>
		/// 奖励类型
		/// </summary>
		public int RewardType
		{
			get
			{
				Initialize();
				return m_RewardType;
			}
            protected set
            {
				m_RewardType = value;
			}
		}
				/// <summary>
		/// 层数
		/// </summary>
		public int Storey
		{
			get
			{
				Initialize();
				return m_Storey;
			}
            protected set
            {
				m_Storey = value;
			}
		}
				/// <summary>
		/// 奖励道具1
		/// </summary>
		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
            protected set
            {
				m_BonusId1 = value;
			}
		}
				/// <summary>
		/// 奖励数量1
		/// </summary>
		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
            protected set
            {
				m_BonusNum1 = value;
			}
		}
				/// <summary>
		/// 奖励道具2
		/// </summary>
		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
            protected set
            {
				m_BonusId2 = value;
			}
		}
				/// <summary>
		/// 奖励数量2
		/// </summary>
		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
            protected set
            {
				m_BonusNum2 = value;
			}
		}
				/// <summary>
		/// 奖励道具3
		/// </summary>
		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
            protected set
            {
				m_BonusId3 = value;
			}
		}
				/// <summary>
		/// 奖励数量3
		/// </summary>
		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
            protected set
            {
				m_BonusNum3 = value;
			}
		}
				/// <summary>
		/// 奖励道具4
		/// </summary>
		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
            protected set
            {
				m_BonusId4 = value;
			}
		}
				/// <summary>
		/// 奖励数量4
		/// </summary>
		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
            protected set
            {
				m_BonusNum4 = value;
			}
		}
				public MazeRewardConfig()
        {
			// Sets m_HasBonus to true, as MazeSecretShopConfig also does.
			m_HasBonus = true;
		}

		public override bool Initialize()
        {
			if (m_Initialized)
			{
				return false;
			}
							// Reads all ten int columns in one pass; the early return above stops
							// this from repeating on later getter calls.
							RewardType = QueryInt("RewardType");
						Storey = QueryInt("Storey");
						BonusId1 = QueryInt("BonusId1");
						BonusNum1 = QueryInt("BonusNum1");
						BonusId2 = QueryInt("BonusId2");
						BonusNum2 = QueryInt("BonusNum2");
						BonusId3 = QueryInt("BonusId3");
						BonusNum3 = QueryInt("BonusNum3");
						BonusId4 = QueryInt("BonusId4");
						BonusNum4 = QueryInt("BonusNum4");
			return base.Initialize();
		}


				}
}
