/*
 * Keeps the share-draw rows in two parallel lists, the rows and their weights, built in ascending
 * Id order. It picks one row by handing the weight list to RandomX and using the result as an
 * index into the rows.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rewards of sharing a ten-draw: one row drawn by Weight gives Amount of Item (columns
	/// guessed).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ShareDrawConfigCategory : ACategory<ShareDrawConfig>
	{
		public static ShareDrawConfigCategory Instance;

		protected List<ShareDrawConfig> m_Configs = new List<ShareDrawConfig>();
		protected List<int> m_Weights = new List<int>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Fresh lists are made each time, so running OnInitialized again rebuilds them instead
			// of appending a second copy of every row.
			m_Configs = new List<ShareDrawConfig>();
			m_Weights = new List<int>();
			// Sorting the keys fixes the order, index for index: rows Id 3 (weight 10) and Id 1
			// (weight 30) become rows [1, 3] and weights [30, 10].
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				m_Configs.Add(dict[id]);
				m_Weights.Add(dict[id].Weight);
			}
		}

		/// <summary>
		/// One row drawn by weight, null for an empty table.
		/// </summary>
		public ShareDrawConfig Select()
		{
			Initialize();
			// Without rows there is no index to pick, so null comes back before RandomX is called.
			if (m_Configs.Count == 0)
				return null;
			return m_Configs[RandomX.I.Select(m_Weights)];
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ShareDrawConfig : IConfig
	{
		protected int m_Item;
		protected int m_Amount;
		protected int m_Weight;

		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Item = QueryInt("Item");
			Amount = QueryInt("Amount");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
