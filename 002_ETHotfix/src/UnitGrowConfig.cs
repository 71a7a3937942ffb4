/*
 * Loads the unit growth table, whose rows hold per-stat growth values, child-level text and
 * limits, model ids and a scale. UnitGrowConfigCategory names the row type and the table file and
 * publishes itself through the static Instance in EndInit. It builds no extra index. Rows load
 * lazily, because every property getter calls Initialize. GetValue lets callers read one of the
 * seven stats by its name string.
 */
using ETModel;
using System;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class UnitGrowConfigCategory : ACategory<UnitGrowConfig>
    {
        public static UnitGrowConfigCategory Instance;

        public override Type ConfigType
        {
            get
            {
                return typeof(UnitGrowConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "Unit/UnitGrowConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            // Instance stays null until EndInit has run.
            Instance = this;
        }
    }

    public partial class UnitGrowConfig : IConfig
    {
        /// <summary>
        /// Maps a stat name to the matching growth property, read through its getter and therefore
        /// after Initialize. For example, "Def" returns Def.
        /// </summary>
        public Fix64 GetValue(string type)
        {
            Fix64 value = Fix64.zero;
            // The string switch matches exactly and case-sensitively. "hp", a null name or any
            // unknown name falls through without a match and returns Fix64.zero instead of
            // throwing. Only these seven names are recognised, so GrowChild, Num, Model and Scale
            // cannot be read through GetValue.
            switch (type)
            {
                case "Hp":
                   value = Hp;
                    break;
                case "Atn":
                    value = Atn;
                    break;
                case "Int":
                    value = Int;
                    break;
                case "Def":
                    value = Def;
                    break;
                case "Res":
                    value = Res;
                    break;
                case "HitValue":
                    value = HitValue;
                    break;
                case "DodgeValue":
                    value = DodgeValue;
                    break;
            }
            return value;
        }
    }

    public partial class UnitGrowConfig
    {

        /// <summary>
        /// 生命
        /// </summary>
        protected Fix64 m_Hp;

        /// <summary>
        /// 攻击
        /// </summary>
        protected Fix64 m_Atn;

        /// <summary>
        /// 智力
        /// </summary>
        protected Fix64 m_Int;

        /// <summary>
        /// 防御
        /// </summary>
        protected Fix64 m_Def;

        /// <summary>
        /// 抗魔
        /// </summary>
        protected Fix64 m_Res;

        /// <summary>
        /// 命中
        /// </summary>
        protected Fix64 m_HitValue;

        /// <summary>
        /// 闪避
        /// </summary>
        protected Fix64 m_DodgeValue;

        /// <summary>
        /// 幼年等级
        /// </summary>
        protected String m_GrowChild;

        /// <summary>
        /// 最大幼年等级
        /// </summary>
        protected Int32 m_MaxGrowChild;

        protected String m_Num;

        protected Int32 m_MaxNum;

        /// <summary>
        /// Filled from the Model column by QueryIntArrayS.
        /// </summary>
        protected Int32[] m_Model;

        protected Single m_Scale;

        #region Publics

        /// <summary>
        /// 生命
        /// </summary>
        public Fix64 Hp
        {
            // Every getter here calls Initialize first, so the first read of any property loads
            // every column of the row. The protected setters store values directly without
            // triggering that load.
            get
            {
                Initialize();
                
                return m_Hp; 
            }
            protected set
            {
                m_Hp = value;
            }
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public Fix64 Atn
        {
            get
            {
                Initialize();
                
                return m_Atn; 
            }
            protected set
            {
                m_Atn = value;
            }
        }

        /// <summary>
        /// 智力
        /// </summary>
        public Fix64 Int
        {
            get
            {
                Initialize();
                
                return m_Int; 
            }
            protected set
            {
                m_Int = value;
            }
        }

        /// <summary>
        /// 防御
        /// </summary>
        public Fix64 Def
        {
            get
            {
                Initialize();
                
                return m_Def; 
            }
            protected set
            {
                m_Def = value;
            }
        }

        /// <summary>
        /// 抗魔
        /// </summary>
        public Fix64 Res
        {
            get
            {
                Initialize();
                
                return m_Res; 
            }
            protected set
            {
                m_Res = value;
            }
        }

        /// <summary>
        /// 命中
        /// </summary>
        public Fix64 HitValue
        {
            get
            {
                Initialize();
                
                return m_HitValue; 
            }
            protected set
            {
                m_HitValue = value;
            }
        }

        /// <summary>
        /// 闪避
        /// </summary>
        public Fix64 DodgeValue
        {
            get
            {
                Initialize();
                
                return m_DodgeValue; 
            }
            protected set
            {
                m_DodgeValue = value;
            }
        }

        /// <summary>
        /// 幼年等级
        /// </summary>
        public String GrowChild
        {
            get
            {
                Initialize();
                
                return m_GrowChild; 
            }
            protected set
            {
                m_GrowChild = value;
            }
        }

        /// <summary>
        /// 最大幼年等级
        /// </summary>
        public Int32 MaxGrowChild
        {
            get
            {
                Initialize();
                
                return m_MaxGrowChild; 
            }
            protected set
            {
                m_MaxGrowChild = value;
            }
        }

        /// <summary>
        /// Num
        /// </summary>
        public String Num
        {
            get
            {
                Initialize();
                
                return m_Num; 
            }
            protected set
            {
                m_Num = value;
            }
        }

        /// <summary>
        /// Num
        /// </summary>
        public Int32 MaxNum
        {
            get
            {
                Initialize();
                
                return m_MaxNum; 
            }
            protected set
            {
                m_MaxNum = value;
            }
        }

        /// <summary>
        /// Model
        /// </summary>
        public Int32[] Model
        {
            // Returns the stored array itself, so changing its elements changes this row's data
            // for every later reader.
            get
            {
                Initialize();
                
                return m_Model; 
            }
            protected set
            {
                m_Model = value;
            }
        }

        /// <summary>
        /// Scale
        /// </summary>
        public Single Scale
        {
            get
            {
                Initialize();
                
                return m_Scale; 
            }
            protected set
            {
                m_Scale = value;
            }
        }
        #endregion

        public UnitGrowConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Does nothing and returns false once m_Initialized is set. Otherwise it reads the seven
        /// stats with QueryFix64, the text, int and array columns with their matching helpers, and
        /// Scale with QueryFloat. Each value is stored through its protected setter, which does not
        /// re-enter this method. The result of base.Initialize is returned.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

#pragma warning disable CS0162 // 检测到无法访问的代码
            Hp = QueryFix64("Hp");
            Atn = QueryFix64("Atn");
            Int = QueryFix64("Int");
            Def = QueryFix64("Def");
            Res = QueryFix64("Res");
            HitValue = QueryFix64("HitValue");
            DodgeValue = QueryFix64("DodgeValue");
            // GrowChild and Num are kept as raw text, while MaxGrowChild and MaxNum are read as
            // ints. Nothing here parses the text columns.
            GrowChild = QueryString("GrowChild");
            MaxGrowChild = QueryInt("MaxGrowChild");
            Num = QueryString("Num");
            MaxNum = QueryInt("MaxNum");
            Model = QueryIntArrayS("Model");
            Scale = QueryFloat("Scale");

#pragma warning restore CS0162 // 检测到无法访问的代码

            return base.Initialize();
        }
    }
}
