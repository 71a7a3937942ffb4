/*
 * Holds one city buff row: a buff type, a target type, a list of attribute keys with matching
 * fixed-point values, and a description key. Every getter calls Initialize first, so the first
 * access loads all five columns, with the two arrays read by QueryStringArrayS and
 * QueryFix64ArrayS.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Xml.Serialization;
using ETModel;
using Fix64_m = Fix64;



namespace ETHotfix
{
	public class CampWarCityBuffConfig : IConfig
	{
		protected int m_BuffType;
		protected int m_TargetType;
		protected string[] m_AttrKeys;
		protected Fix64_m[] m_AttrValues;
		protected string m_DescKey;

		public int BuffType
		{
			get { Initialize(); return m_BuffType; }
			protected set { m_BuffType = value; }
		}
		  
		public int TargetType
		{
			get { Initialize(); return m_TargetType; }
			protected set { m_TargetType = value; }
		}
		  
		public string[] AttrKeys
		{
			// The getter hands back the stored array itself, so a caller that changes its elements
			// changes the row's data. The same applies to AttrValues.
			get { Initialize(); return m_AttrKeys; }
			protected set { m_AttrKeys = value; }
		}
		  
		public Fix64_m[] AttrValues
		{
			get { Initialize(); return m_AttrValues; }
			protected set { m_AttrValues = value; }
		}
		  
		public string DescKey
		{
			get { Initialize(); return m_DescKey; }
			protected set { m_DescKey = value; }
		}

		public CampWarCityBuffConfig()
		{
			m_HasBonus = false;
		}

		 public override bool Initialize()
		{
			if (m_Initialized) { return false; }

			BuffType = QueryInt("BuffType");
			TargetType = QueryInt("TargetType");
			AttrKeys = QueryStringArrayS("AttrKeys");
			// Keys and values come from separate columns. Code that pairs them by index depends on
			// the table giving both the same length.
			AttrValues = QueryFix64ArrayS("AttrValues");
			DescKey = QueryString("DescKey");
			return base.Initialize();
		}
	}
}
