/*
 * Builds and keeps up to date a HeroData's attribute state from the configuration of the unit it
 * belongs to. Create takes a HeroData (from the pool when isPool is set), attaches the unit,
 * builds its character attributes from the unit config, then runs Refresh and InitPower in that
 * order. Refresh writes raw config values and zeroed fixed attributes into group 30 through
 * SetEnsureGroupAttr, which also seeds any attribute the character attribute object lacks.
 * RefreshGrowAttr later overwrites seven of those group-30 stats with values scaled by quality,
 * level and level step, and RefreshData rebinds the data to another unit and repeats the refresh.
 */
using ETModel;

namespace ETHotfix
{
    public static class HeroDataExtensions
    {
        public static HeroData Create(UnitEns unitEns, bool isPool = false)
        {
            // The same isPool flag is passed on to Attr.Init and self.Init below.
            HeroData self = Pool<HeroData>.Take(isPool);
            self.Unit = unitEns;
            self.Attr = CharacterAttrLogic.Create(self.Unit.Config());
            self.Attr.Init(isPool);
            self.Init(isPool);
            // Refresh runs before InitPower so that AtnScore, IntScore and the seeded attributes
            // exist when InitPower reads them.
            self.Refresh();
            self.InitPower();
            return self;
        }

        public static void Refresh(this HeroData self)
        {
            self.RefreshAtkType();

            // Power gets the domain and unit IID on every refresh, so rebinding through
            // RefreshData also points Power at the new unit.
            self.Power.Domain = ((IRoleEntity)self.Unit).Domain;
            self.Power.UnitIId = self.Unit.IID;
            // Base numbers come from the table entry for UnitId, while the close-range flag and
            // body width come from self.Unit.Config().
            UnitConfig cfg = UnitConfigCategory.Instance.Get(self.Unit.UnitId);
            bool isClose = self.Unit.Config().IsClose;
            // Only raw config numbers are written here; growth is applied separately by
            // RefreshGrowAttr into the same group id.
            self.Groups.Refresh(30L, (group) => {
                self.SetEnsureGroupAttr(group, "Hp", cfg.Hp);
                self.SetEnsureGroupAttr(group, "Atn", cfg.Atn);
                self.SetEnsureGroupAttr(group, "Def", cfg.Def);
                self.SetEnsureGroupAttr(group, "Int", cfg.Int);
                self.SetEnsureGroupAttr(group, "Res", cfg.Res);
                self.SetEnsureGroupAttr(group, "Speed", cfg.Speed);
                self.SetEnsureGroupAttr(group, "AtkSpeed", cfg.AtkSpeed);
                // Crit is configured as a percentage, so 25 becomes 0.25; Block and BreakBlock
                // below are scaled the same way, so 15 becomes 0.15.
                self.SetEnsureGroupAttr(group, "Crit", Fix64.New(cfg.Crit / 100.0f));
                // Close-range units add their body width to attack range: AtkArea 2 with BodyWidth
                // 1 gives 3, while other units get AtkArea alone.
                self.SetEnsureGroupAttr(group, "AtkArea", cfg.AtkArea + (isClose ? self.Unit.Config().BodyWidth : Fix64.zero));
                self.SetEnsureGroupAttr(group, "AtkCount", cfg.AtkCount);
                self.SetEnsureGroupAttr(group, "AtkWave", cfg.AtkWave);
                self.SetEnsureGroupAttr(group, "SputArea", cfg.SputArea);
                self.SetEnsureGroupAttr(group, "SputDamage", cfg.SputDamage);
                self.SetEnsureGroupAttr(group, "HitSputArea", cfg.HitSputArea);
                self.SetEnsureGroupAttr(group, "HitSputDamage", cfg.HitSputDamage);
                self.SetEnsureGroupAttr(group, "HitValue", cfg.HitValue);
                self.SetEnsureGroupAttr(group, "DodgeValue", cfg.DodgeValue);
                self.SetEnsureGroupAttr(group, "Block", cfg.Block / Fix64.hundred);
                self.SetEnsureGroupAttr(group, "BreakBlock", cfg.BreakBlock / Fix64.hundred);

                //固定属性
                self.SetEnsureGroupAttr(group, "DamageReduce", 0);
                // Each fixed attribute is written as zero, so it exists in the group and, through
                // SetEnsureGroupAttr, in Attr even though the config has no column for it.
                self.SetEnsureGroupAttr(group, "AtnReduce", 0);
                self.SetEnsureGroupAttr(group, "IntReduce", 0);
                self.SetEnsureGroupAttr(group, "CritResist", 0);
                self.SetEnsureGroupAttr(group, "CritDamage", 0);
                self.SetEnsureGroupAttr(group, "Damage", 0);
                self.SetEnsureGroupAttr(group, "ToAirDamage", 0);
                self.SetEnsureGroupAttr(group, "ToLandDamage", 0);
                self.SetEnsureGroupAttr(group, "BossDamage", 0);
                self.SetEnsureGroupAttr(group, "LadderDamage", 0);
                self.SetEnsureGroupAttr(group, "Cure", 0);
                self.SetEnsureGroupAttr(group, "ShieldPercent", 0);
                self.SetEnsureGroupAttr(group, "DefThrough", 0);
                self.SetEnsureGroupAttr(group, "ResThrough", 0);
                self.SetEnsureGroupAttr(group, "ToLandDamageReduce", 0);
                self.SetEnsureGroupAttr(group, "ToAirDamageReduce", 0);
                self.SetEnsureGroupAttr(group, "BossDamageDec", 0);
                self.SetEnsureGroupAttr(group, "PlayerDamage", 0);
                self.SetEnsureGroupAttr(group, "PlayerDamageDec", 0);
                self.SetEnsureGroupAttr(group, "ToAbnormalDamage", 0);
                self.SetEnsureGroupAttr(group, "AbnormalDamageReduce", 0);
                // The spirit power attributes are zeroed in the same way.
                foreach (string attr in SpiritPowerAttrs)
                    self.SetEnsureGroupAttr(group, attr, 0);
            });

            // Runs after the group callback so the unit's attribute refresh sees the new group-30
            // values.
            self.Unit.RefreshUnitAttr();
        }

        /// <summary>
        /// Eight names, four damage-increase and four damage-reduction entries, one per listed
        /// role; Refresh zeroes each of them.
        /// </summary>
        public static readonly string[] SpiritPowerAttrs = {
            // 伤害加深
            "SummonerToDamage",  "MageToDamage", "ArcherToDamage", "SupplyToDamage",
            // 减伤抗性
            "SummonerFromReduce", "MageFromReduce", "ArcherFromReduce", "SupplyFromReduce"
        };

        /// <summary>
        /// The configured Atk power weight goes to AtnScore for Mechanical attackers and to
        /// IntScore for Mysticism attackers, and the other score is set to 0; any other AtkType
        /// leaves both scores as they were.
        /// </summary>
        public static void RefreshAtkType(this HeroData self)
        {
            UnitConfig cfg = self.Unit.Config();
            Fix64 l_Attr = AttrPowerConfigCategory.Instance.GetAttrPower("Atk");
            switch (cfg.AtkType)
            {
                case AtkType.Mechanical:
                    self.AtnScore.Value = l_Attr;
                    self.IntScore.Value = 0;
                    break;
                case AtkType.Mysticism:
                    self.AtnScore.Value = 0;
                    self.IntScore.Value = l_Attr;
                    break;
            }
        }

        public static void RefreshData(this HeroData self, UnitEns unitEns)
        {
            self.Unit = unitEns;
            // The attribute object's config data is refreshed from the new unit before Refresh
            // rewrites the group values.
            CharacterAttr attr = self.Attr as CharacterAttr;
            attr.RefreshData(unitEns.Config());
            self.Refresh();
        }

        public static void Clear(this HeroData self)
        {
            self.Groups.ClearAll();
        }

        /// <summary>
        /// Overwrites seven stats in group 30 with grown values; a later Refresh writes raw config
        /// values back to these keys, so this must be called again after it.
        /// </summary>
        public static void RefreshGrowAttr(this HeroData self)
        {
            SetConfigAttr(self, "Hp");
            SetConfigAttr(self, "Atn");
            SetConfigAttr(self, "Int");
            SetConfigAttr(self, "Def");
            SetConfigAttr(self, "Res");
            SetConfigAttr(self, "HitValue");
            SetConfigAttr(self, "DodgeValue");
        }

        static void SetConfigAttr(this HeroData self, string type)
        {
            Fix64 value = self.GetConfigAttr(type);
            self.Groups.SetGroupValue(30L, type, value, true);
        }

        static Fix64 GetConfigAttr(this HeroData self, string type)
        {
            UnitConfig cfg = self.Unit.Config();
            UnitGrowConfig growConfig = UnitGrowConfigCategory.Instance.Get(cfg.GrowConfig);

            //self.Unit.Link 大于0需要读所绑定的英雄信息, 0是读自己的信息
            int quality = 0;
            // Defaults for an unlinked, non-resonating unit: level 1 is replaced below, and
            // levelStep keeps the unit's own step.
            int level = 1;
            int levelStep = self.Unit.LevelStep;
            // A linked unit takes quality from its target, and level and step either from
            // resonance or from the target, then clamps both to its own limits.
            if (self.Unit.Link > 0)
            {
                UnitEns targetUnit = ((IRoleEntity)self.Unit).Domain.GetUnit(self.Unit.Link);
                quality = targetUnit.Quality;
                bool isResonate = ((IRoleEntity)self.Unit).Domain.IsResonate(targetUnit.IID);
                level = isResonate ? ((IRoleEntity)self.Unit).Domain.ResonanceInfo.GetEffectiveUnitLevel() : targetUnit.Level;
                levelStep = isResonate ? ((IRoleEntity)self.Unit).Domain.ResonanceInfo.GetEffectiveUnitLevelStep() : targetUnit.LevelStep;
                level = self.Unit.ClampInheritedLevel(level);
                levelStep = self.Unit.ClampInheritedLevelStep(levelStep);
            }
            else
            {
                // An unlinked unit uses its own quality; under resonance it takes the clamped
                // effective level and step, otherwise its own Level with its own LevelStep,
                // unclamped.
                quality = self.Unit.Quality;
                if (((IRoleEntity)self.Unit).Domain.IsResonate(self.Unit.IID))
                {
                    level = self.Unit.ClampInheritedLevel(((IRoleEntity)self.Unit).Domain.ResonanceInfo.GetEffectiveUnitLevel());
                    levelStep = self.Unit.ClampInheritedLevelStep(((IRoleEntity)self.Unit).Domain.ResonanceInfo.GetEffectiveUnitLevelStep());
                }
                else
                {
                    level = self.Unit.Level;
                }
            }

            // Quality and growth factors depend on unit type, the resolved quality, level and
            // step, and the attribute name.
            Fix64 qualityFactor = SingleComponent<UnitHelper>.Instance.GetQualityFactor(cfg.UnitType, cfg.Id, quality, type);
            Fix64 configValue = cfg.GetValue(type);
            Fix64 growValue = growConfig.GetValue(type);
            Fix64 growFactor = SingleComponent<UnitHelper>.Instance.GetGrowFactor(cfg.UnitType, level, levelStep, type, false);

            //强制兼容没配的属性
            if (qualityFactor == Fix64.zero)
                qualityFactor = Fix64.one;

            // The base config value, grow config value, quality factor and growth factor are
            // combined by UnitHelper.GetConfigAttr for this attribute.
            return SingleComponent<UnitHelper>.Instance.GetConfigAttr(type, configValue, growValue, qualityFactor, growFactor);
        }

        /// <summary>
        /// The group always takes the value, but Attr.Refresh is called only when Attr lacks the
        /// attribute, seeding it from the group's GetPValue; attributes Attr already has are left
        /// as they are.
        /// </summary>
        static void SetEnsureGroupAttr(this HeroData self, AttrGroup group, string attr, Fix64 value)
        {
            group.SetAttr(attr, value);
            if (!self.Attr.CheckAttr(attr))
            {
                self.Attr.Refresh(attr, group.GetPValue(attr));
            }
        }

        /// <summary>
        /// Registers each attribute from the power config for this unit type with Power; a null or
        /// empty list registers nothing.
        /// </summary>
        static void InitPower(this HeroData self)
        {
            UnitConfig cfg = self.Unit.Config();
            var attrs = AttrPowerConfigCategory.Instance.GetAttrs(cfg.UnitType);
            if (attrs == null || attrs.Count <= 0)
                return;
            foreach (var attr in attrs)
            {
                BaseAttr baseAttr = null;
                switch (attr.Item1)
                {
                    // Defend entries are skipped and register nothing.
                    case "Defend":
                        break;
                    case "Atk":
                        // Both Int and Atn are registered, but only the score matching the attack
                        // type is nonzero after RefreshAtkType.
                        self.Power.RefreshPower(self.Attr.GetBaseAttr("Int"), self.IntScore);
                        self.Power.RefreshPower(self.Attr.GetBaseAttr("Atn"), self.AtnScore);
                        break;
                    default:
                        baseAttr = self.Attr.GetBaseAttr(attr.Item1);
                        // Other attributes are registered with the weight configured for them in
                        // Item2.
                        self.Power.RefreshPower(baseAttr, attr.Item2);
                        break;
                }
            }


            return;
        }
    }
}
