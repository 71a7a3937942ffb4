/*
 * Loads dan tier rows and maps a score plus a leaderboard rank to a tier id. OnInitialized copies
 * each row's StartScore into m_Scores in dict.Values order. GetRank adds one to the position
 * SortHelper.FloorIndex returns for the score to get an id, then steps down through special tiers
 * whose Limit the rank misses. Each ZoneDanConfig parses its row on first property access and
 * exports its checkout reward in BuildBonus. The class also carries the weekly ChainTimer schedule
 * and the tier id constants.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config(-1073741056)]
    public class ZoneDanConfigCategory: ACategory<ZoneDanConfig>
    {
        /// <summary>
        /// Start scores by list position. GetRank treats position i as tier id i + 1, so row ids
        /// must run 1, 2, 3… in the order dict.Values yields them.
        /// </summary>
        private List<int> m_Scores;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Scores = new List<int>(MaxId);
            foreach (var theConfig in dict.Values)
            {
                m_Scores.Add(theConfig.StartScore);
            }
        }

        public int GetRank(int score, int rank)
        {
            // Negative scores are looked up as 0.
            score = Math.Max(score, 0);
            
            int canRank = SortHelper.FloorIndex(m_Scores, score) + 1;
            var cfg = this.Get(canRank);
            // A special tier also requires the rank to be within its Limit. Otherwise the id drops
            // by one and the next tier is checked. This stops when a special tier accepts the rank
            // or a non-special tier is reached, which is returned unchecked. With tier 13 ordinary
            // and tiers 14 and 15 special with Limits 100 and 10, rank 25 goes 15 → 14 and stops,
            // while rank 500 continues to 13.
            if (cfg.IsSpecial)
            {
                do
                {
                    if(rank <= cfg.Limit) break;
                    --canRank;
                    cfg = this.Get(canRank);
                } while (cfg.IsSpecial);
            }

            return canRank;
        }

        public ZoneDanConfig GetConfig(int score, int rank)
        {
            // Same lookup as GetRank, returning the row instead of the id.
            return this.Get(GetRank(score, rank));
        }

        public override Type ConfigType
        {
            get { return typeof (ZoneDanConfig); }
        }

        public override string ConfigFile
        {
            get { return "ZoneDanConfig"; }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }

        public static ZoneDanConfigCategory Instance;
    }

    public class ZoneDanConfig: IConfig
    {
        /// <summary>
        /// Filled by BuildBonus; GetRankBonus returns null until BuildBonus has run.
        /// </summary>
        private DData[] m_RankBonusDatas;
        public const string StartTime = "20240909000000";
        public const int InitialScore = 1000;
        public const int MaxMemberCount = 1000;
        /// <summary>
        /// Named tier ids 1 through 15, the same consecutive ids GetRank computes.
        /// </summary>
        public const int NewPeople1 = 1;
        public const int NewPeople2 = 2;
        public const int NewPeople3 = 3;
        public const int Excellence1 = 4;
        public const int Excellence2 = 5;
        public const int Excellence3 = 6;
        public const int Top1 = 7;
        public const int Top2 = 8;
        public const int Top3 = 9;
        public const int Chief1 = 10;
        public const int Chief2 = 11;
        public const int Chief3 = 12;
        public const int Legend = 13;
        public const int Honor = 14;
        public const int Peak = 15;

        protected string m_Icon;
        /// <summary>
        /// Each getter calls Initialize before reading its field, so whichever property is read
        /// first parses the whole row. The protected setters write fields directly, so Initialize
        /// can assign properties without re-entering itself.
        /// </summary>
        public string Icon
        {
            get
            {
                Initialize();
                return m_Icon;
            }
            protected set
            {
                m_Icon = value;
            }
        }

        protected int m_SubRank;
        public int SubRank
        {
            get
            {
                Initialize();
                return m_SubRank;
            }
            protected set
            {
                m_SubRank = value;
            }
        }

        protected int m_StartScore;
        public int StartScore
        {
            get
            {
                Initialize();
                return m_StartScore;
            }
            protected set
            {
                m_StartScore = value;
            }
        }

        protected int m_EndScore;
        public int EndScore
        {
            get
            {
                Initialize();
                return m_EndScore;
            }
            protected set
            {
                m_EndScore = value;
            }
        }

        protected bool m_IsSpecial;
        public bool IsSpecial
        {
            get
            {
                Initialize();
                return m_IsSpecial;
            }
            protected set
            {
                m_IsSpecial = value;
            }
        }

        protected int m_MateId;
        public int MateId
        {
            get
            {
                Initialize();
                return m_MateId;
            }
            protected set
            {
                m_MateId = value;
            }
        }

        protected int m_Limit;
        public int Limit
        {
            get
            {
                Initialize();
                return m_Limit;
            }
            protected set
            {
                m_Limit = value;
            }
        }

        protected int m_Reborn;
        public int Reborn
        {
            get
            {
                Initialize();
                return m_Reborn;
            }
            protected set
            {
                m_Reborn = value;
            }
        }

        protected int m_BaseScore;
        public int BaseScore
        {
            get
            {
                Initialize();
                return m_BaseScore;
            }
            protected set
            {
                m_BaseScore = value;
            }
        }

        protected int[] m_ReachIds;
        public int[] ReachIds
        {
            get
            {
                Initialize();
                return m_ReachIds;
            }
            protected set
            {
                m_ReachIds = value;
            }
        }

        protected int[] m_ReachNums;
        public int[] ReachNums
        {
            get
            {
                Initialize();
                return m_ReachNums;
            }
            protected set
            {
                m_ReachNums = value;
            }
        }

        protected int[] m_CheckoutIds;
        public int[] CheckoutIds
        {
            get
            {
                Initialize();
                return m_CheckoutIds;
            }
            protected set
            {
                m_CheckoutIds = value;
            }
        }

        protected int[] m_CheckoutNums;
        public int[] CheckoutNums
        {
            get
            {
                Initialize();
                return m_CheckoutNums;
            }
            protected set
            {
                m_CheckoutNums = value;
            }
        }

        protected override void BuildBonus()
        {
            base.BuildBonus();
            // Pairs CheckoutIds with CheckoutNums into reward data tagged with this type's name.
            // Reading CheckoutIds here triggers Initialize if the row is not yet parsed.
            m_RankBonusDatas = BonusInfo.Export(CheckoutIds, CheckoutNums, this.GetType().Name);
        }

        public DData[] GetRankBonus()
        {
            return m_RankBonusDatas;
        }

        public ZoneDanConfig()
        {
            m_HasBonus = false;
        }

		/// <summary>
		/// Same start sequence as the zone cup: it builds the weekly timer, attaches the handler,
		/// starts it and returns it.
		/// </summary>
		public static ChainTimer StartClient(Action<ChainTimer> handler)
		{
			ChainTimer timer = CreateTimer();
			timer.SetHandler(handler)
				 .SetOffset(90)
				 .ConfigDebug(true)
				 .ConfigSkipLoop(true)
				 .ConfigSkipNode(true)
				 .Start();
			return timer;
		}

		public static ChainTimer CreateTimer()
		{
            ChainTimer timer = ChainTimer.Create("ZoneDan");

			// The week opens at offset 0 and closes 5 days 23 hours 50 minutes later, at 23:50 on
			// the sixth day; a new one opens each week, whose start is the season the dists send
			// (GetTimeVersion).
			timer.SetTime(StartTime)
				.SetInterval(1, TimeUnitType.Weekly)
                .AddNode(0, ZoneDanState.Begin) // 开始
                .AddNode(5 * 24 * 3600 + 23 * 3600 + 50 * 60, ZoneDanState.Finish) // 结束
                ;

			return timer;
		}

        public static long GetTimeVersion()
        {
            return DateMgr.Game.GetWeekStartTime();
        }

        ///<summary>
        ///Initialize 通过解析配置获得属性
        ///</summary>
        public override bool Initialize()
        {
            // Returns false without re-parsing once m_Initialized is set; otherwise
            // base.Initialize decides the result after all columns are read.
            if (m_Initialized)
            {
                return false;
            }
            Icon = QueryString("Icon");
            SubRank = QueryInt("SubRank");
            StartScore = QueryInt("StartScore");
            EndScore = QueryInt("EndScore");
            IsSpecial = QueryBoolean("IsSpecial");
            MateId = QueryInt("MateId");
            Limit = QueryInt("Limit");
            Reborn = QueryInt("Reborn");
            BaseScore = QueryInt("BaseScore");
            // ReachIds/ReachNums and CheckoutIds/CheckoutNums are read as parallel arrays;
            // BuildBonus consumes only the checkout pair.
            ReachIds = QueryIntArrayS("ReachIds");
            ReachNums = QueryIntArrayS("ReachNums");
            CheckoutIds = QueryIntArrayS("CheckoutIds");
            CheckoutNums = QueryIntArrayS("CheckoutNums");
            return base.Initialize();
        }
    }
}
