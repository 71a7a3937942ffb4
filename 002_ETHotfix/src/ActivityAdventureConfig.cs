/*
 * Adds a Level column to the activity row, read once on first access through Initialize, which
 * then hands on to the base.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One adventure activity row.
	/// </summary>
	public class ActivityAdventureConfig : ActivityConfig
	{
		protected int m_Level;
		public int Level { get { Initialize(); return m_Level; } protected set => m_Level = value; }

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Level = QueryInt("Level");
			return base.Initialize();
		}
	}
}
