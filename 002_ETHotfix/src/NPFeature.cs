/*
 * Applies the configured FeatureData entries as attribute changes when a skill's behaviour-tree
 * node runs. DoArray either redirects to the unit ids cached under "CacheTargets" in the tree's
 * DData or defers to the base implementation. Execute picks which unit is the source and which one
 * receives, and ExecuteEx then looks up the release record by releaseID and calls AddAttr. AddAttr
 * refreshes every entry and chooses the battle data and grouping key, using GetBattleData or the
 * opposing camp's teams. It hands off to DoAddAttr, which applies the entries through UnitHelper
 * and, for bound features, hooks a one-shot removal onto OnDead.
 */
using System.Collections.Generic;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [NodeMenuLabel("添加属性")]
    [System.Serializable]
    public class NPFeature : NPImpactData
    {
        /// <summary>
        /// Every entry is refreshed and applied together in AddAttr; an empty list makes ExecuteEx
        /// succeed without doing anything.
        /// </summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "属性")]
        public FeatureDataList DataList = new FeatureDataList();

        /// <summary>
        /// Cast to EffectType and flagged on the receiving unit while the feature is in effect.
        /// </summary>
        [CustomLabel("属性类型")]
        [Popup("GetEffectType", true)]
        public int EffectType;

        /// <summary>
        /// Cast to FeatureTarget; it selects whose battle data receives the attributes and how the
        /// grouping key is chosen.
        /// </summary>
        [CustomLabel("目标")]
        [Popup("GetTarget", true)]
        public int Target;

        /// <summary>
        /// A value above zero replaces the skill's MainID in the generated key and marks the list
        /// as custom-keyed.
        /// </summary>
        [CustomLabel("指定技能")] public int AssignSkill;

        /// <summary>
        /// When the generated skill key is used, that group is cleared before the entries are
        /// added; the flag is also passed to Feature_RefOther.
        /// </summary>
        [CustomLabel("重置数值")] public bool IsReset;

        /// <summary>
        /// Swaps the roles in Execute so the tree's own unit receives the attributes. Together with
        /// CacheTargets, it selects the per-cached-unit path in Execute instead of the one in
        /// DoArray.
        /// </summary>
        [CustomLabel("多目标给释放者加属性")] public bool IsSelf;

        [CustomLabel("给缓存目标加属性")] public bool CacheTargets;

        /// <summary>
        /// Makes the list custom-keyed. The feature is also removed when the receiving unit dies,
        /// unless it is a BindTarget whose source is the receiver itself.
        /// </summary>
        [CustomLabel("死亡移除加成")] public bool IsDeadBind;

        [CustomLabel("是否释放者")] public bool IsMultiTargetToSelf;

        public PopupValues<int> GetEffectType => BehaviourHelper.GetEffectType();

        public PopupValues<int> GetTarget => BehaviourHelper.FeatureTargets;

        protected override void OnInit()
        {
            // IsMultiTargetToSelf is read only here, at initialisation, and copied into the
            // inherited IsSelfTarget.
            IsSelfTarget = IsMultiTargetToSelf;
        }

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            //加属性给原目标
            if (!IsSelf && CacheTargets)
            {
                // The passed targets are ignored on this path, and an absent or empty cache ends
                // it with success.
                var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
                if (cacheArray != null && cacheArray.Count > 0)
                {
                    int len = cacheArray.Length;
                    for (int i = 0; i < len; i++)
                    {
                        // The first failing target stops the loop and fails the whole call;
                        // earlier targets keep their changes.
                        bool result = await DoTarget(battleField, releaseID,
                            battleField.GetUnit(cacheArray[i], false));
                        if (!result)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }


            return await base.DoArray(battleField, releaseID, targets);
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A null target is not treated as an error.
            if (target == null)
            {
                return true;
            }

            // Each cached unit acts as the source for the same receiver, so the target gets the
            // list applied once per cached unit that is still found; missing units are skipped.
            if (IsSelf && CacheTargets)
            {
                var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
                if (cacheArray != null && cacheArray.Count > 0)
                {
                    int len = cacheArray.Length;
                    for (int i = 0; i < len; i++)
                    {
                        SubUnit first = battleField.GetUnit(cacheArray[i], false);
                        if (first != null)
                        {
                            var result = await ExecuteEx(battleField, releaseID, target, first);
                            if (!result)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
            
            SubUnit from = RuntimeTree.SubUnit;
            SubUnit to = target;
            // Example: tree unit A and target B. Normally A is the source and B receives; with
            // IsSelf, B is the source and A receives.
            if (IsSelf)
            {
                to = from;
                from = target;
            }
            
            return await ExecuteEx(battleField, releaseID, from, to);
        }

        public async ETTask<bool> ExecuteEx(BaseBattleField battleField, long releaseID, SubUnit from, SubUnit to)
        {
            // An unavailable node fails, while a missing data list or a missing receiver counts as
            // success.
            if (UnAvailable) return false;
            if (DataList == null || DataList.List.Count == 0) return true;
            if (to == null) return true;

            // The release record must exist and hold SkillData, which supplies the die-trigger
            // rule and the skill config used to build keys.
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            FeatureTarget featureTarget = (FeatureTarget) Target;
            //非免疫死亡触发技能释放者死亡则无效
            if (!skillData.IsDieTrigger && from.IsDie) return true;

            // Hp is sampled before and after AddAttr because the attributes can change it, and
            // only a change triggers the refreshes below. Example: 1000 before and 1200 after adds
            // 200 to the enemy max-hp total when the receiver is an enemy.
            int hp = to.UnitData.Hp;
            var type = (EffectType) EffectType;
            AddAttr(releaseData, type, featureTarget, DataList.List, skillData, from, to, Fix64.one);
            bool isCastleTarget = to.IsCastleTarget;
            bool isArmor = to.IsArmor;
            int afterHp = to.UnitData.Hp;
            if (hp != afterHp)
            {
                // Armor units only get a UI refresh; the enemy total and team hp updates are
                // skipped for them.
                if (isArmor)
                {
                    //通知ui刷新
                    battleField.MsgManager.Publish<long>("RefreshArmor", to.Id);
                }
                else
                {
                    if (to.IsEnemy)
                    {
                        battleField.AddEnemyMaxHp(afterHp - hp);
                    }

                    if (isCastleTarget)
                    {
                        battleField.RefreshTeamHp(to.TeamData, 0, false);
                    }
                }
            }

            await ETTask.CompletedTask;
            return true;
        }

        (BattleData, CharacterAbility) GetBattleData(FeatureTarget featureTarget, SubUnit from, SubUnit to,
            bool isCustomId, out long attribType)
        {
            // Chooses the storage and grouping key for each target kind. Self and SelfReset use
            // the receiver's own data and ability, and BindTarget does the same keyed by the
            // source's id. BindTeam uses the receiver's team data keyed by the receiver's id, and
            // any other kind uses the team data with no ability.
            BattleData data = null;
            CharacterAbility ability = null;
            attribType = 0;
            if (featureTarget == FeatureTarget.Self || featureTarget == FeatureTarget.SelfReset)
            {
                data = to.UnitData.BattleData;
                ability = to.UnitData.Ability;
            }
            else if (featureTarget == FeatureTarget.BindTarget)
            {
                data = to.UnitData.BattleData;
                ability = to.UnitData.Ability;
                attribType = from.Id;
            }
            else if (featureTarget == FeatureTarget.BindTeam)
            {
                data = to.TeamData.BattleData;
                attribType = to.Id;
            }
            else
            {
                data = to.TeamData.BattleData;
            }

            // SelfReset always returns key 0, so DoAddAttr falls back to the skill-derived key.
            if (featureTarget == FeatureTarget.SelfReset)
            {
                return (data, ability);
            }

            // Unbound, non-custom lists share the fixed key 29. Example: Self with no Upper,
            // IsDeadBind or AssignSkill gets 29, while adding IsDeadBind leaves 0, so a skill key
            // is built.
            if (attribType == 0 && !isCustomId)
            {
                attribType = 29;
            }

            return (data, ability);
        }

        public void AddAttr(DData releaseData, EffectType effectType, FeatureTarget featureTarget,
            List<FeatureData> featureDatas, SkillData skillData, SubUnit from, SubUnit to, Fix64 percent)
        {
            if (featureDatas == null || featureDatas.Count <= 0)
            {
                return;
            }

            bool isCustomId = false;
            // Every entry is refreshed for this source/receiver pair first, so FinalKey and
            // FinalValue are current before any entry is applied.
            for (int i = 0; i < featureDatas.Count; i++)
            {
                var item = featureDatas[i];
                item.RefreshFeature(releaseData, from, to);
                if (item.Upper > 0)
                {
                    isCustomId = true;
                }
            }

            //绑定
            bool isDeadBind = IsDeadBind;
            // Any of these makes the list custom-keyed, which suppresses the shared fixed key.
            isCustomId = isCustomId || isDeadBind || AssignSkill > 0;
            // Enemy-team targets are applied to every non-null team returned for the receiver's
            // opposing camp, each with its own battle data and no ability.
            if (featureTarget == FeatureTarget.BindEnemyTeam || featureTarget == FeatureTarget.ETeam)
            {
                long attribType = 0;
                if (featureTarget == FeatureTarget.BindEnemyTeam)
                {
                    // BindEnemyTeam keys by the receiver's id. ETeam uses 29 unless the list is
                    // custom-keyed, in which case 0 leads DoAddAttr to the skill-derived key.
                    attribType = to.Id;
                }
                else if (!isCustomId)
                {
                    attribType = 29;
                }
                
                var teams= to.BattleField.GetCampTeamsByUnit(true,to);
                for (int i = 0; i < teams.Count; i++)
                {
                    var item = teams[i];
                    if (item != null)
                    {
                        var tb = item.BattleData;
                        DoAddAttr(tb, null, attribType, effectType, featureTarget, featureDatas, skillData, from, to,
                            percent);
                    }
                }

                return;
            }
            
            (BattleData data, CharacterAbility ability) = GetBattleData(featureTarget, from, to, isCustomId,
                out long attribType2);
            
            DoAddAttr(data, ability, attribType2, effectType, featureTarget, featureDatas, skillData, from, to, percent);
        }

        private void DoAddAttr(BattleData data, CharacterAbility ability, long attribType, EffectType effectType, FeatureTarget featureTarget,
            List<FeatureData> featureDatas, SkillData skillData, SubUnit from, SubUnit to, Fix64 percent)
        { 
            SubUnit unit = to;
            bool isDeadBind = IsDeadBind;
            UnitSkillConfig config = skillData.Config;
            // The effect type is flagged on the receiver before the attributes are applied; only
            // RemoveFeature clears it here.
            unit.UnitData.SetEffectType(effectType, true);
         
            //自定义ID做为键值
            if (attribType == 0)
            {
                //根据技能赋值特殊属性
                var subKey = AssignSkill > 0 ? AssignSkill : config.MainID;
                // Example: AssignSkill 0 builds the key from config.MainID, while AssignSkill 7
                // builds it from 7; both use 100 as the first argument.
                attribType = AttrType.BuildKey(100, subKey);
                if (IsReset)
                {
                    data.Groups.Clear(attribType);
                }
            }

            PrintFeatureLog(from.UnitData, unit.UnitData, featureDatas, config, featureTarget, attribType, data);
            //无目标触发者，原目标被绑定，单位死亡解除绑定
            bool isBindTarget = featureTarget == FeatureTarget.BindTarget;
            // A dead-bind feature also tracks the receiver's death, except on a BindTarget whose
            // source is the receiver, where the source hook already covers it.
            bool isCompareDead = isDeadBind && (!isBindTarget || from != unit);
            bool tryBind = isBindTarget || isCompareDead;

            // Returns the undo callback, which may be null; it is shared by Feature_Bind and
            // RemoveFeature.
            var remove = SingleComponent<UnitHelper>.Instance.Feature_RefOther(data, ability, attribType, from, unit,
                featureDatas, config, percent, IsReset, tryBind);
            SingleComponent<UnitHelper>.Instance.Feature_Bind(from, unit, isBindTarget, isCompareDead,
                remove);

            // Guards RemoveFeature so the undo runs at most once, even if both the source and the
            // receiver die.
            bool isRemove = true;

            void RemoveFeature()
            {
                if (!isRemove)
                {
                    return;
                }

                isRemove = false;
                unit.UnitData.SetEffectType(effectType, false);
                remove?.Invoke();
            }

            // Death hooks are added only for bound features; otherwise no removal is scheduled
            // here.
            if (isBindTarget)
            {
                from.OnDead += RemoveFeature;
            }

            if (isCompareDead)
            {
                unit.OnDead += RemoveFeature;
            }
        }

        private void PrintFeatureLog(UnitData fromUnitData, UnitData unitData,
            List<FeatureData> featureDatas, UnitSkillConfig skillConfig, FeatureTarget featureTarget, long attribType,
            BattleData battleData)
        {
        }
    }
}
