/*
 * Maps a condition name to an integer RequireType, with NoUse marking rows to ignore. Fields load
 * from the row on the first getter call, and CollectionConditionConfigCategory builds its lookup
 * from these rows.
 */
namespace ETHotfix
{
	using ETModel;
	using MongoDB.Bson.Serialization.Attributes;
	// 属性表
	public class CollectionConditionConfig: IConfig
	{
		protected string m_Condition;
		protected int m_RequireType;
		protected bool m_NoUse;

		public string Condition
		{
			get
			{
				Initialize();
				return m_Condition;
			}
			protected set
			{
				m_Condition = value;
			}
		}
		public int RequireType
		{
			get
			{
				Initialize();
				return m_RequireType;
			}
			protected set
			{
				m_RequireType = value;
			}
		}
		public bool NoUse
		{
			get
			{
				Initialize();
				return m_NoUse;
			}
			protected set
			{
				m_NoUse = value;
			}
		}

		public CollectionConditionConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Returns false once loaded; otherwise it reads the three columns and defers to
		/// base.Initialize.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;
			Condition = base.QueryString("Condition");
			RequireType = base.QueryInt("RequireType");
			NoUse = base.QueryBoolean("NoUse");
			return base.Initialize();
		}
	}
}
