/*
 * Rebuilds a role's cultivation attribute groups in self.Groups from its domain state and the
 * static config tables, with one method per bonus source. RefreshAllAttr runs every source
 * refresher in a fixed sequence. Many refreshers clear their own group key first, gather values
 * into a pooled dictionary or an AttribCfg, and hand them to a Groups method or to
 * ExtTeamAttrHelper. Several sources also have a per-item overload (one collection, one stele or
 * altar map, one zodiac job), so a single item can be rebuilt without redoing the rest.
 * UpdateGroupsToHero then copies the accumulated groups onto a Charater.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ETModel;
using Pool = ETModel.Pools;

namespace ETHotfix
{
	/// <summary>
	/// Holds no fields of its own: all state lives in the RoleCultivateData passed as self, in its
	/// Domain, and in the config category singletons.
	/// </summary>
	public static class PlayerCultivateDataExtensions
	{
		/// <summary>
		/// The Conditional attributes mean calls to this method are compiled in only when GAMEDEBUG
		/// or SERVERDEBUG is defined. The body is empty, so even then a call does nothing.
		/// </summary>
		[Conditional("GAMEDEBUG")]
		[Conditional("SERVERDEBUG")]
		public static void RefreshAttrLog(string tag, bool isStart, int unitId, bool isEnemy = false)
		{
		}

		/// <summary>
		/// Pushes every attribute of every group to the character, making one Refresh call per
		/// key/value pair. An attribute name that appears in several groups is passed once per
		/// group, so Refresh receives each group's value separately rather than a merged total.
		/// </summary>
		public static void UpdateGroupsToHero(this RoleCultivateData self, Charater charater, int unitId = 0)
		{
			var keys = self.Groups.Groups.Keys;

			foreach (var key in keys)
			{
				var dict = self.Groups.Groups[key].Attrs;

				foreach (var kvp in dict)
				{
					charater.Refresh(kvp.Key, kvp.Value);
				}
			}
		}

		/// <summary>
		/// Full rebuild that reads the current domain state for each source. It should be called
		/// after changes that affect several sources; a single changed source can instead call its
		/// own refresher.
		/// </summary>
		public static void RefreshAllAttr(this RoleCultivateData self)
		{
			RefreshCollectAttr(self);
			RefreshCollectValueAttr(self);
			RefreshPictureAttr(self);
			RefreshVIPAttr(self);
			RefreshBlessAttr(self);
			RefreshEngineAttr(self);
			RefreshShapesAttr(self);
			RefreshShapeFetter(self);
			RefreshZodiacAttr(self);
			RefreshPartAddtionAttr(self);
			RefreshDressAddtionAttr(self);
			RefreshAppellationAddtionAttr(self);
			RefreshPlayerImageAttr(self);
			RefreshCastlePeakGodAttr(self);
			RefreshWorldTreeAttr(self);
			RefreshThroneFetter(self);
			RefreshEngineTalent(self);
			RefreshFishingAttr(self);
			RefreshFishRodAttr(self);
			RefreshFishsAttr(self);

			RefreshTitleLevelAttr(self);

			RefreshDrone(self);

			RefreshHeroSpirit(self);

			// The stele and altar steps use the all-maps variants, which share one AttribCfg per
			// source and rebuild maps 1 through MaxMap only.
			RefresshCollectSteleAttr(self);
			RefreshOriginAltarAttr(self);

			RefreshEngramForgeAttr(self);

			RefreshEngramForgeItemAttr(self);
			RefreshEngramForgeCustomAttr(self);
			RefreshEngramForgeDrawAttr(self);
		}

		/// <summary>
		/// Rebuilds the group of each active collection, sharing one AttribCfg across them.
		/// Inactive collections are skipped, and their existing groups are not cleared here.
		/// </summary>
		public static void RefreshCollectAttr(this RoleCultivateData self)
		{
			using (var cfg = AttribCfg.Create())
			{
				foreach (CollectionEns collection in self.Domain.Collections.Values)
				{
					if (collection.IsActive)
					{
						RefreshCollectAttr(self, collection, cfg);
					}
				}
			}
		}
        /// <summary>
        /// Clears the shared collection-value group (sub key 0). It then re-adds one bonus for each
        /// CollectValueAttrConfig entry that the profile marks as earned.
        /// </summary>
        public static void RefreshCollectValueAttr(this RoleCultivateData self)
        {
            //刷新图鉴值属性加成
            long attrType = AttrType.BuildKey(AttrType.COLLECTION, 0);

            self.Groups.Clear(attrType);

            using var cfg = AttribCfg.Create();
            foreach (var item in CollectValueAttrConfigCategory.Instance.Values)
            {
                if (self.Domain.Profile.IsCollectAttrBonus(item.Id))
                {
                    // The cfg fields are set inside the loop, so each RefreshCollectValue call
                    // starts from the same type, event flag and sub key.
                    cfg.AttribType = attrType;
                    cfg.IsEvent = true;
                    cfg.SubKey = 0;
                    ExtTeamAttrHelper.RefreshCollectValue(self.Groups, cfg, item.Value, item.Attr); ;
                }
            }
        }
        /// <summary>
        /// Rebuilds only the collections that the config links to one global attribute requirement,
        /// so a change to that requirement touches just those groups. A null id set means no
        /// collection is linked, and nothing happens.
        /// </summary>
        public static void RefreshCollectAttr(this RoleCultivateData self, GlobalAttrRequire gaRequire)
		{
			Dictionary<int, bool> ids = CollectionConfigCategory.Instance.GetAttrCollections((int) gaRequire);
			if (ids == null)
			{
				return;
			}

			foreach (int id in ids.Keys)
			{
				CollectionEns collection = self.Domain.Collections.Get(id);
				if (collection == null || !collection.IsActive)
				{
					continue;
				}

				// No cfg is passed here, so each collection creates and disposes its own
				// AttribCfg.
				RefreshCollectAttr(self, collection);
			}
		}

		/// <summary>
		/// Rebuilds one collection's group under the key built from COLLECTION and the collection
		/// ID. A passed cfg is only borrowed; one is created and disposed here only when none is
		/// given, so a caller's cfg stays usable. When the module is locked the method returns
		/// before clearing, and the old group remains.
		/// </summary>
		public static void RefreshCollectAttr(this RoleCultivateData self, CollectionEns collection, AttribCfg cfg = null)
		{
			bool isUnlock = self.Domain.IsUnlock((int)ModuleId.Collection);
			if (!isUnlock)
			{
				return;
			}

			bool isWithoutCfg = cfg == null;
			if (isWithoutCfg)
			{
				cfg = AttribCfg.Create();
			}

			long attrType = AttrType.BuildKey(AttrType.COLLECTION, collection.ID);

			self.Groups.Clear(attrType);
			cfg.AttribType = attrType;
			cfg.IsEvent = true;
			// The lambda lets RefreshCollection look up the current GlobalAttr record for any
			// requirement on demand, instead of receiving precomputed values.
			ExtTeamAttrHelper.RefreshCollection(self.Groups, cfg, collection, (GlobalAttrRequire attrRequire) => self.Domain.GetRecord(RecordType.GlobalAttr, (int) attrRequire));

			if (isWithoutCfg)
			{
				cfg?.Dispose();
			}
		}


		/// <summary>
		/// Rebuilds stele maps 1 through MaxMap inclusive with one shared AttribCfg. Groups of maps
		/// beyond MaxMap are not touched.
		/// </summary>
		public static void RefresshCollectSteleAttr(this RoleCultivateData self)
		{
			using (var cfg = AttribCfg.Create())
			{
				for (int i = 1; i <= self.Domain.CollectionStele.MaxMap; i++)
				{
					RefreshCollectSteleMapAttr(self, i, cfg);
				}
			}
		}
		/// <summary>
		/// Rebuilds maps 1 through MaxMap, each with its own AttribCfg, then clears the groups of
		/// maps from MaxMap + 1 up to MaxId - 1. Example: MaxMap 3 and MaxId 6 rebuild maps 1 to 3
		/// and clear maps 4 and 5.
		/// </summary>
		public static void RefreshCollectSteleMapAttr(this RoleCultivateData self)
		{
			for (int i = 1; i <= self.Domain.CollectionStele.MaxMap; i++)
			{
				RefreshCollectSteleMapAttr(self, i);
			}

			int maxId = CollectionSteleConfigCategory.Instance.MaxId;
			for (int i = self.Domain.CollectionStele.MaxMap + 1; i < maxId; i++)
			{
				long attrType = AttrType.BuildKey(AttrType.COLLECTION_STELE, i);
				self.Groups.Clear(attrType);
			}
		}

		/// <summary>
		/// Clears the map's group and re-adds one entry per node that the domain marks active. A
		/// node is identified by CollageHelper.GetNodeKey of the map number and the node's
		/// coordinate. When the module is locked the method returns before clearing.
		/// </summary>
		public static void RefreshCollectSteleMapAttr(this RoleCultivateData self, int map, AttribCfg cfg = null)
		{
			bool isUnlock = self.Domain.IsUnlock((int)ModuleId.CollectionStele);
			if (!isUnlock)
			{
				return;
			}

			long attrType = AttrType.BuildKey(AttrType.COLLECTION_STELE, map);

			self.Groups.Clear(attrType);

			bool isWithoutCfg = cfg == null;
			if (isWithoutCfg)
			{
				cfg = AttribCfg.Create();
			}

			cfg.AttribType = attrType;
			cfg.IsEvent = true;

			var mapInfo = CollectionSteleMapConfigCategory.Instance.GetMapInfo(map);
			var nodes = mapInfo.Nodes;
			foreach (var item in nodes.Values)
			{
				int key = CollageHelper.GetNodeKey(map, item.Coordinate());
				if (self.Domain.CollectionStele.IsNodeActive(key))
				{
					ExtTeamAttrHelper.RefreshCollectionStele(self.Groups, cfg, key);
				}
			}

			if (isWithoutCfg)
			{
				cfg?.Dispose();
			}
		}

		/// <summary>
		/// Sums the picture bonuses of all heroes into three keys, HeroHp, HeroAtk and HeroDefend,
		/// then passes the totals to Groups. Nothing happens while the Picture module is locked.
		/// </summary>
		public static void RefreshPictureAttr(this RoleCultivateData self)
		{
			bool isUnlock = self.Domain.IsUnlock((int)ModuleId.Picture);
			if (!isUnlock)
			{
				return;
			}

			var zongHeDict = Pool.GetDict<string, Fix64>();
			try
			{
				var heros = UnitConfigCategory.Instance.GetAllHero();
				foreach (var unitId in heros)
				{
					// A PictureToQuality record of 0 means the hero has no picture quality, so it
					// adds nothing.
					int quality = self.Domain.GetRecord(RecordType.PictureToQuality, unitId);
					if (quality == 0)
					{
						continue;
					}

					Fix64 hp = (Fix64)UnitPictureConfigCategory.Instance.GetPictureValue(unitId, PictureValueType.Hp, quality);
					Fix64 atk = (Fix64)UnitPictureConfigCategory.Instance.GetPictureValue(unitId, PictureValueType.Attack, quality);
					Fix64 def = (Fix64)UnitPictureConfigCategory.Instance.GetPictureValue(unitId, PictureValueType.Defend, quality);

					// Every hero adds into the same three keys, so the dictionary ends up holding
					// totals across all heroes, not per-hero values.
					zongHeDict.AddValue("HeroHp", hp);
					zongHeDict.AddValue("HeroAtk", atk);
					zongHeDict.AddValue("HeroDefend", def);
				}

				self.Groups.RefreshPictureAttr(zongHeDict);
			}
			finally
			{
				// Released in finally, so the pooled dictionary is returned even if a config
				// lookup throws.
				Pool.Release(zongHeDict);
			}
		}
		/// <summary>
		/// Same pattern as the stele refresh: rebuilds altar maps 1 through MaxMap with one shared
		/// AttribCfg.
		/// </summary>
		public static void RefreshOriginAltarAttr(this RoleCultivateData self)
		{
			using (var cfg = AttribCfg.Create())
			{
				for (int i = 1; i <= self.Domain.OriginAltarInfo.MaxMap; i++)
				{
					RefreshOriginAltarMapAttr(self, i, cfg);
				}
			}
		}
		/// <summary>
		/// Rebuilds maps 1 through MaxMap, then clears the groups of maps MaxMap + 1 up to
		/// OriginAltarMapConfigCategory MaxId - 1.
		/// </summary>
		public static void RefreshOriginAltarMapAttr(this RoleCultivateData self)
		{
			for (int i = 1; i <= self.Domain.OriginAltarInfo.MaxMap; i++)
			{
				RefreshOriginAltarMapAttr(self, i);
			}

			int maxId = OriginAltarMapConfigCategory.Instance.MaxId;
			for (int i = self.Domain.OriginAltarInfo.MaxMap + 1; i < maxId; i++)
			{
				long attrType = AttrType.BuildKey(AttrType.ORIGIN_ALTAR, i);
				self.Groups.Clear(attrType);
			}
		}

		public static void RefreshOriginAltarMapAttr(this RoleCultivateData self, int map, AttribCfg cfg = null)
		{
            // The gate is ModuleId.ResearchInstitute. While it is locked the method returns before
            // clearing, so the map's previous group remains.
            bool isUnlock = self.Domain.IsUnlock((int)ModuleId.ResearchInstitute);
            if (!isUnlock)
			{
				return;
			}

			long attrType = AttrType.BuildKey(AttrType.ORIGIN_ALTAR, map);

			self.Groups.Clear(attrType);

			bool isWithoutCfg = cfg == null;
			if (isWithoutCfg)
			{
				cfg = AttribCfg.Create();
			}

			cfg.AttribType = attrType;
			cfg.IsEvent = true;

			var mapInfo = OriginAltarMapConfigCategory.Instance.GetMapInfo(map);
			var nodes = mapInfo.Nodes;
			foreach (var item in nodes.Values)
			{
				// Node keys come from OriginAltarMapInfo.GetNodeKey, not CollageHelper, so the
				// keys here must match how OriginAltarInfo stores active nodes.
				int key = OriginAltarMapInfo.GetNodeKey(map, item.Coordinate());
				if (self.Domain.OriginAltarInfo.IsNodeActive(key))
				{
					ExtTeamAttrHelper.RefreshOriginAltar(self.Groups, cfg, key);
				}
			}

			if (isWithoutCfg)
			{
				cfg?.Dispose();
			}
		}

		public static void RefreshVIPAttr(this RoleCultivateData self)
		{
			// Clears group key 13, then refills it from the current charge level.
			self.Groups.Clear(13L);
			int level = self.Domain.Charge.Level;
			self.Groups.RefreshVipAttr(level);
		}

		public static void RefreshBlessAttr(this RoleCultivateData self)
		{
			self.Groups.Clear(AttrType.BLESS);
			self.Groups.RefreshBlessAttr(self.Domain.Profile.BlessLevel);
		}

		/// <summary>
		/// Maps each optimal Flag part's unit id, as a string, to its quality in a new DData, then
		/// lets Groups turn that into bonuses.
		/// </summary>
		public static void RefreshPartAddtionAttr(this RoleCultivateData self)
		{
			DData highQualityPartLevels = new DData();
			List<UnitEns> parts = self.Domain.UnitContainer.GetOptimalParts(UnitType.Flag);
			for (int i = 0; i < parts.Count; i++)
			{
				highQualityPartLevels.Add(parts[i].UnitId.ToString(), parts[i].Quality);
			}

			self.Groups.RefreshPartAddtionAttr(highQualityPartLevels);
		}

		public static void RefreshEngineAttr(this RoleCultivateData self)
		{
			// No group is cleared first here; any clearing is left to Groups.RefreshEngineAttr.
			self.Groups.RefreshEngineAttr(self.Domain.Profile.EngineLevel);
		}

		/// <summary>
		/// Accumulates the attributes of every shape, then the artisan bonus, into one pooled
		/// dictionary for the SHAPE group. When ShapeFactory is locked, RefreshOwenShapeAttr adds
		/// nothing and the artisan level passed on is 0.
		/// </summary>
		public static void RefreshShapesAttr(this RoleCultivateData self)
		{
			var zongHeDict = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (ShapeEns ens in self.Domain.ShapeContainer.Values)
				{
					self.RefreshOwenShapeAttr(ens, zongHeDict);
				}

				bool isUnlock = self.Domain.IsUnlock((int)ModuleId.ShapeFactory);
				int level = isUnlock ? self.Domain.Profile.ArtisanLevel : 0;
				SingleComponent<CastleHelper>.Instance.FillArtisanAttr(level, zongHeDict);

				self.Groups.RefreshShapeAttr(AttrType.SHAPE, zongHeDict);
			}
			finally
			{
				Pool.Release(zongHeDict);
			}
		}

		/// <summary>
		/// Adds one shape's attributes into attrs: the shape attributes computed with the factory's
		/// Exchange factor for the current artisan level, followed by the extra attributes of the
		/// shape's current star.
		/// </summary>
		public static void RefreshOwenShapeAttr(this RoleCultivateData self, ShapeEns shapeEns, Dictionary<string, Fix64> attrs)
		{
			if (!self.Domain.IsUnlock((int)ModuleId.ShapeFactory))
			{
				return;
			}

			var config = ShapeFactoryConfigCategory.Instance.Get(self.Domain.Profile.ArtisanLevel);
			// A missing factory config gives a factor of 0 instead of a null dereference.
			Fix64 factor = (Fix64)(config?.Exchange ?? 0);

			SingleComponent<CastleHelper>.Instance.GetShapeAttrs(shapeEns.ClassId, shapeEns, factor, attrs);

			ShapesConfig shapesConfig = ShapesConfigCategory.Instance.Get(shapeEns.ClassId);
			ShapesStarConfig starCfg = shapesConfig.GetStarConfig(shapeEns.Star);
			starCfg.GetExtAttrs(attrs);
		}

		/// <summary>
		/// Sums the attributes of every shape fetter whose level is above 0 into the SHAPE_FETTER
		/// group. The config is looked up with the level itself, whereas RefreshThroneFetter passes
		/// level - 1.
		/// </summary>
		public static void RefreshShapeFetter(this RoleCultivateData self)
		{
			int level = 0;
			var keys = ShapeFetterConfigCategory.Instance.Keys;
			var totalAttrs = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (var key in keys)
				{
					level = self.Domain.Profile.GetShapeFetterLevel(key);
					if (level <= 0)
					{
						continue;
					}

					ShapeFetterAttrConfig cfg = ShapeFetterAttrConfigCategory.Instance.GetConfig(key, level);
					List<AttrInfo> attrs = cfg.GetAttrs();

					foreach (var item in attrs)
					{
						totalAttrs.AddValue(item.Attr, item.Value);
					}
				}

				self.Groups.RefreshShapeAttr(AttrType.SHAPE_FETTER, totalAttrs);
			}
			finally
			{
				Pool.Release(totalAttrs);
			}
		}

		/// <summary>
		/// Rebuilds each zodiac job group first, then the stele group.
		/// </summary>
		public static void RefreshZodiacAttr(this RoleCultivateData self)
		{
			foreach (UnitJob job in GlobalConstant.ZodiacJobs)
			{
				RefreshZodiacJobAttr(self, job);
			}
			RefreshZodiacSteleAttr(self);
		}

		/// <summary>
		/// Clears the job's group and re-adds every zodiac config of that job whose level is above
		/// 0, except SkillStar entries. When the module is locked the method returns before
		/// clearing.
		/// </summary>
		public static void RefreshZodiacJobAttr(this RoleCultivateData self, UnitJob job)
		{
			bool isUnlock =  self.Domain.IsUnlock((int)ModuleId.Zodiac);
			if (!isUnlock)
			{
				return;
			}

			long attrType = AttrType.BuildKey(AttrType.ZODIAC, (int)job);

			self.Groups.Clear(attrType);

			List<ZodiacConfig> cfgs = ZodiacConfigCategory.Instance.GetJobAttrs(job);
			foreach (ZodiacConfig cfg in cfgs)
			{
				int level = self.Domain.Zodiac.GetLevel(cfg.Id);
				if (level > 0 && cfg.Type != ZodiacType.SkillStar)
				{
					self.Groups.RefreshZodiac(attrType, cfg.Job, cfg.Group, level);
				}
			}
		}

		/// <summary>
		/// Walks the stele configs in category order and adds, for each, min(StepLv, SteleLevel -
		/// Level) levels of its group. The first config whose Level exceeds SteleLevel ends the
		/// whole method, not just that entry. Example: with SteleLevel 12, a config with Level 10
		/// and StepLv 5 adds 2 levels, and a config with Level 15 stops the walk.
		/// </summary>
		public static void RefreshZodiacSteleAttr(this RoleCultivateData self)
		{
			bool isUnlock =  self.Domain.IsUnlock((int)ModuleId.Zodiac);
			if (!isUnlock)
			{
				return;
			}

			self.Groups.Clear(AttrType.ZODIAC);
			foreach (ZodiacSteleConfig cfg in ZodiacSteleConfigCategory.Instance.Values)
			{
				if (self.Domain.Zodiac.SteleLevel < cfg.Level)
				{
					return;
				}
				int level = System.Math.Min(cfg.StepLv, self.Domain.Zodiac.SteleLevel - cfg.Level);
				// When SteleLevel equals the config's Level the difference is 0, and that entry
				// adds nothing.
				if (level > 0)
				{
					self.Groups.RefreshZodiac(AttrType.ZODIAC, cfg.Group, level);
				}
			}
		}

		/// <summary>
		/// Sums the have-bonuses of every dress the profile holds. Dress ids without a config are
		/// skipped through the null-conditional call.
		/// </summary>
		public static void RefreshDressAddtionAttr(this RoleCultivateData self)
		{
			List<int> dressIds = self.Domain.Profile.GetAllUnitDress();
			var attrs = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (int dressId in dressIds)
				{
					var dressConfig = UnitDressConfigCategory.Instance.Get(dressId);
					dressConfig?.AppendHaveAdd(attrs);
				}

				self.Groups.RefreshDressAttr(attrs);
			}
			finally
			{
				Pool.Release(attrs);
			}
		}

		/// <summary>
		/// Sums the attributes of every additive appellation item. Items without a FigureItemConfig
		/// are skipped.
		/// </summary>
		public static void RefreshAppellationAddtionAttr(this RoleCultivateData self)
		{
			List<int> assetIds = self.Domain.Appellation.GetAllAdditive();
			var attrs = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (var assetId in assetIds)
				{
					var figureItemConfig = FigureItemConfigCategory.Instance.Get(assetId);
					figureItemConfig?.AppendAttrs(attrs);
				}

				self.Groups.RefreshAppellationAttr(attrs);
			}
			finally
			{
				Pool.Release(attrs);
			}
		}

		/// <summary>
		/// Sums the attributes of the figure items that FigureItemConfigCategory reports for the
		/// player's current image.
		/// </summary>
		public static void RefreshPlayerImageAttr(this RoleCultivateData self)
		{
			var assetIds = FigureItemConfigCategory.Instance.GetPlayerImage(self.Domain.Player);
			var attrs = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (var assetId in assetIds)
				{
					var figureItemConfig = FigureItemConfigCategory.Instance.Get(assetId);
					figureItemConfig?.AppendAttrs(attrs);
				}

				self.Groups.RefreshPlayerImageAttr(attrs);
			}
			finally
			{
				Pool.Release(attrs);
			}
		}

		public static void RefreshCastlePeakGodAttr(this RoleCultivateData self)
		{
			self.Groups.RefreshCastlePeakGodAttr(self.Domain.CastlePeakInfo.God);
		}

		public static void RefreshWorldTreeAttr(this RoleCultivateData self)
		{
			self.Groups.RefreshWorldTreeAttr(self.Domain.Profile.WorldTreeLevel);
		}

		/// <summary>
		/// Works like RefreshShapeFetter, but the attribute config is fetched with level - 1, so
		/// fetter level 1 reads config level 0. The result goes to the ENGRAVING group.
		/// </summary>
		public static void RefreshThroneFetter(this RoleCultivateData self)
		{
			int level = 0;
			var keys = ThroneFetterConfigCategory.Instance.Keys;
			var totalAttrs = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (var key in keys)
				{
					level = self.Domain.Profile.GetThroneFetterLevel(key);
					if (level <= 0)
					{
						continue;
					}

					ThroneFetterAttrConfig cfg = ThroneFetterAttrConfigCategory.Instance.GetConfig(key, level - 1);
					List<AttrInfo> attrs = cfg.GetAttrs();

					foreach (var item in attrs)
					{
						totalAttrs.AddValue(item.Attr, item.Value);
					}
				}

				self.Groups.RefreshThroneAttr(AttrType.ENGRAVING, totalAttrs);
			}
			finally
			{
				Pool.Release(totalAttrs);
			}
		}

		/// <summary>
		/// Sums the attributes of each engine talent whose level is above 0. Each talent config
		/// appends its own attributes for that level.
		/// </summary>
		public static void RefreshEngineTalent(this RoleCultivateData self)
		{
			int level = 0;
			var keys = EngineTalentConfigCategory.Instance.Keys;
			var fix64Dict = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (var key in keys)
				{
					level = self.Domain.EngineTalentInfo.GetLevel(key);
					if (level <= 0)
					{
						continue;
					}

					EngineTalentConfig cfg = EngineTalentConfigCategory.Instance.Get(key);
					cfg.AppendAttrs(level, fix64Dict);
				}

				self.Groups.RefreshEngineTalent(AttrType.ENGINE_TALENT, fix64Dict);
			}
			finally
			{
				Pool.Release(fix64Dict);
			}
		}

		/// <summary>
		/// While Fishing is locked the level passed is 0, but the stored rod star is still passed
		/// unchanged.
		/// </summary>
		public static void RefreshFishingAttr(this RoleCultivateData self)
		{
			bool isUnlock = self.Domain.IsUnlock((int)ModuleId.Fishing);
			int fishLevel = isUnlock ? self.Domain.FishingInfo.FishingLevel : 0;

			self.Groups.Clear(AttrType.FISHING);
			self.Groups.RefreshFishingAttr(fishLevel, self.Domain.FishingInfo.FishingRodStar);
		}

		/// <summary>
		/// Same gate as the fishing refresh, but this one uses FishingRodLevel as the level.
		/// </summary>
		public static void RefreshFishRodAttr(this RoleCultivateData self)
		{
			bool isUnlock = self.Domain.IsUnlock((int)ModuleId.Fishing);
			int fishLevel = isUnlock ? self.Domain.FishingInfo.FishingRodLevel : 0;

			self.Groups.Clear(AttrType.FISHING_ROD);
			self.Groups.RefreshFishRodAttr(fishLevel, self.Domain.FishingInfo.FishingRodStar);
		}

		/// <summary>
		/// Skips fish whose quality is Green or lower. Each other fish adds the quality attributes
		/// for its level, and the rod star is passed along with the totals.
		/// </summary>
		public static void RefreshFishsAttr(this RoleCultivateData self)
		{
			self.Groups.Clear(AttrType.FISHS);
			var zongHeDict = Pool.GetDict<string, Fix64>();
			try
			{
				foreach (FishEns fishEns in self.Domain.Fishs.Values)
				{
					FishConfig fish = FishConfigCategory.Instance.Get(fishEns.FishId);
					if (fish.Quality.IsQualitySmallerOrEqual(Quality.Green))
					{
						continue;
					}

					FishQualityAttrConfig fishAttr = fish.GetAttrConfig(fishEns.FishLevel);
					fishAttr.AppendAttrs(zongHeDict);
				}

				self.Groups.RefreshFishsAttr(AttrType.FISHS, zongHeDict, self.Domain.FishingInfo.FishingRodStar);
			}
			finally
			{
				Pool.Release(zongHeDict);
			}
		}

		/// <summary>
		/// While the Figure module is locked, the title level used is 0.
		/// </summary>
		public static void RefreshTitleLevelAttr(this RoleCultivateData self)
		{
			bool isUnlock = self.Domain.IsUnlock((int)ModuleId.Figure);

			int level = isUnlock ? self.Domain.Figure.TitleLevel : 0;
			self.Groups.Clear(AttrType.TITLE_LEVEL);
			self.Groups.RefreshTitleLevelAttr(level);
		}

		/// <summary>
		/// Walks every drone id in the config and adds attributes only for drones the container
		/// returns. Ids for which GetDrone gives null are skipped.
		/// </summary>
		public static void RefreshDrone(this RoleCultivateData self)
		{
			self.Groups.Clear(AttrType.DRONE);
			var zongHeDict = Pool.GetDict<string, Fix64>();
			try
			{
				int[] allIds = DroneConfigCategory.Instance.GetKeys();
				foreach (var id in allIds)
				{
					var ens = self.Domain.DroneContainer.GetDrone(id, false);
					if (ens != null)
					{
						SingleComponent<DroneHelper>.Instance.GetDroneAttr(self.Domain, id, ens.Level, ens.BreakLevel, ens.StarLevel, true, false, zongHeDict);
					}
				}

				self.Groups.RefreshDroneAttr(AttrType.DRONE, zongHeDict);
			}
			finally
			{
				Pool.Release(zongHeDict);
			}
		}


        /// <summary>
        /// Fetches the HERO_SPIRIT group and clears it directly instead of through Groups.Clear,
        /// then refills it from the total weights of the current plan. A null or empty result
        /// leaves the group empty.
        /// </summary>
        public static void RefreshHeroSpirit(this RoleCultivateData self)
		{
			var group = self.Groups.GetGroup(AttrType.HERO_SPIRIT, true);
			group.Clear();

			DData weight = self.Domain.HeroSpiritContainer.GetTotalAttr(self.Domain.HeroSpiritInfo.Plan);
			if (weight != null && weight.Count > 0)
			{
				foreach (string item in weight.Keys)
				{
					bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(item);
					// Integer attributes are added as stored; all others are divided by
					// Fix64.hundred. Example: a stored 250 becomes 2.5 for a non-integer attribute
					// and stays 250 for an integer one.
					group.AddAttr(item, weight.QueryFix64(item) / (isInt ? (Fix64)1 : Fix64.hundred));
				}
			}
		}

		/// <summary>
		/// Draw attributes come from ForgeLevel, while RefreshEngramForgeAttr below uses
		/// BattleLevel.
		/// </summary>
		public static void RefreshEngramForgeDrawAttr(this RoleCultivateData self)
		{
			self.Groups.RefreshEngramForgeDrawAttr(self.Domain.EngramForgeInfo.ForgeLevel);
		}

		public static void RefreshEngramForgeAttr(this RoleCultivateData self)
		{
			self.Groups.RefreshEngramForgeAttr(self.Domain.EngramForgeInfo.BattleLevel);
		}

		public static void RefreshEngramForgeItemAttr(this RoleCultivateData self)
		{
			// Passes the forge info's equip data to Groups, which turns it into item attributes.
			var infoDatas = self.Domain.EngramForgeInfo.GetEquipDatas();
			self.Groups.RefreshEngramForgeItemAttr(infoDatas);
		}

		public static void RefreshEngramForgeCustomAttr(this RoleCultivateData self)
		{
			// Dumps the custom level values of the forge info, bounded by the custom config's
			// MaxId, into a dictionary for Groups.
			var dict = EngramForgeInfo.CustomLevelValue.Dump(
			 self.Domain.EngramForgeInfo
			, EngramForgeCustomConfigCategory.Instance.MaxId
			, null
			);
			self.Groups.RefreshEngramForgeCustomAttr(dict);
		}
	}
}
