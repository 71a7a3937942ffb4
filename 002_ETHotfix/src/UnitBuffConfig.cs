/*
 * Describes buffs as config rows: the category sets a static Instance when loading ends, and
 * Create can also make a row in code that carries only a BuffType. Each row reads all of its
 * columns in one pass the first time any property is read, because every getter calls Initialize
 * first. Rows made by Create or Build go through the same lazy Initialize, so any column their
 * data does not hold gets whatever the queries return for it.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class UnitBuffConfigCategory : ACategory<UnitBuffConfig>
	{
		/// <summary>
		/// This is assigned only in EndInit, after base.EndInit has run, so it stays null until the
		/// category has finished loading.
		/// </summary>
		public static UnitBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// A buff row made in the battle (a custom buff of that BuffType), not one of the table.
		/// </summary>
		public UnitBuffConfig Create(int buffType)
		{
			// The data holds a single BuffType entry, stored as the enum value that Initialize
			// asks QueryEnum for. For example, Create(3) gives a row whose BuffType is (BuffType)3
			// and which has no other columns.
			DData data = new DData();
			data.Set("BuffType", (BuffType)buffType);
			UnitBuffConfig config = new UnitBuffConfig();
			// Build only imports the data; the columns are parsed later, on the first property
			// read.
			config.Build(data);
			return config;
		}
	}

	/// <summary>
	/// One buff: its kind, trigger, values and time, its child and bound buffs, its effect; the UB
	/// columns name an attribute of the caster that replaces the value. A battle may build a row of
	/// its own (Build) or copy one (GetReadOnlyData, Import).
	/// </summary>
	public class UnitBuffConfig : IConfig
	{
		/// <summary>
		/// These backing fields are written only by Initialize through the protected setters, and
		/// the public getters return them.
		/// </summary>
		protected BuffType m_BuffType;
		protected int m_Attr;
		protected EffectType m_EffectType;
		protected MethodTriggerType m_MethodTriggerType;
		protected bool m_Multiple;
		protected Fix64 m_Prob;
		protected Fix64 m_Area;
		protected Fix64 m_DamagePercent;
		protected Fix64 m_Value;
		protected Fix64 m_LastTime;
		protected Fix64 m_CheckTime;
		protected Fix64 m_TriggerInteval;
		protected Fix64 m_DelayTime;
		protected int m_MaxCount;
		protected int m_OnceCount;
		protected int m_Share;
		protected int m_SonBuff;
		protected int m_BindBuff;
		protected int m_Icon;
		protected int m_Audio;
		protected string m_Magic;
		protected int m_MagicPlace;
		protected bool m_LastSkillDisable;
		protected bool m_CustomSon;
		protected bool m_CustomMagic;
		protected int m_PropUB;
		protected int m_AreaUB;
		protected int m_DamagePercentUB;
		protected int m_ValueUB;
		protected int m_LastTimeUB;
		/// <summary>
		/// Holds the free-form extra settings of the row as one DData, read with QueryDataS.
		/// </summary>
		protected DData m_Other;

		// Buff类型
		public BuffType BuffType { get { Initialize(); return m_BuffType; } protected set { m_BuffType = value; } }
		// 作用属性（UnitAttr，0 作用于自己）
		public int Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		// 异常类型
		public EffectType EffectType { get { Initialize(); return m_EffectType; } protected set { m_EffectType = value; } }
		// 触发类型
		public MethodTriggerType MethodTriggerType { get { Initialize(); return m_MethodTriggerType; } protected set { m_MethodTriggerType = value; } }
		// 可叠加
		public bool Multiple { get { Initialize(); return m_Multiple; } protected set { m_Multiple = value; } }
		// 概率
		public Fix64 Prob { get { Initialize(); return m_Prob; } protected set { m_Prob = value; } }
		// 区域
		public Fix64 Area { get { Initialize(); return m_Area; } protected set { m_Area = value; } }
		// 伤害百分比
		public Fix64 DamagePercent { get { Initialize(); return m_DamagePercent; } protected set { m_DamagePercent = value; } }
		// 数值
		public Fix64 Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		// 持续时间
		public Fix64 LastTime { get { Initialize(); return m_LastTime; } protected set { m_LastTime = value; } }
		// 检测间隔
		public Fix64 CheckTime { get { Initialize(); return m_CheckTime; } protected set { m_CheckTime = value; } }
		// 触发间隔
		public Fix64 TriggerInteval { get { Initialize(); return m_TriggerInteval; } protected set { m_TriggerInteval = value; } }
		// 延迟时间
		public Fix64 DelayTime { get { Initialize(); return m_DelayTime; } protected set { m_DelayTime = value; } }
		// 最大层数
		public int MaxCount { get { Initialize(); return m_MaxCount; } protected set { m_MaxCount = value; } }
		// 单次层数
		public int OnceCount { get { Initialize(); return m_OnceCount; } protected set { m_OnceCount = value; } }
		// 共享Id
		public int Share { get { Initialize(); return m_Share; } protected set { m_Share = value; } }
		// 子Buff
		public int SonBuff { get { Initialize(); return m_SonBuff; } protected set { m_SonBuff = value; } }
		// 绑定Buff
		public int BindBuff { get { Initialize(); return m_BindBuff; } protected set { m_BindBuff = value; } }
		/// <summary>
		/// Icon and Audio are stored as plain ints, exactly as read.
		/// </summary>
		public int Icon { get { Initialize(); return m_Icon; } protected set { m_Icon = value; } }
		public int Audio { get { Initialize(); return m_Audio; } protected set { m_Audio = value; } }
		// 特效
		public string Magic { get { Initialize(); return m_Magic; } protected set { m_Magic = value; } }
		// 特效位置
		public int MagicPlace { get { Initialize(); return m_MagicPlace; } protected set { m_MagicPlace = value; } }
		/// <summary>
		/// These three flags are parsed with QueryBoolean, like Multiple.
		/// </summary>
		public bool LastSkillDisable { get { Initialize(); return m_LastSkillDisable; } protected set { m_LastSkillDisable = value; } }
		public bool CustomSon { get { Initialize(); return m_CustomSon; } protected set { m_CustomSon = value; } }
		public bool CustomMagic { get { Initialize(); return m_CustomMagic; } protected set { m_CustomMagic = value; } }
		// 概率取自施放者的属性（UnitAttribute）
		public int PropUB { get { Initialize(); return m_PropUB; } protected set { m_PropUB = value; } }
		/// <summary>
		/// These match Area, DamagePercent, Value and LastTime by name, as PropUB matches Prob.
		/// Each is an int that names a caster attribute.
		/// </summary>
		public int AreaUB { get { Initialize(); return m_AreaUB; } protected set { m_AreaUB = value; } }
		public int DamagePercentUB { get { Initialize(); return m_DamagePercentUB; } protected set { m_DamagePercentUB = value; } }
		public int ValueUB { get { Initialize(); return m_ValueUB; } protected set { m_ValueUB = value; } }
		public int LastTimeUB { get { Initialize(); return m_LastTimeUB; } protected set { m_LastTimeUB = value; } }
		public DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		/// <summary>
		/// A row built from the given data instead of the table.
		/// </summary>
		public void Build(DData data)
		{
			// Call this before any property is read, because once Initialize has run it returns
			// early and does not parse again.
			this.Import(data);
		}

		public DData GetReadOnlyData()
		{
			// Returns the stored data object, so a row's columns can be passed on, for example to
			// Build on a new row.
			return this.m_Data;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is set this returns false at once, so the many getter calls cost
			// only this check.
			if (this.m_Initialized)
			{
				return false;
			}
			// Values go through the setters, which write the fields directly. Using the getters
			// here would call Initialize again from inside itself.
			this.BuffType = this.QueryEnum<BuffType>("BuffType");
			this.Attr = this.QueryInt("Attr");
			this.EffectType = this.QueryEnum<EffectType>("EffectType");
			this.MethodTriggerType = this.QueryEnum<MethodTriggerType>("MethodTriggerType");
			this.Multiple = this.QueryBoolean("Multiple");
			this.Prob = this.QueryFix64("Prob");
			this.Area = this.QueryFix64("Area");
			this.DamagePercent = this.QueryFix64("DamagePercent");
			this.Value = this.QueryFix64("Value");
			this.LastTime = this.QueryFix64("LastTime");
			this.CheckTime = this.QueryFix64("CheckTime");
			this.TriggerInteval = this.QueryFix64("TriggerInteval");
			this.DelayTime = this.QueryFix64("DelayTime");
			this.MaxCount = this.QueryInt("MaxCount");
			this.OnceCount = this.QueryInt("OnceCount");
			this.Share = this.QueryInt("Share");
			this.SonBuff = this.QueryInt("SonBuff");
			this.BindBuff = this.QueryInt("BindBuff");
			this.Icon = this.QueryInt("Icon");
			this.Audio = this.QueryInt("Audio");
			this.Magic = this.QueryString("Magic");
			this.MagicPlace = this.QueryInt("MagicPlace");
			this.LastSkillDisable = this.QueryBoolean("LastSkillDisable");
			this.CustomSon = this.QueryBoolean("CustomSon");
			this.CustomMagic = this.QueryBoolean("CustomMagic");
			this.PropUB = this.QueryInt("PropUB");
			this.AreaUB = this.QueryInt("AreaUB");
			this.DamagePercentUB = this.QueryInt("DamagePercentUB");
			this.ValueUB = this.QueryInt("ValueUB");
			this.LastTimeUB = this.QueryInt("LastTimeUB");
			this.Other = this.QueryDataS("Other");
			// base.Initialize gives the return value; the getters ignore it.
			return base.Initialize();
		}
	}
}
