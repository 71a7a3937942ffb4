using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Legion red packet split row: the diamonds of each share, handed out by the index a claim
	/// draws (Legion.RandomAndSetRedPacketReward).
	/// </summary>
	public class LegionRedPacketRandomConfig : IConfig
	{
		protected int[] m_RandomList;

		public int[] RandomList
		{
			get { Initialize(); return m_RandomList; }
			protected set { m_RandomList = value; }
		}

		/// <summary>
		/// A new list each call, so a caller may change it.
		/// </summary>
		public List<int> GetRandomList()
		{
			return new List<int>(RandomList);
		}

		public override bool Initialize()
		{
			if (m_Initialized) { return false; }

			RandomList = QueryIntArrayS("RandomList");
			return base.Initialize();
		}
	}
}
