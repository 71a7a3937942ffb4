/*
 * Loads the model table and indexes its rows by their Model string, along with the pool type each
 * model uses. The category answers lookups by model name. It also lets code register a pool type
 * for a model at run time, but refuses to change one already set. Each ModelConfig fixes up MinNum
 * and MaxNum when its row finishes loading. It then records its model in two static sets, which
 * CheckPool and CHECK query after making the category initialise. Those sets are shared by all
 * rows and are only ever added to.
 */
using System;
using System.Collections.Generic;
namespace ETHotfix
{
	/// <summary>
	/// 模型配置表
	/// </summary>
	[ETModel.Config(-1073741568)]
	public class ModelConfigCategory : ETModel.ACategory<ModelConfig>
	{
        #region after
				private Dictionary<string, ModelConfig> m_Configs;
		private Dictionary<string, SpawnType> m_PoolTypes;
        public static ModelConfigCategory Instance;
        /// <summary>
        /// Both maps are created before base.OnInitialized and filled after it from every row in
        /// dict. Dictionary.Add throws ArgumentException if two rows share a Model, so model names
        /// must be unique.
        /// </summary>
        protected override void OnInitialized()
        {
			m_Configs = new Dictionary<string, ModelConfig>();
            m_PoolTypes = new Dictionary<string, SpawnType>();
			base.OnInitialized();
            dict.Foreach((key, value) =>
            {
                m_Configs.Add(value.Model, value);
                // Rows with PoolType None get no entry, so GetPoolType reports the SpawnType.Model
                // default for them.
                if (value.PoolType != SpawnType.None)
                {
                    m_PoolTypes[value.Model] = value.PoolType;
                }
            });
		}

		public ModelConfig GetConfig(string key)
        {
			// Returns null for an unknown key, or when called before OnInitialized has created the
			// map.
			return m_Configs != null && m_Configs.TryGetValue(key, out var config) ? config: null;
		}

		public bool ExistConfig(string key)
        {
			return m_Configs != null && m_Configs.ContainsKey(key);
		}
		
		/// <summary>
		/// Falls back to SpawnType.Model when nothing is registered for key, either from the table
		/// or through SetPoolType.
		/// </summary>
		public SpawnType GetPoolType(string key)
        {
            if (m_PoolTypes != null && m_PoolTypes.ContainsKey(key))
            {
                return m_PoolTypes[key];
            }
            return SpawnType.Model;
        }

        /// <summary>
        /// Adds a pool type for a key that has none. Registering the same type again changes
        /// nothing. A different type is logged as an error and ignored, so the first registration
        /// wins.
        /// </summary>
        public void SetPoolType(string key, SpawnType type)
        {
            if (m_PoolTypes.ContainsKey(key))
            {
                if (m_PoolTypes[key] != type)
                {
                    ETModel.Log.Error($"[{key}]尝试设置不同的池类型：{m_PoolTypes[key]} > {type}");
                    return;
                }
            }
            else
            {
                m_PoolTypes[key] = type;
            }
        }
		#endregion
        
		public override Type ConfigType
        {
			get
			{
				return typeof(ModelConfig);
			}
		}

		public override string ConfigFile
        {
			get
			{
				return "ModelConfig";
			}
		}

		public override void EndInit()
        {
			base.EndInit();
			Instance = this;
		}
	}
	public class ModelConfig : ETModel.IConfig
	{
		        /// <summary>
		        /// Every model name passed through OnInitialized; static, so one set serves all
		        /// rows.
		        /// </summary>
		        private static HashSet<string> s_Model2Key = new HashSet<string>();
        /// <summary>
        /// Model names whose MaxNum from the table was above 1.
        /// </summary>
        private static HashSet<string> s_ModelRecord = new HashSet<string>();
        public static bool CheckPool(string name)
        {
            // Makes the category load first so the static sets are filled; Instance must already
            // be set by EndInit, or this throws NullReferenceException.
            ModelConfigCategory.Instance.Initialize();
            return s_ModelRecord.Contains(name);
        }

        public static bool CHECK(string name)
        {
            ModelConfigCategory.Instance.Initialize();
            return s_Model2Key.Contains(name);
        }
                        protected string m_Model;
				protected int m_Type;
				protected int m_MinNum;
				protected int m_MaxNum;
				protected int m_PerNum;
				protected bool m_IsOtherAb;
				protected SpawnType m_PoolType;
                protected override void OnInitialized()
        {
            base.OnInitialized();

            // A MinNum of zero or less becomes 1.
            if (MinNum <= 0)
            {
                MinNum = 1;
            }
            // Checked before MaxNum gets its default. A row with MaxNum 0 ends with MaxNum 15 but
            // is not added to s_ModelRecord, and a row with MaxNum 1 stays at 1 and is not added
            // either.
            if (MaxNum > 1)
            {
                s_ModelRecord.Add(Model);
            }

            if (MaxNum <= 0)
            {
                MaxNum = 15;
            }

            s_Model2Key.Add(Model);
        }
		/// <summary>
		/// 模型
		/// </summary>
		public string Model
		{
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
		/// 类型
		/// </summary>
		public int Type
		{
			get
			{
				Initialize();
				return m_Type;
			}
            protected set
            {
				m_Type = value;
			}
		}
				/// <summary>
		/// 最小数量
		/// </summary>
		public int MinNum
		{
			get
			{
				Initialize();
				return m_MinNum;
			}
            protected set
            {
				m_MinNum = value;
			}
		}
				/// <summary>
		/// 最大数量
		/// </summary>
		public int MaxNum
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
		/// 每万次数量
		/// </summary>
		public int PerNum
		{
			get
			{
				Initialize();
				return m_PerNum;
			}
            protected set
            {
				m_PerNum = value;
			}
		}
				/// <summary>
		/// 是否其他包资源
		/// </summary>
		public bool IsOtherAb
		{
			get
			{
				Initialize();
				return m_IsOtherAb;
			}
            protected set
            {
				m_IsOtherAb = value;
			}
		}
				/// <summary>
		/// 缓存池类型
		/// </summary>
		public SpawnType PoolType
		{
			get
			{
				Initialize();
				return m_PoolType;
			}
            protected set
            {
				m_PoolType = value;
			}
		}
				public ModelConfig()
        {
			m_HasBonus = false;
		}

		public override bool Initialize()
        {
			if (m_Initialized)
			{
				return false;
			}
						Model = QueryString("Model");
						Type = QueryInt("Type");
						MinNum = QueryInt("MinNum");
						MaxNum = QueryInt("MaxNum");
						PerNum = QueryInt("PerNum");
						IsOtherAb = QueryBoolean("IsOtherAb");
						PoolType = QueryEnum<SpawnType>("PoolType");
			return base.Initialize();
		}


				}
}
