/*
 * Holds the data of one unit on a battlefield. On initialization it registers with the
 * battlefield's unit registry, and on disposal it removes itself. It collects attribute and skill
 * sources from the battle team data into attribute groups and behave skills: equipment, holy
 * items, throne, zodiac, emblems, drones, collection and hero spirits. It keeps buff values in a
 * pooled dictionary and works out floor, column and land or air site, using the AfterTeamReady and
 * BeforeReadyBattle events or a direct call once the battlefield is ready.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ETModel;
using AttrType = ETModel.AttrType;
using Ability = ETModel.Ability;

namespace ETHotfix
{
	/// <summary>
	/// 战场上单位的数据
	/// </summary>
	public class BattleUnitData : UnitData
	{
		/// <summary>
		/// 具体附加属性数据
		/// </summary>
		protected Dictionary<int, PropertyValue> BuffDict;
		
		/// <summary>
		/// 层数
		/// </summary>
		protected int m_Floor = 0;

		/// <summary>
		/// 真实层数
		/// </summary>
		protected int m_RealFloor = 0;

		/// <summary>
		/// 列数
		/// </summary>
		protected int m_Column = 0;

		#region Properties

		/// <summary>
		/// 战斗队伍数据
		/// </summary>
		public virtual BattleTeamData BattleTeamData => this.TeamData as BattleTeamData;

		/// <summary>
		/// 层数
		/// </summary>
		public override int Floor
		{
			get
			{
				// Caches base.Floor on first read, with zero or below meaning not cached yet.
				// OnDisposed resets m_Floor to 0, which forces a fresh read when the object is
				// reused.
				if (m_Floor <= 0)
				{
					m_Floor = base.Floor;
				}

				return m_Floor;
			}
		}

		public int RealFloor
		{
			get
			{
				// Zero means not computed yet. RefreshFloor fills the value from the site and the
				// SubUnit's state, not from the position it is given.
				if(m_RealFloor == 0) RefreshFloor(Fix3.zero);
				return m_RealFloor;
			}
			set
			{
				m_RealFloor = value;
			}
		}

		/// <summary>
		/// 列数
		/// </summary>
		public override int Column
		{
			get
			{
				// Uses the same lazy caching as Floor, and is reset by OnDisposed in the same way.
				if (m_Column <= 0)
				{
					m_Column = base.Column;
				}
				return m_Column;
			}
		}
		#endregion Properties
		
		public override void Awake(TeamData team)
		{
			base.Awake(team);
		}
		
		public override void Awake(TeamData team, DData data)
		{
			base.Awake(team, data);
		}
		
		#region Overrides

		/// <summary>
		/// 初始化
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// Registering lets the battlefield find this data by Id. OnDisposed undoes this with
			// RemoveUnitData.
			BattleField.BattleUnit.AddUnitData(this);
		}

		/// <summary>
		/// 刷新
		/// </summary>
		protected override void DoRefresh(bool team = false)
		{
			base.DoRefresh(team);

			// A refresh after readiness may come after the positioning events have already fired,
			// so both steps run directly. AfterTeamReady must run first because BeforeReadyBattle
			// reads the m_Floor it sets.
			if (BattleField.State >= BattleState.ReadyBattle)
			{
				AfterTeamReady();
				BeforeReadyBattle();
			}
		}

		/// <summary>
		/// 销毁
		/// </summary>
		protected override void OnDisposed()
		{
			base.OnDisposed();

			BattleField.BattleUnit.RemoveUnitData(this.Id);
			
			// 归还到池
			Pools.Release(this.BuffDict);
			// Nulling the field after returning it to the pool makes UpdateBuff fetch a fresh
			// dictionary if this object is reused.
			this.BuffDict = null;

			m_Floor = 0;
			m_Column = 0;
		}

		/// <summary>
		/// 创建子单位数据
		/// </summary>
		#region Child


		public override UnitData CreateChild(int index)
		{
			// The child is created through the battlefield registry with this unit's team data,
			// and OnCreateChild then sets it up for the given index.
			UnitData childData = BattleField.BattleUnit.CreateUnitData(this.TeamData);

			OnCreateChild(childData, index);
			return childData;
		}

		/// <summary>
		/// 注册事件
		/// </summary>
		protected override void RegisterEvents()
		{
			this.Subscribe("AfterTeamReady", AfterTeamReady, true);
			this.Subscribe("BeforeReadyBattle", BeforeReadyBattle, true);
		}
		#endregion

		#endregion Overrides

		#region 属性
		/// <summary>
		/// 刷新装备属性
		/// </summary>
		protected override void OnRefreshUnitEquipsAttr()
		{
			this.BattleTeamData?.RefreshUnitEquip(this);

			// All three branches below write equipment set bonuses into group 111.
			Groups.Clear(111L);  // 配置的组属性不保留,每次重置
			Dictionary<string, Fix64> attrs = Pools.GetDict<string, Fix64>();
			List<string> attrKeys = Pools.GetList<string>();

			// The finally block returns the pooled dictionary and list even when the BossRise or
			// GodFall branch returns early.
			try {
				if (this.TeamData.BattleType == BattleType.BossRise)
				{
					// 魔神爬塔战局
					RefreshBossRiseUnitEquipsAttr(attrs, attrKeys);
					return;
				}
				// A GodFall battle type, or any of the five GodFall team types, takes the
				// record-based equipment path instead of hero equipment.
				if (this.TeamData.BattleType == BattleType.GodFall || this.TeamData.TeamType == TeamType.GodFallAttack || this.TeamData.TeamType == TeamType.GodFallDefend || this.TeamData.TeamType == TeamType.GodFallBoss || this.TeamData.TeamType == TeamType.GodFallChallenge || this.TeamData.TeamType == TeamType.GodFallRank)
				{
					RefreshGodFallUnitEquipsAttr(attrs, attrKeys);
					return;
				}

				List<HeroEquipEns> equips = new();
				// Takes at most one equipment per part and skips empty parts. The collected list
				// drives both the set-bonus lookup and the equipment behave skills.
				foreach (EquipType part in GlobalConstant.EquipTypes)
				{
					HeroEquipEns equip = this.BattleTeamData?.GetHeroEquip(this.UnitIID, this.UnitId, part);
					if (equip != null)
					{
						RefreshEquipAttr(equip, attrs, attrKeys);
						equips.Add(equip);
					}
				}

				Dictionary<string, (Fix64, int, int)> groupAttrs = EquipGroupAttrConfigCategory.Instance.GetEquipGroupAttrs(equips);
				if (groupAttrs != null)
				{
					foreach (KeyValuePair<string, (Fix64, int, int)> item in groupAttrs)
					{
						// Only the Fix64 value of each group attribute tuple is applied here.
						Groups.Refresh(111L, item.Key, item.Value.Item1);
					}
				}

				// 刷新制造神器属性
				RefreshBuildUnitEquipsAttr(attrs, attrKeys);
				RefreshEquipBehaveSkill(equips);
			}
			finally {
				Pools.Release(attrKeys);
				Pools.Release(attrs);
			}
		}
		/// <summary>
		/// 刷新制造装备的属性
		/// </summary>
		/// <param name="attrs"></param>
		/// <param name="attrKeys"></param>
		void RefreshBuildUnitEquipsAttr(Dictionary<string, Fix64> attrs, List<string> attrKeys)
		{
			// Reads the record team/BuildEquipHoly, keyed by this unit's UnitIID.
			DData equip = this.TeamData.Data.QueryData("team").QueryData("BuildEquipHoly");
			if (equip == null)
				return;

			DData uidInfo = equip.QueryData(UnitIID.ToString());
			if (uidInfo != null)
			{
				int[] equips = uidInfo.QueryIntArray("Eq");
				int[] equipLevels = uidInfo.QueryIntArray("El");
				// Both arrays must have exactly four entries, or nothing is applied; an id of 0
				// marks an empty slot. For example, Eq [5,0,0,9] with El [3,0,0,1] applies equip 5
				// at level 3 and equip 9 at level 1.
				if (equips != null && equips.Length == 4 && equipLevels != null && equipLevels.Length == 4)
				{
					for (int i = 0; i < equips.Length; i++)
					{
						if (equips[i] != 0)
						{
							RefreshCustomizeEquipAttr(equips[i], attrs, attrKeys, equipLevels[i]);
						}
					}
				}
			}
		}
		/// <summary>
		/// 刷新魔神爬塔战局装备属性
		/// </summary>
		/// <param name="attrs"></param>
		/// <param name="attrKeys"></param>
		void RefreshBossRiseUnitEquipsAttr(Dictionary<string, Fix64> attrs, List<string> attrKeys)
		{
			DData equip = this.TeamData.Data.QueryData("team").QueryData("BossRiseEquipDate");
			if (equip == null)
				return;

			Groups.Clear(111L);

			// Each record for this unit gives an EquipId plus lv, st, ak and slv, which are passed
			// straight to RefreshCustomizeEquipAttr.
			List<DData> uidInfos = equip.QueryList<DData>(this.UnitIID.ToString());
			if (uidInfos != null)
			{
				foreach (var uidInfo in uidInfos)
				{
					RefreshCustomizeEquipAttr(uidInfo.QueryInt("EquipId"), attrs, attrKeys, uidInfo.QueryInt("lv"), uidInfo.QueryInt("st"), uidInfo.QueryInt("ak"), uidInfo.QueryInt("slv"));
				}

				Dictionary<string, (Fix64, int, int)> groupAttrs = EquipGroupAttrConfigCategory.Instance.GetEquipGroupAttrs(uidInfos);
				if (groupAttrs != null)
				{
					foreach (KeyValuePair<string, (Fix64, int, int)> item in groupAttrs)
					{
						Groups.Refresh(111L, item.Key, item.Value.Item1);
					}
				}
			}
		}

		#region 刷新

		/// <summary>
		/// 刷新神器属性
		/// </summary>
		protected override void OnRefreshHolyItemAttrAndSkill()
		{
			(bool isMain, int level) = this.BattleTeamData?.GetHolyItemInfo(this.UnitId) ?? (false, -1);

			// The level is -1 when there is no battle team data, which skips all holy item
			// effects.
			if (level < 0)
				return;

			// A holy item that is not the main one only applies to units of Gold quality or
			// higher.
			if (!isMain && QualityExtension.IsQualitySmaller(this.Quality, (int) ETHotfix.Quality.Gold))
				return;

			// The core level is only read at holy item level 40 and above. At level 39, for
			// example, the core level stays 0.
			int coreLevel = level >= 40 ? (this.BattleTeamData.GetHolyCoreLevel(this.UnitId)) : 0;

			this.RefreshHolyItemAttr(level);
			this.RefreshHolyItemCoreAttr(coreLevel);
			this.RefreshHolyItemBehaveSkill(level);
		}

		/// <summary>
		/// 刷新宝库技能
		/// </summary>
		protected override void OnRefreshHolyVaultSkill()
		{
			int? key = this.BattleTeamData?.GetHolyVaultSkill(this.UnitId);
			// Null means there is no battle team data, and a negative key means there is no vault
			// skill.
			if (key == null || key < 0)
				return;
			
			RefreshHolyVaultBehaveSkill(key.Value);
		}
		
		/// <summary>
		/// 获取神格技能
		/// </summary>
		public override ThroneEns GetThrone()
		{
			// Non-hero units and Explore battles never get a throne.
			if (!this.IsHero || BattleField.BattleType == BattleType.Explore)
			{
				return null;
			}
			return this.BattleTeamData?.GetThroneLevel(this.UnitIID);
		}

		/// <summary>
		/// 刷新魔神属性
		/// </summary>
		protected override void OnRefreshThroneAttrAndSkill()
		{
			ThroneEns ens = GetThrone();
			if (ens == null)
			{
				return;
			}

			ThroneEns throne = this.BattleTeamData?.GetInjectThrone(ens.Inject);

			// A missing injected throne is only logged. Processing goes on with a null throne, so
			// only the base throne's attributes are appended.
			if (ens.Inject > 0 && throne == null)
			{
				Log.Error($"{BattleField.BattleType}-{IsEnemy}  {UnitId} 契物错误: {(BattleTeamData?.Data.ToString() ?? "战斗队伍数据为空")}");
			}

			Dictionary<string, Fix64> attrs = Pools.GetDict<string, Fix64>();
			try
			{
				// Base and injected throne attributes are merged into the pooled dictionary before
				// being applied. The behave skill refresh runs after the dictionary has been
				// released.
				ens.AppendAttrs(throne, attrs);
				this.RefreshThroneAttr(attrs);
			}
			finally
			{
				Pools.Release(attrs);
			}

			this.RefreshThroneBehaveSkill(ens.ClassId, ens.Star);
		}
		
		
		/// <summary>
		/// 刷新黄道属性(黄道宫殿效果)
		/// </summary>
		protected override void OnRefreshZodiacAttrAndSkill()
		{
			// NoOuterAttrs turns off this and the other outer systems that check it below.
			if (BattleField.NoOuterAttrs)
				return;
			
			var configs = ZodiacConfigCategory.Instance.GetJobAttrs(this.UnitJob);

			if (configs == null || configs.Count <= 0)
				return;

			foreach (var item in configs)
			{
				// Zodiac levels belong to the team and are looked up per config for this unit's
				// job. Only positive levels grant a skill.
				var value = this.BattleTeamData?.GetZodiacLevel(item.Id) ?? 0;
				if (value > 0)
				{
					this.RefreshZodiacBehaveSkill(item.Id, value);
				}
			}
		}


		/// <summary>
		/// 刷新收藏纹章技能
		/// </summary>
		protected override void OnRefreshCollectionSkill()
		{
			// Collection skills only attach to the castle unit.
			if (!this.IsCastle)
				return;
			if (BattleField.NoOuterAttrs)
				return;
			
			if ((this.BattleTeamData?.CollectionSkills?.Count ?? 0) <= 0)
				return;

			foreach (var item in this.BattleTeamData.CollectionSkills)
			{
				// Only entries with a positive first value are applied, each together with its
				// second value.
				if (item.Item1 > 0)
				{
					this.RefreshCollectionSkill(item.Item1, item.Item2);
				}
			}
		}

		/// <summary>
		/// 刷新神装属性
		/// </summary>
		protected override void OnRefreshDressAttr()
		{
			DData data = GetRecordDressInfos();
			// Without a dress record the predicate is null. Otherwise each save key is checked
			// against that record through PlayerProfile.HaveDress.
			RefreshDressAttrBy(data == null ? null : new Func<int, bool>((saveKey) => PlayerProfile.HaveDress.Check(data, saveKey)));
		}

		/// <summary>
		/// 刷新魂境连接属性
		/// </summary>
		protected override void OnRefreshSpiritRealmLinkAttrData()
		{
			// Group 118 is cleared first so that link attributes from an earlier refresh do not
			// remain.
			Groups.Clear(118L);
			RefreshSpiritRealmLinkAttrData();
		}
		
		/// <summary>
		/// 刷新黄道印记属性
		/// </summary>
		protected override void OnRefreshUnitEmblemAttrAndSkill()
		{
			Dictionary<int,int> skillAttrs = Pools.GetDict<int,int>();
			try
			{
				// Each emblem's attributes are applied one by one, but its slot skills are merged
				// across all emblems before any skill is refreshed.
				List<EmblemEns> emblemEnsList = this.BattleTeamData?.GetUnitEmblems(this.UnitIID);
				if (emblemEnsList != null && emblemEnsList.Count > 0)
				{
					for (int i = 0; i < emblemEnsList.Count; i++)
					{
						this.RefreshEmblemAttr(emblemEnsList[i]);
						int count = emblemEnsList[i]?.Slots?.Count??0;
						if (count > 0)
						{
							for (int j = 0,lenth = emblemEnsList[i].Slots.Count;j < lenth;j++)
							{
								var value = emblemEnsList[i].GetSkillInfo(j);
								// Slots with a skill level of 0 or below are ignored.
								if (value.Item2 > 0)
								{
									if (skillAttrs.ContainsKey(value.Item1))
									{
										// For a skill found in several slots, the highest level
										// wins. For example, (7,2) and (7,5) refresh skill 7 once,
										// at level 5.
										skillAttrs[value.Item1] = Math.Max(skillAttrs[value.Item1], value.Item2);
									}
									else
									{
										skillAttrs.Add(value.Item1, value.Item2);
									}
								}
							}
						}
					}
				}
				//刷新印记技能
				foreach (KeyValuePair<int,int> item in skillAttrs)
				{
					RefreshEmbleBehaveSkill(item.Key,item.Value);
				}
			}
			finally
			{
				Pools.Release(skillAttrs);
			}
		}
		
		/// <summary>
		/// 刷新无人机技能
		/// </summary>
		protected override void OnRefreshDroneSkill()
		{
			if (!this.IsCastle)
				return;
			if (BattleField.NoOuterAttrs)
				return;
			
			var all = DroneConfigCategory.Instance.GetAll();
			if (all == null || all.Length == 0)
				return;

			foreach (DroneConfig item in all)
			{
				// Star levels come from the team for each drone config, and only drones with a
				// star level above 0 grant a skill.
				var starLevel = this.BattleTeamData?.GetDroneStarLevel(item.Id) ?? 0;
				if (starLevel > 0)
				{
					this.RefreshDroneSkill(item.Id, starLevel);
				}
			}
		}
		
		/// <summary>
		/// 刷新英灵技能
		/// </summary>
		protected override void OnRefreshHeroSpiritSkill()
		{
			if (!this.IsCastle)
				return;
			if (BattleField.NoOuterAttrs)
				return;
			
			// Hero spirit skills are stored on the team as integer ids and passed to RefreshBehave
			// as strings.
			var all = this.BattleTeamData?.Data?.QueryIntList("HeroSpiritSkill");
			if (all == null || all.Count <= 0)
				return;

			for (int i = 0; i < all.Count; i++)
			{
				RefreshBehave(all[i].ToString(),true); 
			}
		}
		#endregion
		#region 怪物属性
		/// <summary>
		/// 刷新魔灵试炼装备属性
		/// </summary>
		/// <param name="attrs"></param>
		/// <param name="attrKeys"></param>
		void RefreshGodFallUnitEquipsAttr(Dictionary<string, Fix64> attrs, List<string> attrKeys)
		{
			DData equip = this.TeamData.Data.QueryData("team").QueryData("GodFallEquipDate");
			if (equip == null)
				return;

			// This matches the BossRise path but reads GodFallEquipDate and also refreshes
			// equipment behave skills from the records.
			Groups.Clear(111L);

			List<DData> uidInfos = equip.QueryList<DData>(this.UnitIID.ToString());
			if (uidInfos != null)
			{
				foreach (var uidInfo in uidInfos)
				{
					RefreshCustomizeEquipAttr(uidInfo.QueryInt("EquipId"), attrs, attrKeys, uidInfo.QueryInt("lv"), uidInfo.QueryInt("st"), uidInfo.QueryInt("ak"), uidInfo.QueryInt("slv"));
				}

				Dictionary<string, (Fix64, int, int)> groupAttrs = EquipGroupAttrConfigCategory.Instance.GetEquipGroupAttrs(uidInfos);
				if (groupAttrs != null)
				{
					foreach (KeyValuePair<string, (Fix64, int, int)> item in groupAttrs)
					{
						Groups.Refresh(111L, item.Key, item.Value.Item1);
					}
				}
				
				RefreshEquipBehaveSkill(uidInfos);
			}
		}

		#endregion
		#endregion

		#region Buff
		/// <summary>
		/// 增加BUFF属性
		/// </summary>
		/// <param name="type">属性ID</param>
		/// <param name="value">属性值</param>
		/// <param name="isReset">增或减</param>
		public void UpdateBuff(int type, double value, bool isReset = false)
		{
			// Converts the double to Fix64 and never uses reduce mode.
			UpdateBuff(type, Fix64.New(value), isReset);
		}

		/// <summary>
		/// 增加BUFF属性
		/// </summary>
		/// <param name="type">属性ID</param>
		/// <param name="value">属性值</param>
		/// <param name="isReset">增或减</param>
		public void UpdateBuff(int type, Fix64 value, bool isReset = false, bool isReduce = false)
		{
			if (this.BuffDict == null)
			{
				// The dictionary is taken from the pool lazily, on the first buff update.
				this.BuffDict = Pools.GetDict<int, PropertyValue>();
			}

			if (!this.BuffDict.ContainsKey(type))
			{
				// A zero value for an unknown buff type is ignored, so no empty entry is created.
				if (value == Fix64.zero)
				{
					return;
				}
				this.BuffDict[type] = PropertyValue.Create(Fix64.zero);
			}

			Fix64 calValue = value;
			if (!isReset)
			{
				// Without isReset, values add up. For example, with 0.3 stored, UpdateBuff(t, 0.2)
				// gives 0.5, while isReset would give 0.2.
				calValue += this.BuffDict[type].Value;
			}

			string attrKey = BuffBindAttrConfigCategory.Instance.GetAttr(type);
			if(attrKey != null)
			{
				// 特殊情况减少BUFF和减少属性求的是倍率,类似(0.8活力,0.2活力减少 和 1,1活力)
				Fix64 attrValue = calValue;
				// With isReduce, a calValue of 0.2 sets the attribute to 0.8.
				if (isReduce) attrValue = Fix64.one - calValue;
				// The group key is built from 101 and the buff type, so each buff type has its own
				// group, and SetAttr overwrites it instead of adding to it.
				AttrGroup group = Groups.GetGroup(AttrType.BuildKey(101, type));
				group.SetAttr(attrKey, attrValue);
			}
			else
			{
				// Buff types with no bound attribute key set an ability tag directly to the
				// accumulated value.
				AbilityTag ability = BuffBindAttrConfigCategory.Instance.GetAbility(type);
				Ability.SetAbility(ability, calValue);
			}

			// The stored value is always calValue, even when the attribute received one minus
			// calValue.
			this.BuffDict[type].Value = calValue;
		}

		/// <summary>
		/// 获取buff的实际值
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public override Fix64 GetBuffValue(int type)
		{
			if (BuffDict == null || !BuffDict.ContainsKey(type))
			{
				return Fix64.zero;
			}
			return BuffDict[type].Value;
		}

		/// <summary>
		/// 将获取buff的实际Fix64值* 100 int化
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public override int GetBuffIntValue(int type)
		{
			Fix64 buffValue = GetBuffValue(type);
			// Scales by 100 to get an integer, so a buff of 0.25 gives 25.
			return (buffValue * 100f).int_value;
		}
		#endregion

		#region 站位
		/// <summary>
		/// 上下阵后
		/// </summary>
		protected void AfterTeamReady()
		{
			// The side comes from the team data. Reading Floor and Column through their properties
			// refills the caches.
			IsRight = IsRightNow = m_TeamData.IsRightSide;
			m_Floor = (int)Floor;
			m_Column = (int)Column;
			if (this.IsBattleCastle)
			{
				int slotStep = SingleComponent<SlotHelper>.Instance.GetSlotStep(this.Level, UnitId);
				// The slot step is written as three digits, so a step of 7 gives the anim key
				// "007" and the hit key "007_Hit".
				AnimKey = slotStep.ToString("D3");
				HitAnimKey = SimpleString.GetString(AnimKey, "_Hit");
			}

			if (this.IsCastle)
			{
				RefreshShapeModel();
			}
		}

		/// <summary>
		/// 开战前
		/// </summary>
		protected void BeforeReadyBattle()
		{
			// 英雄看位置自动判空[无人机位置是不变的] Site以实际为准
			// 刷怪需要先保存原本设计好的层数,因此这里判断层数是可以的，后面亡灵也需要改
			if (this.IsTeamUnit && this.IsGuard)
			{
				int site = (int)this.Site;
				// Floor 1 maps to site 1 and every other floor maps to site 2. The land flag is
				// true unless the site equals BattleSite.Air.
				if (m_Floor == 1)
				{
					site = 1; // 地面
				}
				else
				{
					site = 2; // 空中
				}

				this.m_IsLand = site != (int) BattleSite.Air;
				this.m_IsAir = !this.m_IsLand;
				
				SubUnit subUnit = BattleField.GetUnit(this.Id);
				// The running SubUnit is moved to the new site through the battlefield registry.
				BattleField.BattleUnit.ChangeSite(subUnit, (BattleSite) site);
			}
		}

		/// <summary>
		/// 单位创建后
		/// </summary>
		public void AfterCreate()
		{
			// Uses the same floor-to-site mapping as BeforeReadyBattle, but for any guard, and it
			// writes Site directly instead of moving a SubUnit.
			this.m_Floor = (int)this.Floor;
			this.m_Column = (int)this.Column;
			if (this.IsGuard)
			{
				int site = (int) this.Site;
				if (m_Floor == 1)
				{
					site = 1; // 地面
				}
				else
				{
					site = 2; // 空中
				}
				this.m_IsLand = site != (int) BattleSite.Air;
				this.m_IsAir = !this.m_IsLand;
				this.Site = site;
			}
		}

		/// <summary>
		/// 刷新实际层数
		/// </summary>
		/// <param name="pos"></param>
		public void RefreshFloor(Fix3 pos)
		{
			// The checks run in order: no SubUnit or a castle unit gives the design floor, as does
			// a land site while IsLand. After that the SubUnit's position decides: InLand gives
			// Land, InMiddle gives 2, and anything else gives 3.
			if (this.SubUnit == null || this.IsCastleUnit)
			{
				this.RealFloor = this.Floor;
				return;
			}

			if (this.Site == (int) BattleSite.Land && this.IsLand)
			{
				this.RealFloor = this.Floor;
				return;
			}
			if (this.SubUnit.InLand)
			{
				this.RealFloor = (int)BattleSite.Land;
				return;
			}

			if (this.SubUnit.InMiddle)
			{
				this.RealFloor = 2; // 中层
				return;
			}

			this.RealFloor = 3; // 空中
		}
		#endregion

		/// <summary>
		/// 刷新神装
		/// </summary>
		public override void RefreshDress()
		{
			base.RefreshDress();
			
			if (this.TeamData == null)
			{
				return;
			}

			// A negative recorded index falls back to 0, so -1 applies dress model 0.
			this.ApplyDressModel(Math.Max(0, GetRecordDressIndex()));
		}
	}
}
