/*
 * Holds one scoring row: an attribute name, a Fix64 score factor and a Disable flag, all loaded
 * through Initialize on the first property read.
 */
using ETModel;

namespace ETHotfix
{
	public class PartExScoreConfig: IConfig
	{
		/// <summary>属性</summary>
		protected string m_Attr;
		/// <summary>属性</summary>
		public string Attr
		{
			get
			{
				Initialize();
				return m_Attr;
			}
			protected set
			{
				m_Attr = value;
			}
		}
		protected Fix64 m_ScoreFactor;
		public Fix64 ScoreFactor
		{
			get
			{
				Initialize();
				return m_ScoreFactor;
			}
			protected set
			{
				m_ScoreFactor = value;
			}
		}
		protected bool m_Disable;
		public bool Disable
		{
			get
			{
				Initialize();
				return m_Disable;
			}
			protected set
			{
				m_Disable = value;
			}
		}
		public PartExScoreConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			Attr = QueryString("Attr");
			// ScoreFactor is written straight to its field while Attr and Disable go through their
			// setters. The setters only store the value, so the result is the same.
			m_ScoreFactor = QueryFix64("ScoreFactor");
			Disable = QueryBoolean("Disable");
			return base.Initialize();
		}
	}
}
