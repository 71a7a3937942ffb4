/*
 * Groups BoxConfig rows into BoxGroupConfig objects keyed by box Type, after filtering rows by the
 * current channel. It builds side indexes: groups by chip id, Golin boxes sorted by SortValue, and
 * Time/TimeSelect groups by the ClassId of their first item. Validate cross-checks Box-type items
 * against these groups and checks random limit record ids. Lookups work only after OnInitialized,
 * and Instance is set in EndInit.
 */
using ETModel;
using System.Linq;
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// 礼包类型配置取值
	/// </summary>
	[Config(-1073741568)]
	public class BoxConfigCategory : ACategory<BoxConfig>
	{
		Dictionary<int, BoxGroupConfig> m_Groups = new Dictionary<int, BoxGroupConfig>();
		/// <summary>
		/// Dictionary.Add on this map throws if two groups share a positive ChipId.
		/// </summary>
		Dictionary<int, BoxGroupConfig> m_Chips = new Dictionary<int, BoxGroupConfig>();
		public List<BoxGroupConfig> GolinBoxList { get; private set; }
		/// <summary>
		/// Maps the first item ClassId of each Time or TimeSelect group to the ids of those groups.
		/// </summary>
		Dictionary<int, List<int>> m_TimeBoxs;
		public static BoxConfigCategory Instance;
		protected override void OnInitialized()
		{
			// GolinBoxList and m_TimeBoxs are created here, while m_Groups and m_Chips come from
			// field initializers.
			GolinBoxList = new List<BoxGroupConfig>();
			m_TimeBoxs = new Dictionary<int, List<int>>();
			base.OnInitialized();
			string channelId = VER.GetChannelStr();
			foreach (var config in dict.Values)
			{
				if (config.ChannelEnable.Length == 0 || config.ChannelEnable.Contains(channelId))
				{
					// The first row seen for a Type creates the group, so group-level settings
					// such as ChipId, BoxType and SortValue come from that row.
					if (!m_Groups.TryGetValue(config.Type, out var groupConfig))
					{
						groupConfig = BoxGroupConfig.Create(config);
						m_Groups.Add(config.Type, groupConfig);
						if (groupConfig.ChipId > 0)
						{
							m_Chips.Add(groupConfig.ChipId, groupConfig);
						}
						if (config.BoxType == BoxType.Golin)
						{
							GolinBoxList.Add(groupConfig);
						}
					}
					groupConfig.Add(config);

					if (groupConfig.BoxType.Is(BoxType.Time) || groupConfig.BoxType.Is(BoxType.TimeSelect))
					{
						// The index key is the ClassId of the group's first row; e.g. a time box
						// group whose first row has ClassId 5001 is listed under 5001.
						var bc = groupConfig.GetItems()[0];
						if (!m_TimeBoxs.ContainsKey(bc.ClassId))
						{
							m_TimeBoxs.Add(bc.ClassId, new List<int>());
						}
						m_TimeBoxs[bc.ClassId].Add(groupConfig.Id);
					}
				}
			}

			// Orders GolinBoxList by a ulong key into which SetSortValueBits packs SortValue.
			SortHelper.SortQ(GolinBoxList, config =>
			{
				var seed = 0uL;
				SortHelper.SetSortValueBits(ref seed, 0, 10, config.SortValue, false);
				return seed;
			}, true);
		}

		public override void Validate()
		{
			foreach (var config in ItemConfigCategory.Instance.Values)
            {
				// Each Box item must have a group whose Type equals the item id, and the item's
				// ChildType must match that group's BoxType; mismatches are only logged.
				if (config.ItemType.Is(ItemType.Box))
                {
					var box = GetConfig(config.Id);
					if (box == null)
                    {
						Log.Error($"*** 道具{config.Id}为{ItemType.Box}类型，但未在BoxConfig配置数据，请检查配置是否正确 ***");
					}
					else
					{
						if (config.ChildType != (int)box.BoxType) Log.Error($"（{config.Id}） 子类型为 （{(BoxType)config.ChildType}） ，但BoxConfig为 （{box.BoxType}）");
					}
				}
            }

			//随机限制配置校验
			List<int> targetIDs = new List<int>();//将生效配置都存到一个数组中，判断是否存在相同配置
			foreach (var config in dict.Values)
            {
				if (config.RandomLimit == 0) continue;//0为没有随机限制
				// A nonzero RandomLimit needs a nonzero RandomRecordId that no other limited row
				// uses; duplicates and zero ids are logged, not rejected.
				if (targetIDs.Contains(config.RandomRecordId) || config.RandomRecordId==0)
                {
					Log.Error($"*** 宝箱{config.Type} 随机限制id重复:{config.RandomRecordId}，请检查配置是否正确 ***"); ;
                }
                else
                {
					targetIDs.Add(config.RandomRecordId);
                }
            }
        }

        public BoxGroupConfig GetConfig(int type)
		{
			return m_Groups.GetValue(type);
		}

		public BoxConfig GetConfig(int type, int classId)
		{
			// Returns null when the Type is unknown; GetCustom also gives null for groups without
			// a ClassId lookup.
			if (!m_Groups.TryGetValue(type, out var grpConfig))
				return null;
			return grpConfig.GetCustom(classId);
		}

		/// <summary>
		/// 更据碎片id获取箱子信息
		/// </summary>
		public BoxGroupConfig GetConfigByChip(int chipId)
		{
			return m_Chips.GetValue(chipId);
		}

		/// <summary>
		/// Like GetConfigs, this returns the internal dictionary rather than a copy, so callers
		/// that modify it change the category's lookups.
		/// </summary>
		public Dictionary<int, BoxGroupConfig> GetChipConfigs()
		{
			return m_Chips;
		}

		public Dictionary<int, BoxGroupConfig> GetConfigs()
		{
			return m_Groups;
		}

		public bool Exists(int type)
		{
			return m_Groups.ContainsKey(type);
		}

		public (List<BoxConfig> configs, int rateType, int all) GetBoxBonus(int type)
		{
			if (m_Groups.TryGetValue(type, out var bonus))
			{
				return (bonus.GetItems(), bonus.RateType, bonus.AllWeight);
			}
			// An unknown Type yields a null list and a zero rate type and weight.
			return (null, 0, 0);
		}

		public int GetBoxBonuNum(int type,int classId)
        {
			var config = GetBoxBonus(type).configs;
			if (config != null)
            {
				// Takes the first row with the ClassId; the result is 0 when the type or class is
				// missing.
				var curBoxConfig = config.Find(a => a.ClassId == classId);
				if (curBoxConfig != null)
					return curBoxConfig.Amount;
            }
			return 0;
        }

		public List<int> GetTimeBoxsByType(int itemId)
		{
			if (m_TimeBoxs.ContainsKey(itemId))
			{
				// Returns the stored list itself; a missing id gets a new empty list on each call.
				return m_TimeBoxs[itemId];
			}
			return new List<int>();
		}

		public bool IsOptional(int type)
		{
			if (!m_Groups.ContainsKey(type)) return false;
			var boxType = m_Groups[type].BoxType;
			switch (boxType)
			{
				// Reward, Select and Optional boxes count as optional; unknown types return false.
				case BoxType.Reward:
				case BoxType.Select:
				case BoxType.Optional:
					return true;
			}
			return false;
		}

		public bool IsObtainAll(int type)
		{
			if (!m_Groups.ContainsKey(type)) return false;
			var boxType = m_Groups[type].BoxType;
			switch (boxType)
			{
				// Only Chip boxes return true here.
				case BoxType.Chip:
					return true;
			}
			return false;
		}

		public override System.Type ConfigType
		{
			get { return typeof(BoxConfig); }
		}
		public override string ConfigFile
		{
			get { return "BoxConfig"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			// Instance is set only after base.EndInit finishes.
			Instance = this;
		}
	}

	/// <summary>
	/// 礼包类型,存储的同一礼包类型列表
	/// </summary>
	public class BoxGroupConfig
	{
		public int Id { get; private set; }
		public BoxType BoxType { get; private set; }
		public int ChipId { get; private set; }
		public int ChipNum { get; private set; }
		/// <summary>
		/// 不同礼包数量
		/// </summary>
		public int Count { get; private set; }
		/// <summary>
		/// 界面排序
		/// </summary>
		public int SortValue { get; private set; }
		/// <summary>
		/// 随机类型(暂时有全随 RateType=0 和 权重随 RateType=1)
		/// </summary>
		public int RateType { get; private set; }
		/// <summary>
		/// 全部权重
		/// </summary>
		public int AllWeight { get; private set; }
		/// <summary>
		/// 是否禁用
		/// </summary>
		public bool Disable { get; private set; }

		/// <summary>
		/// 标记首个道具，首个任意道具添加表现
		/// </summary>
		public List<int> FirstItems { get; private set; }

		/// <summary>
		/// 解锁关卡Kind
		/// </summary>
		public int UnlockKind { get; private set; }

		/// <summary>
		/// 礼包里的道具配置
		/// </summary>
		List<BoxConfig> m_Datas = new List<BoxConfig>();
		/// <summary>
		/// Exists only when the group's first row has Weight 0, and maps ClassId to row.
		/// </summary>
		Dictionary<int, BoxConfig> m_Customs;
		public static BoxGroupConfig Create(BoxConfig config)
		{
			var gconfig = new BoxGroupConfig();
			gconfig.Id = config.Type;
			gconfig.BoxType = config.BoxType;
			gconfig.ChipId = config.ChipId;
			gconfig.ChipNum = config.ChipNum;
			gconfig.Count = config.Count;
			gconfig.SortValue = config.SortValue;
			gconfig.RateType = config.RateType;
			gconfig.AllWeight = 0;
			gconfig.Disable = config.Disable;
			gconfig.UnlockKind = config.UnlockKind;
			gconfig.FirstItems = new List<int>();
			// E.g. a first row with Weight 0 gives the group a ClassId lookup; Weight 10 leaves it
			// null, so GetCustom returns null.
			if (config.Weight == 0)
			{
				gconfig.m_Customs = new Dictionary<int, BoxConfig>();
			}
			return gconfig;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public List<BoxConfig> GetItems()
		{
			return m_Datas;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public BoxConfig GetFirst()
		{
			// Throws if the group has no rows; groups built by the category always get their first
			// row right after Create.
			return m_Datas[0];
		}

		public void Add(BoxConfig config)
		{
			m_Datas.Add(config);
			// E.g. rows weighing 10, 30 and 60 give an AllWeight of 100.
			AllWeight += config.Weight;
			if (m_Customs != null)
				m_Customs.Add(config.ClassId, config);
			if (config.FirstItem)
				FirstItems.Add(config.Id);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public BoxConfig GetCustom(int classId)
		{
			return m_Customs?.GetValue(classId);
		}
	}
}
