/*
 * Maps a buff type to an attribute name and an ability tag, loaded lazily. Each getter calls
 * Initialize, which on its first run reads Buff and Ability with QueryEnum and Attr with
 * QueryString.
 */
using ETModel;
using ETHotfix;
#pragma warning disable 0108

namespace ETHotfix
{
	public  class BuffBindAttrConfig : IConfig
	{
		protected BuffType m_Buff;
		protected string m_Attr;
		protected AbilityTag m_Ability;

		public BuffType Buff
		{
			get { Initialize(); return m_Buff; }
			protected set { m_Buff = value; }
		}
		  
		public string Attr
		{
			get { Initialize(); return m_Attr; }
			protected set { m_Attr = value; }
		}
		  
		public AbilityTag Ability
		{
			get { Initialize(); return m_Ability; }
			protected set { m_Ability = value; }
		}

		public BuffBindAttrConfig()
		{
			m_HasBonus = false;
		}

		 public override bool Initialize()
		{
			if (m_Initialized) { return false; }

			Buff = QueryEnum<BuffType>("Buff");
			Attr = QueryString("Attr");
			Ability = QueryEnum<AbilityTag>("Ability");
			return base.Initialize();
		}
	}
}
