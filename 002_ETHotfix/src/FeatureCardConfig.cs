/*
 * Describes one feature card. It holds the numeric card kinds, a deadline key for each kind, and
 * per-row fields that are read lazily from the row by Initialize on first access. The constructor
 * sets m_HasBonus, so the BuildBonus override converts m_BonusList into a DData array through
 * BonusInfo.Export. GetBonusList returns that array.
 */
namespace ETHotfix
{
    public class FeatureCardConfig : ETModel.IConfig
    {
        /// <summary>
        /// Numeric card kinds. Each Deadline constant below is named after one of these kinds.
        /// </summary>
        public const int RaceDrawCard = 1;
        public const int ExploreCard = 2;
        public const int ShapeCard = 3;
        public const int ArtifactCard = 4;
        public const int RewardBoardCard = 5;
        public const int FantasyCard = 6;
        public const int HeroSpiritCard = 7;
        public const int EngramForgeCard = 8;
        public const int AdsPrivilegeCard = 9;

        /// <summary>
        /// One key string per card kind. This class only declares them.
        /// </summary>
        public const string DeadlineRaceDraw = "fcd1";
        public const string DeadlineExplore = "fcd2";
        public const string DeadlineShape = "fcd3";
        public const string DeadlineArtifact = "fcd4";
        public const string DeadlineRewardBoard = "fcd5";
        public const string DeadlineFantasy = "fcd6";
        public const string DeadlineHeroSpirit = "fcd7";
        public const string DeadlineEngramForge = "fcd8";
        public const string DeadlineAdsPrivilege = "adp_dl";

        protected string m_DeadLine;
        protected string m_Name;
        protected string m_Icon;
        protected int m_RightShow;
        protected int[] m_Rights;
        protected int m_Period;
        protected string m_MailTitle;
        protected string m_MailContent;
        protected int m_BonusId1;
        protected int m_BonusNum1;
        protected int m_BonusId2;
        protected int m_BonusNum2;
        protected int m_AdventTime;

        /// <summary>
        /// Unlike the properties below, this does not call Initialize first. It reflects whatever
        /// m_BonusList holds when it is read, and it is false while that list is null or empty.
        /// </summary>
        public bool HasDailyBonus => m_BonusList != null && m_BonusList.Count > 0;

        protected ETModel.DData[] m_BonusDatas;

        /// <summary>
        /// The base step runs first. The export runs only when m_HasBonus is set, and otherwise
        /// m_BonusDatas stays null.
        /// </summary>
        protected override void BuildBonus()
        {
            base.BuildBonus();
            if (m_HasBonus)
                m_BonusDatas = ETModel.BonusInfo.Export(m_BonusList, null);
        }

        /// <summary>
        /// Calls Initialize before reading, as the property getters do. The result is null if the
        /// export in BuildBonus never ran.
        /// </summary>
        public ETModel.DData[] GetBonusList()
        { 
            Initialize();
            return m_BonusDatas;
        }

        /// <summary>
        /// Every getter below calls Initialize before returning its field. The protected setters
        /// are what Initialize uses to fill the fields.
        /// </summary>
        public string DeadLine
        {
            get
            {
                this.Initialize();
                return this.m_DeadLine;
            }
            protected set { this.m_DeadLine = value; }
        }
        public string Name
        {
            get
            {
                this.Initialize();
                return this.m_Name;
            }
            protected set { this.m_Name = value; }
        }
        public string Icon
        {
            get
            {
                this.Initialize();
                return this.m_Icon;
            }
            protected set { this.m_Icon = value; }
        }
        public int RightShow
        {
            get
            {
                this.Initialize();
                return this.m_RightShow;
            }
            protected set { this.m_RightShow = value; }
        }
        public int[] Rights
        {
            get
            {
                this.Initialize();
                return this.m_Rights;
            }
            protected set { this.m_Rights = value; }
        }
        public int Period
        {
            get
            {
                this.Initialize();
                return this.m_Period;
            }
            protected set { this.m_Period = value; }
        }
        public string MailTitle
        {
            get
            {
                this.Initialize();
                return this.m_MailTitle;
            }
            protected set { this.m_MailTitle = value; }
        }
        public string MailContent
        {
            get
            {
                this.Initialize();
                return this.m_MailContent;
            }
            protected set { this.m_MailContent = value; }
        }
        public int BonusId1
        {
            get
            {
                this.Initialize();
                return this.m_BonusId1;
            }
            protected set { this.m_BonusId1 = value; }
        }
        public int BonusNum1
        {
            get
            {
                this.Initialize();
                return this.m_BonusNum1;
            }
            protected set { this.m_BonusNum1 = value; }
        }
        public int BonusId2
        {
            get
            {
                this.Initialize();
                return this.m_BonusId2;
            }
            protected set { this.m_BonusId2 = value; }
        }
        public int BonusNum2
        {
            get
            {
                this.Initialize();
                return this.m_BonusNum2;
            }
            protected set { this.m_BonusNum2 = value; }
        }
        public int AdventTime
        {
            get
            {
                this.Initialize();
                return this.m_AdventTime;
            }
            protected set { this.m_AdventTime = value; }
        }


        /// <summary>
        /// Enables the DData export in BuildBonus for this row type.
        /// </summary>
        public FeatureCardConfig()
        {
            m_HasBonus = true;
        }
        public override bool Initialize()
        {
            if (m_Initialized)
                return false;

            // Each string is the column name in the row. The fields are filled through setters so
            // that no getter re-enters Initialize before the flag is set.
            DeadLine = this.QueryString("DeadLine");
            Name = this.QueryString("Name");
            Icon = this.QueryString("Icon");
            RightShow = this.QueryInt("RightShow");
            Rights = this.QueryIntArrayS("Rights");
            Period = this.QueryInt("Period");
            MailTitle = this.QueryString("MailTitle");
            MailContent = this.QueryString("MailContent");
            BonusId1 = this.QueryInt("BonusId1");
            BonusNum1 = this.QueryInt("BonusNum1");
            BonusId2 = this.QueryInt("BonusId2");
            BonusNum2 = this.QueryInt("BonusNum2");
            AdventTime = this.QueryInt("AdventTime");
            return base.Initialize();
        }
    }
}
