using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class AdventureConfigCategory : ACategory<AdventureConfig>
	{
		public static AdventureConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One adventurer (VIP) level: the total exp it needs and the attributes it grants.
	/// Attrs, Values and Items are parallel arrays; an item goes with an ExtBonus grant.
	/// </summary>
	public class AdventureConfig : IConfig
	{
		protected int m_Exp;
		protected string[] m_Attrs;
		protected Fix64[] m_Values;
		protected int[] m_Items;

		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		// 属性奖励（列名 Attrs、Values、Items 为推测）
		public string[] Attrs { get { Initialize(); return m_Attrs; } protected set { m_Attrs = value; } }
		public Fix64[] Values { get { Initialize(); return m_Values; } protected set { m_Values = value; } }
		public int[] Items { get { Initialize(); return m_Items; } protected set { m_Items = value; } }

		/// <summary>
		/// Every attribute of the level (player attributes, ExtBonus and ExtUnlock grants and
		/// battle attributes); ProfitData.RefreshAttr takes the ones it knows.
		/// </summary>
		public List<AttrInfo> GetAttrs()
		{
			var attrs = new List<AttrInfo>();
			for (int i = 0; i < Attrs.Length; i++)
			{
				if (string.IsNullOrEmpty(Attrs[i]))
					continue;
				Fix64 value = i < Values.Length ? Values[i] : Fix64.Zero;
				int item = i < Items.Length ? Items[i] : 0;
				attrs.Add(AttrInfo.Create(Attrs[i], value, item));
			}
			return attrs;
		}

		/// <summary>
		/// The attributes that go to battle: those that are neither player attributes nor grants.
		/// </summary>
		public List<AttrInfo> GetBattleAttrs()
		{
			List<AttrInfo> attrs = GetAttrs();
			attrs.RemoveAll(a => a.Attr == "ExtBonus" || a.Attr == "ExtUnlock" || PlayerAttrConfigCategory.Instance.IsPlayerAttr(a.Attr));
			return attrs;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Exp = QueryInt("Exp");
			Attrs = QueryStringArrayS("Attrs");
			Values = QueryFix64ArrayS("Values");
			Items = QueryIntArrayS("Items");
			return base.Initialize();
		}
	}
}
