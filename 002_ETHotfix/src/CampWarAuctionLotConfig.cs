/*
 * Holds one auction lot row with six integer columns. Each getter calls Initialize before
 * returning its field, so the first access to any column reads all six from the row with QueryInt.
 * No category class is declared alongside this row class.
 */
using System.Xml.Serialization;
using MongoDB.Bson;
using ETModel;


namespace ETHotfix
{
	public class CampWarAuctionLotConfig : IConfig
	{
		protected int m_Rank;
		protected int m_ItemId;
		protected int m_ItemNum;
		protected int m_StartPrice;
		protected int m_LimitType;
		protected int m_LimitCount;

		public int Rank
		{
			get { Initialize(); return m_Rank; }
			protected set { m_Rank = value; }
		}
		  
		public int ItemId
		{
			get { Initialize(); return m_ItemId; }
			protected set { m_ItemId = value; }
		}
		  
		public int ItemNum
		{
			get { Initialize(); return m_ItemNum; }
			protected set { m_ItemNum = value; }
		}
		  
		public int StartPrice
		{
			get { Initialize(); return m_StartPrice; }
			protected set { m_StartPrice = value; }
		}
		  
		public int LimitType
		{
			get { Initialize(); return m_LimitType; }
			protected set { m_LimitType = value; }
		}
		  
		public int LimitCount
		{
			get { Initialize(); return m_LimitCount; }
			protected set { m_LimitCount = value; }
		}

		public CampWarAuctionLotConfig()
		{
			// Set to false because none of this row's columns are bonus id and count pairs, unlike
			// the rank and task rows.
			m_HasBonus = false;
		}

		 public override bool Initialize()
		{
			// Later calls return false once m_Initialized is true, leaving the loaded values in
			// place.
			if (m_Initialized) { return false; }

			Rank = QueryInt("Rank");
			ItemId = QueryInt("ItemId");
			ItemNum = QueryInt("ItemNum");
			StartPrice = QueryInt("StartPrice");
			LimitType = QueryInt("LimitType");
			LimitCount = QueryInt("LimitCount");
			return base.Initialize();
		}
	}
}
