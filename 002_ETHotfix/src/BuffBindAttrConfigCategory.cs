/*
 * Maps buff types to an attribute name and an AbilityTag, built from the BuffBindAttrConfig rows
 * in OnInitialized. Before that call, lookups return null or AbilityTag.None.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// buff类型-attr映射表
	/// </summary>
	[Config(-1073741568)]
	public class BuffBindAttrConfigCategory : ACategory<BuffBindAttrConfig>
	{
		private Dictionary<int, string> m_Dict;
		private Dictionary<int, AbilityTag> m_TagDict;

		public static BuffBindAttrConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Dict = new Dictionary<int, string>();
			m_TagDict = new Dictionary<int, AbilityTag>();
			foreach (var d in this.dict)
			{
				// Rows without an Attr are not mapped; a later row for the same buff overwrites an
				// earlier one.
				if (d.Value.Attr != null)
				{
					m_Dict[(int)d.Value.Buff] = d.Value.Attr;
				}
				// Only positive ability values are stored, so GetAbility gives None for all other
				// buffs.
				if ((int)d.Value.Ability > 0)
				{
					m_TagDict[(int)d.Value.Buff] = d.Value.Ability;
				}
			}
		}

		public string GetAttr(int buffType)
		{
			if (m_Dict != null && m_Dict.ContainsKey(buffType))
			{
				return m_Dict[buffType];
			}

			return null;
		}
		public AbilityTag GetAbility(int buffType)
		{
			if (m_TagDict != null && m_TagDict.ContainsKey(buffType))
			{
				return m_TagDict[buffType];
			}
			else
			{
				return AbilityTag.None;
			}
		}

		public override Type ConfigType
		{
			get { return typeof (BuffBindAttrConfig); }
		}
		public override string ConfigFile
		{
			get { return "BuffBindAttrConfig"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
