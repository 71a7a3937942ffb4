/*
 * Supplies the rule set and value routing behind CharacterAttr. Bind hands Initialize, Refresh and
 * PrintAttr to CharacterAttrRuntimeBridge as one handler set. Initialize rebuilds the unit's
 * AttrRule list from its UnitConfig. Refresh sends a named value to an existing BaseAttr, splits
 * it into component attributes, or creates a new BaseAttr; extended names are resolved only when
 * their SubKey matches the unit's rules. RefreshValue chooses a ratio, plus or extension update
 * from the name prefix and the configs.
 */
using System.Collections.Generic;
using ETModel;
using EnumUnitRace = ETHotfix.UnitRace;
using EnumUnitJob = ETHotfix.UnitJob;
using EnumMonsterType = ETHotfix.MonsterType;

namespace ETHotfix
{
    public static class CharacterAttrLogic
    {
        public static CharacterAttr Create(UnitConfig data)
        {
            // Only the config Id is kept; Initialize later looks up the full UnitConfig by UnitId.
            return new CharacterAttr(data.Id);
        }

        //R绑定属性类方法委托
        public static void Bind()
        {
            CharacterAttrHandlers handlers = new CharacterAttrHandlers(Initialize, Refresh, PrintAttr);
            CharacterAttrRuntimeBridge.Bind(handlers);
        }

        public static void RefreshData(this CharacterAttr self, UnitConfig data)
        {
            self.RefreshData(data.Id);
        }

        //R用于属性的初始化和规则的初始化
        static void Initialize(CharacterAttr self, bool isPool)
        {
            // Rules are rebuilt from the UnitConfig found by the unit's UnitId.
            UnitConfig data = UnitConfigCategory.Instance.Get(self.UnitId);

            // The old rules are disposed before the list is cleared, so a repeated call replaces
            // the rules rather than appending to them.
            self.Rules.ForEach(value => value.Dispose());
            self.Rules.Clear();
            //种族的加成
            if (data.UnitRace != EnumUnitRace.None)
            {
                // Race, job and monster type add a rule only when set. Attack type, unit type and
                // attack kind always add one, and heroes get one more.
                self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(data.UnitRace), isPool));
            }

            //职业的加成
            if (data.UnitJob != EnumUnitJob.None)
            {
                self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(data.UnitJob), isPool));
            }

            //怪物类型
            if (data.MonsterType != EnumMonsterType.None)
            {
                self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(data.MonsterType), isPool));
            }

            //攻击类型（远程，近战，持续）
            self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(data.AtkType), isPool));

            //阵营（友方，敌方）
            self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(data.UnitType), isPool));

            //攻击方式（物攻，魔攻）
            self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(data.IsClose ? UnitAtkKind.Short : UnitAtkKind.Long), isPool));

            //是否英雄
            if (data.IsHero)
            {
                self.Rules.Add(AttrRule.Create(AttrType.GetEnumType(UnitType.Hero), isPool));
            }
        }

        //R根据属性名和属性值来刷新单位的属性数据
        static void Refresh(CharacterAttr self, string attrName, PropertyValue attrValue)
        {
            // Names in the base table are handled here; any other name falls through to the
            // extended table below.
            AttrConfig attrConfig = AttrConfigCategory.Instance.GetConfig(attrName);
            if(attrConfig != null)
            {
                // When the bound attribute already exists, the value is merged into it through
                // RefreshValue under the incoming name.
                if(self.Attrs.TryGetValue(attrConfig.BindAttr, out BaseAttr attr))
                {
                    RefreshValue(attr, attrName, attrConfig.BindAttr, attrValue);
                    return;
                }
                else
                {
                    // There is no BaseAttr for BindAttr yet. Percentage and plus keys are routed
                    // by Key to fixed component attributes, read straight from the Attrs indexer,
                    // so Atn, Int, Def and Res must already exist.
                    switch(attrConfig.Key)
                    {
                        case "G_AtkPercent":
                        case "ExtG_AtkPercent":
                            // A combined attack percentage is split into the physical and magic
                            // percentages under G_ names, so RefreshValue treats both as ratios.
                            // For example, ExtG_AtkPercent updates both Atn and Int with the same
                            // value.
                            RefreshValue(self.Attrs["Atn"], "G_AtnPercent", "Atn", attrValue);
                            RefreshValue(self.Attrs["Int"], "G_IntPercent", "Int", attrValue);
                            return;                           
                        case "G_AtnPercent":
                        case "ExtG_AtnPercent":
                            RefreshValue(self.Attrs["Atn"], "G_AtnPercent", "Atn", attrValue);
                            return;
                        case "G_IntPercent":
                        case "ExtG_IntPercent":
                            RefreshValue(self.Attrs["Int"], "G_IntPercent", "Int", attrValue);
                            return;
                        case "G_DefendPercent":
                        case "ExtG_DefendPercent":
                            // A combined defence percentage likewise splits into Def and Res.
                            RefreshValue(self.Attrs["Def"], "G_DefPercent", "Def", attrValue);
                            RefreshValue(self.Attrs["Res"], "G_ResPercent", "Res", attrValue);
                            return;
                        case "G_DefPercent":
                        case "ExtG_DefPercent":
                            RefreshValue(self.Attrs["Def"], "G_DefPercent", "Def", attrValue);
                            return;
                        case "G_ResPercent":
                        case "ExtG_ResPercent":
                            RefreshValue(self.Attrs["Res"], "G_ResPercent", "Res", attrValue);
                            return;
                        case "AtnPercentPlus":
                            // Plus keys keep their own name, so RefreshValue chooses the plus or
                            // extension path from their config rather than from a G_ prefix.
                            RefreshValue(self.Attrs["Atn"], attrConfig.Key, "Atn", attrValue);
                            return;
                        case "IntPercentPlus":
                            RefreshValue(self.Attrs["Int"], attrConfig.Key, "Int", attrValue);
                            return;
                        case "DefPercentPlus":
                            RefreshValue(self.Attrs["Def"], attrConfig.Key, "Def", attrValue);
                            return;
                        case "ResPercentPlus":
                            RefreshValue(self.Attrs["Res"], attrConfig.Key, "Res", attrValue);
                            return;
                    }

                    //当属性的键是”原始“属性时，刷新其绑定属性（BindAttr ）值
                    switch(attrConfig.BindAttr)
                    {
                        // Combined bind names expand into their two components, each refreshed as
                        // its own attribute. For example, BindAttr Atk refreshes Atn and Int with
                        // the same value.
                        case "Atk":
                            self.Refresh("Atn", attrValue);
                            self.Refresh("Int", attrValue);
                            return;
                        case "AtkPercent":
                            self.Refresh("AtnPercent", attrValue);
                            self.Refresh("IntPercent", attrValue);
                            return;
                        case "Defend":
                            self.Refresh("Def", attrValue);
                            self.Refresh("Res", attrValue);
                            return;
                        case "DefendPercent":
                            self.Refresh("DefPercent", attrValue);
                            self.Refresh("ResPercent", attrValue);
                            return;
                        case "AtkPercentPlus":
                            self.Refresh("AtnPercentPlus", attrValue);
                            self.Refresh("IntPercentPlus", attrValue);
                            return;
                        case "DefendPercentPlus":
                            self.Refresh("DefPercentPlus", attrValue);
                            self.Refresh("ResPercentPlus", attrValue);
                            return;
                        case "AtkPercentDec":
                        case "DefendDec":
                            // For these two bind names, only ids of 15001 or more are refreshed
                            // under the bind name itself; lower ids are dropped.
                            if(attrConfig.Id >= 15001)//写死 处理属性绑定错误的属性
                            {
                                self.Refresh(attrConfig.BindAttr, attrValue);
                            }
                            return;
                        default:
                            {
                                // Any other bind name gets a new BaseAttr holding the value. The
                                // failed TryGetValue above means the key is absent, so Add cannot
                                // collide.
                                BaseAttr bAttr = BaseAttr.Create(attrConfig.BindAttr, attrValue,attrConfig.IsValue);
                                self.Attrs.Add(attrConfig.BindAttr, bAttr);
                                return;
                            }                               
                    }
                }
            }
            else
            {
                ExtAttrConfig extAttrConfig = ExtAttrConfigCategory.Instance.GetConfig(attrName);
                if (extAttrConfig != null)
                {
                    // An extended name applies only when IsMatchRule accepts its SubKey; otherwise
                    // the value is ignored without error.
                    if (self.IsMatchRule(extAttrConfig.SubKey))
                    {
                        var atConfig = AttrConfigCategory.Instance.Get(extAttrConfig.KeyStr);
                        // The value is then refreshed under the base attribute the extended name
                        // points to.
                        self.Refresh(atConfig.Key, attrValue);
                    }
                }
                else
                {
                    // A name found in neither table is an error.
                    throw new System.Exception("not exsit attr : " + attrName);
                }
            }
        }


        static void PrintAttr(CharacterAttr self)
        {
            foreach (KeyValuePair<string, BaseAttr> pair in self.Attrs)
            {
                // Logs each attribute as its initial value followed by its current value.
                Log.Info($"{self.UnitId}:【{pair.Key}:{pair.Value.Initial.Value}-->{pair.Value.Value}】");
            }
        }

        static void RefreshValue(BaseAttr attr,string attrName,string bindName,PropertyValue attrValue)
        {
            var nameConfig = AttrConfigCategory.Instance.GetConfig(attrName);
            var bindConfig = AttrConfigCategory.Instance.GetConfig(bindName);
            // Both names must be in the base table; otherwise the attribute is left unchanged.
            if (nameConfig == null || bindConfig == null)
                return;

            // Ordinal comparison keeps the prefix test independent of culture settings.
            if(attrName.StartsWith("G_", System.StringComparison.Ordinal) || attrName.StartsWith("ExtG_", System.StringComparison.Ordinal))
            {
                // Names starting with G_ or ExtG_ are always applied as ratio values, whatever
                // their config says.
                attr.RefreshRatioValue(attrValue);
            }
            else
            {
                if (nameConfig.IsPlus)
                {
                    attr.RefreshPlusValue(attrValue);
                }
                else
                {
                    // The flag tells RefreshExtValue whether the incoming and bound configs agree
                    // on IsValue. For example, a non-value name bound to a value attribute passes
                    // false.
                    attr.RefreshExtValue(attrValue, bindConfig.IsValue == nameConfig.IsValue);
                }
            }
        }
    }
}
