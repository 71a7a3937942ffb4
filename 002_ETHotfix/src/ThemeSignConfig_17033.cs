/*
 * Declares lazily loaded theme config rows, each paired with a category class that names the row
 * type and a resource path under Theme/. Each row class keeps its column values in protected
 * fields. Every public getter calls Initialize first. On its first pass, Initialize reads the
 * named columns through QueryInt and QueryString, stores them through the protected setters, and
 * then returns the result of the base ThemeConfig.Initialize. Each category reports its row type
 * and file path through ConfigType and ConfigFile, and in EndInit places itself in a static
 * Instance field once the base EndInit has run. The sign rows share one six-column layout; the
 * step-charge rows add unlock, product and worth columns and three or four bonus pairs.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Row for the 17033 sign table. Group, No, Cond and Desc override ThemeConfig members.
    /// BonusId1 and BonusNum1 are declared here rather than overridden, so they are read through
    /// this concrete type.
    /// </summary>
    public class ThemeSignConfig_17033 : ThemeConfig
    {
        /// <summary>
        /// Backing field for Group; it holds zero until Initialize copies the Group column in.
        /// </summary>
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        /// <summary>
        /// Stays null until Initialize stores the Desc column; QueryString's result is kept as
        /// returned.
        /// </summary>
        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        /// <summary>
        /// Each getter calls Initialize before returning its field, so the first read of any
        /// property loads all six columns together, and later reads cost only the m_Initialized
        /// check. The setters are protected and write the field directly without calling
        /// Initialize, which lets Initialize assign through them without re-entering itself.
        /// </summary>
        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        /// <summary>
        /// Marks the row as carrying bonus data before any column is read; in this class the
        /// constructor is the only place that sets m_HasBonus.
        /// </summary>
        public ThemeSignConfig_17033()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Fills the row from its columns on first use. Example: reading Cond on a new row runs
        /// this method once, copies Group, No, Cond, Desc, BonusId1 and BonusNum1, and returns
        /// whatever base.Initialize returns. A later read of any property enters again and stops at
        /// the guard with false.
        /// </summary>
        public override bool Initialize()
        {
            // Once m_Initialized is true, this guard keeps the fields from being read again and
            // makes each later getter call cheap.
            if (m_Initialized)
            {
                return false;
            }

            // Assigns through the protected setters rather than the fields. Those setters do not
            // call Initialize, so no recursion happens here.
            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            // Runs after all six fields are stored, so the base call sees a filled row; its return
            // value becomes this method's result on the loading pass.
            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17034 sign table; every category in this file carries the same Config
    /// attribute value.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17034Category : ThemeConfigCategory
    {
        /// <summary>
        /// Set only from EndInit, so it stays null until a category of this type finishes EndInit.
        /// If several instances run EndInit, the last one to run is what remains.
        /// </summary>
        public static ThemeSignConfig_17034Category Instance;
        /// <summary>
        /// Reports the row class paired with this category.
        /// </summary>
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17034);
            }
        }
        /// <summary>
        /// Returns a fixed path made of the Theme folder and the table name, following the same
        /// pattern as the other categories here.
        /// </summary>
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17034";
            }
        }

        /// <summary>
        /// base.EndInit runs first, so Instance is assigned only after it returns; if that call
        /// throws, Instance keeps its previous value.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17034 table, laid out like the 17033 row: four ThemeConfig overrides plus one
    /// bonus id and count pair declared here.
    /// </summary>
    public class ThemeSignConfig_17034 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        /// <summary>
        /// A read before data is available still triggers Initialize. Once m_Initialized is true,
        /// whatever the queries returned on that pass is what every later read sees.
        /// </summary>
        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        /// <summary>
        /// Sets m_HasBonus before any lazy load, so the flag is true even for a row whose
        /// properties have never been read.
        /// </summary>
        public ThemeSignConfig_17034()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Same lazy load as the other sign rows: false when already loaded, otherwise six column
        /// reads followed by the base result.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            // Desc is the only text column in this layout; the other five are read as integers.
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            // The base call comes last. Placing it before the column reads would run it while
            // every field still held its default.
            return base.Initialize();
        }
    }

    /// <summary>
    /// Binds the 17035 row class to Theme/ThemeSignConfig_17035 and exposes the loaded category
    /// through the static Instance.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17035Category : ThemeConfigCategory
    {
        /// <summary>
        /// Static, so one value is shared by all code for this category type; it reads null until
        /// EndInit has assigned it.
        /// </summary>
        public static ThemeSignConfig_17035Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17035);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17035";
            }
        }

        /// <summary>
        /// Because assignment follows the base call, any code that sees a non-null Instance sees a
        /// category whose base EndInit has already returned.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17035 table with the shared six-column sign layout.
    /// </summary>
    public class ThemeSignConfig_17035 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        /// <summary>
        /// All six getters share one load, so the order in which callers touch them does not change
        /// the values returned.
        /// </summary>
        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_17035()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Only the loading pass returns the base result. Every later call returns false, and the
        /// getters ignore that value.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17036 sign table, built on the same ConfigType, ConfigFile and EndInit
    /// pattern.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17036Category : ThemeConfigCategory
    {
        /// <summary>
        /// Holds the most recent category of this type to finish EndInit.
        /// </summary>
        public static ThemeSignConfig_17036Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17036);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17036";
            }
        }

        /// <summary>
        /// EndInit sets the static field last, after the base work.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17036 table; its BonusId1 and BonusNum1 form one reward slot, read together in
    /// the same load.
    /// </summary>
    public class ThemeSignConfig_17036 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        /// <summary>
        /// The bonus flag is fixed at construction and not changed by Initialize.
        /// </summary>
        public ThemeSignConfig_17036()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// First call loads; any call after m_Initialized is set returns false immediately without
        /// touching the fields.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17037 sign table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17037Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_17037Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17037);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17037";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17037 table, same six columns as the other sign rows.
    /// </summary>
    public class ThemeSignConfig_17037 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        /// <summary>
        /// Getter-triggered loading means code never needs to call Initialize itself before reading
        /// these properties.
        /// </summary>
        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_17037()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Loads Group, No, Cond, Desc and the single bonus pair in one pass, then returns the base
        /// result.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17038 sign table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17038Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_17038Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17038);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17038";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17038 table with the shared sign layout.
    /// </summary>
    public class ThemeSignConfig_17038 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_17038()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// The guard at the top keeps repeat getter calls from running the six queries again.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17039 sign table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17039Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_17039Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17039);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17039";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17039 table with the shared sign layout.
    /// </summary>
    public class ThemeSignConfig_17039 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_17039()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Lazy loader identical in order to the other sign rows: Group, No, Cond, Desc, BonusId1,
        /// BonusNum1, then the base call.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17040 sign table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17040Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_17040Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17040);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17040";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17040 table with the shared sign layout.
    /// </summary>
    public class ThemeSignConfig_17040 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_17040()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Returns false without work once loaded; otherwise it fills the six fields and returns
        /// the base result.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 17041 sign table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_17041Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_17041Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_17041);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_17041";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 17041 table with the shared sign layout.
    /// </summary>
    public class ThemeSignConfig_17041 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_17041()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Same single-pass load; the protected setters it uses are not reachable from outside the
        /// class hierarchy.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 4020 sign table; the path suffix matches the row class name.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_4020Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_4020Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_4020);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_4020";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 4020 table, same six columns as the 17xxx sign rows.
    /// </summary>
    public class ThemeSignConfig_4020 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_4020()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Loads the six sign columns on first use and defers to the base afterwards.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 6020 sign table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeSignConfig_6020Category : ThemeConfigCategory
    {
        public static ThemeSignConfig_6020Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeSignConfig_6020);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeSignConfig_6020";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Row for the 6020 table, last of the sign rows here, same six-column layout.
    /// </summary>
    public class ThemeSignConfig_6020 : ThemeConfig
    {
        protected int m_Group;

        protected int m_No;

        protected int m_Cond;

        protected string m_Desc;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
        public override string Desc { get { Initialize(); return m_Desc; } protected set { m_Desc = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }

        public ThemeSignConfig_6020()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// First pass reads six columns; every later call stops at the guard.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            Group = QueryInt("Group");
            No = QueryInt("No");
            Cond = QueryInt("Cond");
            Desc = QueryString("Desc");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the base step-charge table; unlike the sign categories, its path has no numeric
    /// suffix.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeStepChargeConfigCategory : ThemeConfigCategory
    {
        public static ThemeStepChargeConfigCategory Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeStepChargeConfig);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeStepChargeConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Step-charge row with thirteen columns: seven ThemeConfig overrides (No, Group, Name,
    /// UnlockType, UnlockValue, Product, Worth) and three bonus id and count pairs declared here.
    /// </summary>
    public class ThemeStepChargeConfig : ThemeConfig
    {
        protected int m_No;

        protected int m_Group;

        /// <summary>
        /// Name and Product are the two text columns; both stay null until the first load.
        /// </summary>
        protected string m_Name;

        protected int m_UnlockType;

        protected int m_UnlockValue;

        protected string m_Product;

        /// <summary>
        /// Read as an integer; this class applies no range check to it.
        /// </summary>
        protected int m_Worth;

        /// <summary>
        /// Bonus slots pair by index, so BonusId1 goes with BonusNum1 and so on up to 3. All six
        /// values load in the same pass whether or not a slot is used.
        /// </summary>
        protected int m_BonusId1;

        protected int m_BonusNum1;

        protected int m_BonusId2;

        protected int m_BonusNum2;

        protected int m_BonusId3;

        protected int m_BonusNum3;

        /// <summary>
        /// No and Group are read in the reverse order of the sign rows. Since any getter triggers
        /// the full load, that order only affects the sequence of Query calls.
        /// </summary>
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
        public override int UnlockType { get { Initialize(); return m_UnlockType; } protected set { m_UnlockType = value; } }
        public override int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }
        public override string Product { get { Initialize(); return m_Product; } protected set { m_Product = value; } }
        public override int Worth { get { Initialize(); return m_Worth; } protected set { m_Worth = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
        public int BonusId2 { get { Initialize(); return m_BonusId2; } protected set { m_BonusId2 = value; } }
        public int BonusNum2 { get { Initialize(); return m_BonusNum2; } protected set { m_BonusNum2 = value; } }
        public int BonusId3 { get { Initialize(); return m_BonusId3; } protected set { m_BonusId3 = value; } }
        public int BonusNum3 { get { Initialize(); return m_BonusNum3; } protected set { m_BonusNum3 = value; } }

        /// <summary>
        /// Like the sign rows, the step-charge row marks itself as carrying bonus data at
        /// construction.
        /// </summary>
        public ThemeStepChargeConfig()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Loads thirteen columns on the first pass. Example: reading Worth on a new row runs this
        /// once, copies all thirteen values, and then returns m_Worth. Reading BonusNum3 afterwards
        /// hits the guard and returns its stored field.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            No = QueryInt("No");
            Group = QueryInt("Group");
            Name = QueryString("Name");
            // Assigns through the protected UnlockType setter like the neighbouring lines; the
            // this qualifier changes nothing.
            this.UnlockType = QueryInt("UnlockType");
            UnlockValue = QueryInt("UnlockValue");
            Product = QueryString("Product");
            Worth = QueryInt("Worth");
            // Bonus pairs are read id first, then count, slot by slot.
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");
            BonusId2 = QueryInt("BonusId2");
            BonusNum2 = QueryInt("BonusNum2");
            BonusId3 = QueryInt("BonusId3");
            BonusNum3 = QueryInt("BonusNum3");

            // Called only after all thirteen fields are stored.
            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 506 step-charge table.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeStepChargeConfig_506Category : ThemeConfigCategory
    {
        /// <summary>
        /// Assigned in EndInit after the base work; null before that.
        /// </summary>
        public static ThemeStepChargeConfig_506Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeStepChargeConfig_506);
            }
        }
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeStepChargeConfig_506";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
    /// <summary>
    /// Extends the step-charge layout with a fourth bonus pair, for fifteen columns in all.
    /// </summary>
    public class ThemeStepChargeConfig_506 : ThemeConfig
    {
        protected int m_No;

        protected int m_Group;

        protected string m_Name;

        protected int m_UnlockType;

        protected int m_UnlockValue;

        protected string m_Product;

        protected int m_Worth;

        protected int m_BonusId1;

        protected int m_BonusNum1;

        protected int m_BonusId2;

        protected int m_BonusNum2;

        protected int m_BonusId3;

        protected int m_BonusNum3;

        /// <summary>
        /// The fourth bonus pair exists only on this row type; ThemeStepChargeConfig stops at
        /// three.
        /// </summary>
        protected int m_BonusId4;

        protected int m_BonusNum4;

        /// <summary>
        /// Same lazy getters as the three-pair row; any of the fifteen properties triggers the
        /// whole load.
        /// </summary>
        public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
        public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
        public override string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
        public override int UnlockType { get { Initialize(); return m_UnlockType; } protected set { m_UnlockType = value; } }
        public override int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }
        public override string Product { get { Initialize(); return m_Product; } protected set { m_Product = value; } }
        public override int Worth { get { Initialize(); return m_Worth; } protected set { m_Worth = value; } }
        public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
        public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
        public int BonusId2 { get { Initialize(); return m_BonusId2; } protected set { m_BonusId2 = value; } }
        public int BonusNum2 { get { Initialize(); return m_BonusNum2; } protected set { m_BonusNum2 = value; } }
        public int BonusId3 { get { Initialize(); return m_BonusId3; } protected set { m_BonusId3 = value; } }
        public int BonusNum3 { get { Initialize(); return m_BonusNum3; } protected set { m_BonusNum3 = value; } }
        public int BonusId4 { get { Initialize(); return m_BonusId4; } protected set { m_BonusId4 = value; } }
        public int BonusNum4 { get { Initialize(); return m_BonusNum4; } protected set { m_BonusNum4 = value; } }

        public ThemeStepChargeConfig_506()
        {
            m_HasBonus = true;
        }

        /// <summary>
        /// Same steps as ThemeStepChargeConfig.Initialize, with BonusId4 and BonusNum4 read last
        /// before the base call.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            No = QueryInt("No");
            Group = QueryInt("Group");
            Name = QueryString("Name");
            this.UnlockType = QueryInt("UnlockType");
            UnlockValue = QueryInt("UnlockValue");
            Product = QueryString("Product");
            Worth = QueryInt("Worth");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");
            BonusId2 = QueryInt("BonusId2");
            BonusNum2 = QueryInt("BonusNum2");
            BonusId3 = QueryInt("BonusId3");
            BonusNum3 = QueryInt("BonusNum3");
            // The extra pair is read last so that it sits after the first three slots in the same
            // order.
            BonusId4 = QueryInt("BonusId4");
            BonusNum4 = QueryInt("BonusNum4");

            return base.Initialize();
        }
    }

    /// <summary>
    /// Category for the 519 step-charge table; it reports ThemeStepChargeConfig_519 as its row
    /// type.
    /// </summary>
    [Config(-1073741568)]
    public class ThemeStepChargeConfig_519Category : ThemeConfigCategory
    {
        /// <summary>
        /// Static handle for the 519 category, assigned only at the end of EndInit.
        /// </summary>
        public static ThemeStepChargeConfig_519Category Instance;
        public override System.Type ConfigType
        {
            get
            {
                return typeof(ThemeStepChargeConfig_519);
            }
        }
        /// <summary>
        /// Path follows the same Theme/ prefix and suffix scheme as the 506 category.
        /// </summary>
        public override string ConfigFile
        {
            get
            {
                return "Theme/ThemeStepChargeConfig_519";
            }
        }

        /// <summary>
        /// As in every category here, the base EndInit runs before Instance is assigned.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
