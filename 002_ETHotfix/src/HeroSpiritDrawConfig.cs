using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 英魂招募: per recruit box (its item id, Box) and quality, the quality's weight in the box and
	/// the spirit items it gives (CMD_HEROSPIRIT_DRAW). Column names are guessed from the callers.
	/// </summary>
	[Config(-1073741568)]
	public class HeroSpiritDrawConfigCategory : ACategory<HeroSpiritDrawConfig>
	{
		public static HeroSpiritDrawConfigCategory Instance;

		// The first box item: CMD_HEROSPIRIT_DRAW numbers the boxes index = key - 1320 + 1.
		private const int FirstBox = 1320;

		private readonly Dictionary<int, SortedDictionary<int, HeroSpiritDrawConfig>> m_Boxes = new Dictionary<int, SortedDictionary<int, HeroSpiritDrawConfig>>();

		public override System.Type ConfigType { get { return typeof(HeroSpiritDrawConfig); } }

		public override string ConfigFile { get { return "HeroSpiritDrawConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			m_Boxes.Clear();
			foreach (HeroSpiritDrawConfig config in dict.Values)
			{
				if (!m_Boxes.TryGetValue(config.Box, out var qualities))
				{
					m_Boxes[config.Box] = qualities = new SortedDictionary<int, HeroSpiritDrawConfig>();
				}
				qualities[config.Quality] = config;
			}
			Instance = this;
		}

		/// <summary>
		/// The box's quality weights, quality 1 first (a quality the box lacks weighs 0); null for
		/// an unknown box.
		/// </summary>
		public int[] GetBoxProp(int key)
		{
			if (!m_Boxes.TryGetValue(key, out var qualities) || qualities.Count == 0)
			{
				return null;
			}
			int max = 0;
			foreach (int quality in qualities.Keys)
			{
				max = quality;
			}
			int[] prop = new int[max];
			foreach (var kv in qualities)
			{
				if (kv.Key > 0)
				{
					prop[kv.Key - 1] = kv.Value.Weight;
				}
			}
			return prop;
		}

		/// <summary>
		/// The spirit items the box (by its index, 1 the first box) gives at the quality; empty for none.
		/// </summary>
		public List<int> GetItemList(int index, int quality)
		{
			if (m_Boxes.TryGetValue(FirstBox + index - 1, out var qualities) && qualities.TryGetValue(quality, out var config) && config.Items != null)
			{
				return new List<int>(config.Items);
			}
			return new List<int>();
		}
	}

	public class HeroSpiritDrawConfig : IConfig
	{
		protected int m_Box;
		protected int m_Quality;
		protected int m_Weight;
		protected int[] m_Items;

		public int Box { get { Initialize(); return m_Box; } protected set { m_Box = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }
		public int[] Items { get { Initialize(); return m_Items; } protected set { m_Items = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Box = QueryInt("Box");
			Quality = QueryInt("Quality");
			Weight = QueryInt("Weight");
			Items = QueryIntArrayS("Items");
			return base.Initialize();
		}
	}
}
