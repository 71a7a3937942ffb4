/*
 * Defines two behaviour-tree action nodes and the buff entries they carry. SingleBuffData is one
 * editable buff entry: its attributed fields, and the bool members those attributes name, decide
 * which fields the editor shows; its methods list the asset names that entry needs. NPMultiBuff
 * holds a list of these entries and applies them through SkillHelper.AddBuffs to the current,
 * cached or trigger unit, gated by chance, a per-release trigger cap and a source-unit choice.
 * NPPlayEffect picks a target by a fixed code, filters on liveness, first-wave and a node
 * condition, and may wait for the effect time. Both nodes report their asset names through
 * GetAllModels and GetSkins, which recurse into child entries and prefix skin names.
 */
using ETModel;
using NPBehave;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
   

    /// <summary>
    /// One buff entry as edited in a node. The bool members named in the Conditional attributes
    /// below control whether a field is shown, and the ChangeTrigger methods keep BuffId, Value and
    /// CustomTypeValue in step with the popups.
    /// </summary>
    [Serializable]
    public class SingleBuffData
    {
        /// <summary>
        /// Shown only while OnInit returns true, which it always does.
        /// PrepareSkillShareDamageRelease uses a positive Id as the buff key and otherwise falls
        /// back to the skill ID.
        /// </summary>
        [Conditional("OnInit", BoolTest.ShowIfTrue)]
        [CustomLabel("唯一ID")]
        public long Id;

        [ChangeTrigger("OnIdChange")]
        public int BuffId;

        /// <summary>
        /// Picking a type here copies it into BuffId through OnTypeSelected, so the popup drives
        /// the ID and the ID-based visibility rules below.
        /// </summary>
        [Popup("GetBuffSelectTypes", fixedValues: true)]
        [ChangeTrigger("OnTypeSelected")]
        [CustomLabel("可选类型")]
        public int SelectType;

        [Popup("GetMethodTriggerTypes", fixedValues: true)]
        [CustomLabel("触发类型")]
        public int TriggerType;

        /// <summary>
        /// Selecting an attribute overwrites Value with the attribute code (see
        /// OnUnitAttrTypeSelected). This can push Value into the range that ExistValueAttr tests.
        /// </summary>
        [Popup("GetUnitAttrTypes", fixedValues: true)]
        [ChangeTrigger("OnUnitAttrTypeSelected")]
        [CustomLabel("单位属性值")]
        public int UnitAttrType;

        [CustomLabel("选项")]
        [EnumButtons]
        public MultiBuffFlags Flags;

        [Conditional("ExistInteval", BoolTest.ShowIfTrue)]
        [CustomLabel("触发间隔")]
        public float Inteval = 0f;

        [Conditional("ExistValue", BoolTest.ShowIfTrue)]
        [CustomLabel("数值")]
        public float Value = 0f;

        /// <summary>
        /// Shown together with the next field only when Value is 99000 or more and BuffId is not
        /// 96. For example, Value 99001 with BuffId 5 shows both percent fields.
        /// </summary>
        [Conditional("ExistValueAttr", BoolTest.ShowIfTrue)]
        [CustomLabel("值比例")]
        public float ValuePercent = 0f;

        [Conditional("ExistValueAttr", BoolTest.ShowIfTrue)]
        [CustomLabel("目标数值比例")]
        public float TargetNumValuePercent = 0f;

        [Conditional("ExistProp", BoolTest.ShowIfTrue)]
        [CustomLabel("概率")]
        public float Prop = 0f;

        [Conditional("ExistArea", BoolTest.ShowIfTrue)]
        [CustomLabel("范围")]
        public float Area = 0f;

        [Conditional("ExistDamagePercent", BoolTest.ShowIfTrue)]
        [CustomLabel("伤害比例")]
        public float DamagePercent = 0f;

        [Conditional("ExistLastTime", BoolTest.ShowIfTrue)]
        [CustomLabel("持续时间")]
        public float LastTime = 0f;

        [Conditional("ExistOnceCount", BoolTest.ShowIfTrue)]
        [CustomLabel("单次层数")]
        public int OnceCount;

        [Conditional("ExistMaxCount", BoolTest.ShowIfTrue)]
        [CustomLabel("最大层数")]
        public int MaxCount;

        [Conditional("ExistEffect", BoolTest.ShowIfTrue)]
        [CustomLabel("特效")]
        public string Effect;

        [Conditional("ExistExtEffect", BoolTest.ShowIfTrue)]
        [Popup("GetEffectPlaces", fixedValues: true)]
        [CustomLabel("特效位置")]
        public int EffectPlace;

        [Conditional("ExistCheckLine", BoolTest.ShowIfTrue)]
        [CustomLabel("界限值")]
        public float CheckLine = 0f;

        [Conditional("ExistDamage", BoolTest.ShowIfTrue)]
        [CustomLabel("伤害加深血量")]
        public float DeepDamage = 0f;

        [Conditional("ExistDamage", BoolTest.ShowIfTrue)]
        [CustomLabel("伤害加深值")]
        public float DeepDamageValue = 0f;

        [Conditional("ExistDamageLimit", BoolTest.ShowIfTrue)]
        [CustomLabel("伤害上限")]
        public float DamageLimit = 0f;

        /// <summary>
        /// Shown only for BuffId -99. Changing the text re-parses it into CustomTypeValue.
        /// </summary>
        [Conditional("ExistCustomType", BoolTest.ShowIfTrue)]
        [ChangeTrigger("OnCustomTypeSelected")]
        [CustomLabel("自定义Buff类型")]
        public string CustomType;

        /// <summary>
        /// Holds the BuffType number parsed from CustomType. ExistCustomTypeValue is always false,
        /// so this field is never shown and is only written by OnCustomTypeSelected.
        /// </summary>
        [Conditional("ExistCustomTypeValue", BoolTest.ShowIfTrue)]
        public int CustomTypeValue;

        /// <summary>
        /// This field and CustomMethod are shown only for BuffId 420 or 421.
        /// </summary>
        [Conditional("ExistCustomMethod", BoolTest.ShowIfTrue)]
        [CustomLabel("自定义Buff检查类型")]
        public string CustomCheckMethod;

        [Conditional("ExistCustomMethod", BoolTest.ShowIfTrue)]
        [CustomLabel("自定义Buff类型")]
        public string CustomMethod;

        /// <summary>
        /// Backing flag for ExisCustomOther. Setting it true keeps CustomOther visible even when
        /// the flag and the text are both empty.
        /// </summary>
        bool m_ExisCustomOther;

        /// <summary>
        /// Free-form parameter text that GetAllModels and GetSkins parse with DData for keys such
        /// as RefCountEffect, SkinEffects, CustomEffect and CustomBullet.
        /// </summary>
        [Conditional("ExisCustomOther", BoolTest.ShowIfTrue)]
        [CustomLabel("其它参数")]
        public string CustomOther;

        /// <summary>
        /// The stored value comes from the int array, not the position in the list, so 5 is never
        /// stored and the entry after 4 stores 6.
        /// </summary>
        [Conditional("ExistCustomTarget", BoolTest.ShowIfTrue)]
        [Popup(new int[] { 0, 1, 2, 3, 4, 6, 7, 8 }, new string[] { "默认", "自己", "目标", "来源单位", "召唤者", "召唤物（伤害比例为技能ID，不填为主技能）", "触发单位", "来源的召唤者" })]
        [CustomLabel("针对目标")]
        public int CustomTarget;

        /// <summary>
        /// The int array is not in numeric order: the third entry stores 4 and the fifth stores 2,
        /// so stored values must not be read as list positions.
        /// </summary>
        [Conditional("ExistCustomSkillTarget", BoolTest.ShowIfTrue)]
        [Popup(new int[] { 0, 1, 4, 5, 2, 3 }, new string[] { "技能位置", "自己位置", "自己头顶位置", "自己中心位置", "当前目标位置", "锁定目标位置" })]
        [CustomLabel("技能释放位置")]
        public int CustomSkillPos;

        [Conditional("ExistCustomSkillTarget", BoolTest.ShowIfTrue)]
        [Popup(new int[] { 0, 1, 2, 3, 4 }, new string[] { "无", "自己", "目标", "来源单位", "召唤者" })]
        [CustomLabel("技能锁定目标")]
        public int CustomSkillTarget;

        [Conditional("ExistNeedBuff", BoolTest.ShowIfTrue)]
        [CustomLabel("目标BuffId")]
        public int TargetNeedBuff;

        [Conditional("ExistCheckTime", BoolTest.ShowIfTrue)]
        [CustomLabel("检测时间")]
        public int CheckTime;

        [CustomLabel("永久Buff")]
        public bool ForeverBuff;

        [CustomLabel("随机ID")]
        public bool IsRandomId;

        /// <summary>
        /// These visibility flags default to true, so their fields show unless something sets the
        /// flag false.
        /// </summary>
        public bool ExistInteval { get; set; } = true;
        bool ExistValue { get; set; } = true;
        bool ExistProp { get; set; } = true;
        bool ExistArea { get; set; } = true;
        bool ExistDamagePercent { get; set; } = true;
        bool ExistLastTime { get; set; } = true;
        bool ExistOnceCount { get; set; } = true;
        bool ExistMaxCount { get; set; } = true;
        /// <summary>
        /// Backing flag for ExistEffect. Because it starts true, ExistEffect is true by default no
        /// matter what Flags or Effect hold.
        /// </summary>
        bool m_ExistEffect = true;

        /// <summary>
        /// Shown only when ExistExtEffect holds, which also needs the effect flag or a non-empty
        /// Effect. The default ExistEffect being true is therefore not enough on its own.
        /// </summary>
        [Conditional("ExistExtEffect", BoolTest.ShowIfTrue)]
        [SerializeReference]
        [SharedValueReference("特效位置偏移")]
        public SharedFix3 EffectOffset = new SharedFix3();

        /// <summary>
        /// Nested entries. GetAllModels and GetSkins walk them recursively before handling the
        /// parent entry.
        /// </summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "子增益 (最多一个)")]
        public SingleBuffDataList Child;

        public bool ExistCheckLine { get; set; } = true;
        public bool ExistDamageLimit { get; set; } = true;
        public bool ExistNeedBuff { get; set; } = true;
        public bool ExistCheckTime { get; set; } = true;

        public PopupValues<int> GetBuffSelectTypes => BehaviourHelper.BuffSelectTypes;

        public PopupValues<int> GetMethodTriggerTypes => BehaviourHelper.GetMethodTriggerTypes();

        public PopupValues<int> GetUnitAttrTypes => BehaviourHelper.GetUnitAttrTypes;

        /// <summary>
        /// Uses 99000 as a threshold on Value. BuffId 96 is excluded because it shows the
        /// skill-position fields instead.
        /// </summary>
        public bool ExistValueAttr => Value >= 99000f && BuffId != 96;

        bool ExistEffect
        {
            // True when the backing flag is set, when the effect flag is in Flags, or when Effect
            // has text. Any one of these is enough.
            get { return m_ExistEffect || (Flags & MultiBuffFlags.特效) != 0 || !string.IsNullOrEmpty(this.Effect); }
            set { m_ExistEffect = value; }
        }

        public PopupValues<int> GetEffectPlaces => BehaviourHelper.EffectPlaces;

        /// <summary>
        /// Unlike ExistEffect, this needs real effect data: with the default m_ExistEffect true,
        /// Flags empty and Effect empty, it is false.
        /// </summary>
        public bool ExistExtEffect => ExistEffect && ((Flags & MultiBuffFlags.特效) != 0 || !string.IsNullOrEmpty(this.Effect));

        public bool ExistOther => ExistCheckLine || ExistDamage || ExistCustomTarget || ExistCustomSkillTarget;

        /// <summary>
        /// Covers the four IDs 120 to 123 inclusive, and shows both damage-deepen fields.
        /// </summary>
        public bool ExistDamage => BuffId >= 120 && BuffId <= 123;

        public bool ExistCustomType => BuffId == -99;

        /// <summary>
        /// Constant false, so CustomTypeValue is never shown in the editor.
        /// </summary>
        public bool ExistCustomTypeValue => false;

        public bool ExistCustomMethod => BuffId == 420 || BuffId == 421;

        public bool ExisCustomOther
        {
            // Same pattern as ExistEffect: the backing flag, the other flag in Flags, or non-empty
            // CustomOther each make the field visible.
            get { return m_ExisCustomOther || (Flags & MultiBuffFlags.其它) != 0 || !string.IsNullOrEmpty(CustomOther); }
            set { m_ExisCustomOther = value; }
        }

        /// <summary>
        /// Plain auto-property with no initializer, so it starts false and is set only from outside
        /// this class.
        /// </summary>
        public bool ExistCustomTarget { get; set; }

        public bool ExistCustomSkillTarget => BuffId == 96;

        /// <summary>
        /// Has no body, so calls to it from OnTypeSelected and OnInit do nothing at present.
        /// </summary>
        public void OnIdChange(int from, int to)
        {
        }

        /// <summary>
        /// Returns when the popup did not change. It copies SelectType into BuffId, so both
        /// arguments passed on to OnIdChange are the same value.
        /// </summary>
        void OnTypeSelected(int from, int to)
        {
            if (from == to)
                return;
            this.BuffId = this.SelectType;
            this.OnIdChange(this.BuffId, this.SelectType);
        }

        /// <summary>
        /// Ignores its arguments and parses the current CustomType by enum name. Enum.TryParse also
        /// accepts numeric text, so "3" maps to 3. Text that fails to parse resets CustomTypeValue
        /// to 0.
        /// </summary>
        void OnCustomTypeSelected(string from, string to)
        {
            if(Enum.TryParse(CustomType,out BuffType buffType))
            {
                this.CustomTypeValue = (int)buffType;
            }
            else
            {
                this.CustomTypeValue = 0;
            }
        }

        /// <summary>
        /// Overwrites whatever Value held with the attribute code. This only happens when the
        /// selection actually changes.
        /// </summary>
        void OnUnitAttrTypeSelected(int from, int to)
        {
            if (from == to)
                return;
            this.Value = this.UnitAttrType;
        }

        /// <summary>
        /// Always returns true, so the Conditional on Id keeps that field visible.
        /// </summary>
        public bool OnInit()
        {
            OnIdChange(0, 0);
            return true;
        }

        /// <summary>
        /// Collects asset names for buffData, not for this instance. Children come first, then
        /// names built from Effect and CustomOther. Example: Effect "E" and CustomOther with
        /// RefCountEffect 2 and SkinEffects [S] yield E1, SE1, E2, SE2, and no plain E because
        /// existEffect is then cleared.
        /// </summary>
        public List<string> GetAllModels(SingleBuffData buffData)
        {
            var list = new List<string>();
            if (buffData.Child != null)
            {
                foreach (var child in buffData.Child)
                {
                    list.AddRange(GetAllModels(child));
                }
            }
            // Tracks whether the plain Effect name still needs adding. The RefCountEffect branch
            // clears it, which also suppresses the later skin-plus-Effect branch and the final
            // Add.
            var existEffect = !string.IsNullOrEmpty(buffData.Effect);

            if (!string.IsNullOrEmpty(buffData.CustomOther))
            {
                // Parsed lazily, at most once, and only when a key is found by a plain substring
                // check on the raw text. A key name that appears only inside a value also passes
                // that check.
                DData customOtherData = null;
                if (existEffect && buffData.CustomOther.Contains("RefCountEffect"))
                {
                    if (customOtherData == null)
                    {
                        customOtherData = new DData(buffData.CustomOther);
                    }
                    var refCount = customOtherData.QueryInt("RefCountEffect");
                    // A refCount of 0 or less adds nothing here, but existEffect is still cleared
                    // afterwards.
                    for (int i = 1; i <= refCount; i++)
                    {
                        list.Add(buffData.Effect + i);

                        if (buffData.CustomOther.Contains("SkinEffects"))
                        {
                            var skins = customOtherData.QueryStringList("SkinEffects");
                            for (int index = 0; index < skins.Count; index++)
                            {
                                list.Add(skins[index] + buffData.Effect + i);
                            }
                        }
                    }
                    existEffect = false;
                }
                if (buffData.CustomOther.Contains("CustomEffect"))
                {
                    if (customOtherData == null)
                    {
                        customOtherData = new DData(buffData.CustomOther);
                    }
                    // Added whether or not Effect is set, because this branch does not check
                    // existEffect.
                    list.Add(customOtherData.QueryString("CustomEffect"));
                }

                if (buffData.CustomOther.Contains("CustomBullet"))
                {
                    if (customOtherData == null)
                    {
                        customOtherData = new DData(buffData.CustomOther);
                    }
                    list.Add(customOtherData.QueryString("CustomBullet"));
                }

                // Runs only when Effect is set and RefCountEffect did not already handle it. Each
                // skin is prefixed to Effect and, if present, to CustomEffect.
                if (existEffect && buffData.CustomOther.Contains("SkinEffects"))
                {
                    if (customOtherData == null)
                    {
                        customOtherData = new DData(buffData.CustomOther);
                    }
                    var skins = customOtherData.QueryStringList("SkinEffects");
                    for (int index = 0; index < skins.Count; index++)
                    {
                        list.Add(skins[index] + buffData.Effect);

                        if (buffData.CustomOther.Contains("CustomEffect"))
                        {
                            list.Add(skins[index] + customOtherData.QueryString("CustomEffect"));
                        }
                    }
                }
            }
            if (existEffect)
            {
                list.Add(buffData.Effect);
            }
            return list;
        }

        /// <summary>
        /// Returns the raw SkinEffects names from buffData and its children. A node's own skins
        /// count only when its Effect is non-empty. Children are included regardless of the
        /// parent's Effect.
        /// </summary>
        public List<string> GetSkins(SingleBuffData buffData)
        {
            var list = new List<string>();
            if (buffData.Child != null)
            {
                foreach (var child in buffData.Child)
                {
                    list.AddRange(GetSkins(child));
                }
            }
            var existEffect = !string.IsNullOrEmpty(buffData.Effect);

            if (existEffect && !string.IsNullOrEmpty(buffData.CustomOther))
            {
                // Parsed eagerly here, unlike GetAllModels, as soon as Effect and CustomOther are
                // both non-empty.
                DData customOtherData = new DData(buffData.CustomOther);
                if (buffData.CustomOther.Contains("SkinEffects"))
                {
                    var skins = customOtherData.QueryStringList("SkinEffects");
                    if (skins != null && skins.Count > 0)
                    {
                        list.AddRange(skins);
                    }
                }
            }
            return list;
        }
    }

    [Serializable]
    public class SingleBuffDataList : SerializedFieldList<SingleBuffData>
    {

    }

    /// <summary>
    /// Applies every SingleBuffData in DataList to each chosen unit through SkillHelper.AddBuffs.
    /// IsTriggerUnit, CacheTargets and FromType decide which units receive the buffs and which unit
    /// is passed as the source.
    /// </summary>
    [Serializable]
    [NodeMenuLabel("添加增益")]
    public class NPMultiBuff : NPImpactData
    {
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "增益")]
        public SingleBuffDataList DataList = new SingleBuffDataList();

        [CustomLabel("是否释放者")]
        public bool IsSelf;

        [CustomLabel("是否目标对自己释放")]
        public bool IsTargetToSelf;

        [CustomLabel("是否触发单位")]
        public bool IsTriggerUnit;

        [CustomLabel("是否缓存目标")]
        public bool CacheTargets;

        /// <summary>
        /// Percentage chance per Execute. Values at or below 0, or at or above 100, skip the roll
        /// entirely, so the buffs always apply.
        /// </summary>
        [CustomLabel("触发概率%")]
        public float Prop;

        /// <summary>
        /// Caps how many rolled triggers one release may produce, counted in the release data under
        /// BuffTriggerUpper. It is checked only when Prop is also positive.
        /// </summary>
        [CustomLabel("触发概率最多目标")]
        public float PropLimit;

        [CustomLabel("排除组件")]
        public bool ExcludeParts;

        /// <summary>
        /// 0 means the source defaults to the caster. 1 and 2 take the first entry of the tree's
        /// Targets or CacheTargets through GetBuffFromUnit.
        /// </summary>
        [Popup(new int[] { 0, 1, 2 }, new string[] { "释放者", "当前目标首位", "缓存目标首位" })]
        [CustomLabel("增益来源单位")]
        public int FromType;

        /// <summary>
        /// Mirrors IsSelf into the base IsSelfTarget flag. It then lets SkillHelper initialise each
        /// entry's buff ID against this runtime tree, so this must run before AddBuffs uses the
        /// entries.
        /// </summary>
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
            var tempList = DataList.List;
            for (int i = 0; i < tempList.Count; ++i)
            {
                SingleBuffData singleBuff = tempList[i];
                SingleComponent<SkillHelper>.Instance.InitBuffId(RuntimeTree, singleBuff);
            }
        }

        /// <summary>
        /// Chooses the units in priority order: the trigger unit, then cached targets when not
        /// self-targeted, otherwise the base behaviour with the given targets.
        /// </summary>
        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (IsTriggerUnit)
            {
                if (UnAvailable)
                {
                    return false;
                }
                // The trigger unit ID comes from the release data and defaults to 0 when missing.
                // It is passed straight to Execute, skipping DoTarget, and a missing unit makes
                // Execute return true.
                var relData = battleField.SkillRelease.Get(releaseID);
                var unitId = relData.QueryLong("CheckTriggerId", 0);
                var checkTrigger = battleField.GetUnit(unitId);
                return await Execute(battleField, releaseID, checkTrigger);
            }
            else if (!IsSelf && CacheTargets)
            {
                // Walks the tree's cached target IDs and stops at the first DoTarget that returns
                // false. An absent or empty cache counts as success.
                var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
                if (cacheArray != null && cacheArray.Count > 0)
                {
                    for (int len = cacheArray.Length, i = 0; i < len; i++)
                    {
                        bool tRes = await DoTarget(battleField, releaseID, battleField.GetUnit(cacheArray[i]));
                        if (!tRes)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return await base.DoArray(battleField, releaseID, targets);
        }

        /// <summary>
        /// Returns true for skipped cases (missing, dead or excluded target, invalid source, empty
        /// list, failed roll, cap reached). It returns false only when the node is unavailable.
        /// </summary>
        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
            {
                return true;
            }
            if (ExcludeParts && target.UnitData.IsComponent)
            {
                return true;
            }
            SubUnit buffFromUnit = null;
            // When the target applies to itself, FromType is ignored and buffFromUnit stays null.
            if (!IsTargetToSelf)
            {
                if (FromType != 0)
                {
                    buffFromUnit = GetBuffFromUnit(battleField);
                    // A source that is missing, dead or identical to the target cancels the whole
                    // application for this target.
                    if (buffFromUnit == null || buffFromUnit.IsDie || buffFromUnit == target)
                    {
                        return true;
                    }
                }
            }

            var datas = DataList.List;
            if (datas == null || datas.Count == 0)
            {
                return true;
            }
            if (UnAvailable)
            {
                return false;
            }
            var data = battleField.SkillRelease.Get(releaseID);
            var skillData = data.Query<SkillData>("SkillData");

            //数量限制
            var trigger = PropLimit > 0 ? data.QueryInt("BuffTriggerUpper") : 0;
            // Example: PropLimit 2 with BuffTriggerUpper already 2 stops here before rolling.
            // PropLimit 0 reads no counter and never stops.
            if (Prop > 0 && PropLimit > 0 && trigger >= PropLimit)
            {
                return true;
            }
            if (Prop > 0 && Prop < 100)
            {
                var random = battleField.BattleInfo.FightRandom;
                // Draws from the battle's own FightRandom rather than a global random, then
                // compares against Prop. Prop 30 applies when the draw is below 30.
                Fix64 randomValue = random.Next(Fix64.hundred);      //100
                bool triggerRes = randomValue < Prop;      //概率
                if (!triggerRes)
                {
                    return true;
                }
                // The counter advances only after a passed roll and is written back only when a
                // limit exists, so other Execute calls in the same release see it.
                trigger++;
                if (PropLimit > 0)
                {
                    data.SetInt("BuffTriggerUpper", trigger);
                }
            }
            //检查共享伤害标记，避免同一技能多次添加共享减伤buff
            PrepareSkillShareDamageRelease(battleField, data, skillData, IsTargetToSelf ? skillData.Unit : target);
            // The self branch gives the caster the buffs and passes the target in the slot that
            // the other branch uses for the source. The other branch falls back to the caster as
            // source when FromType found none.
            if (IsTargetToSelf)
            {
                SingleComponent<SkillHelper>.Instance.AddBuffs(RuntimeTree, skillData, skillData.Unit, datas, target);
            }
            else
            {
                SingleComponent<SkillHelper>.Instance.AddBuffs(RuntimeTree, skillData, target, datas, buffFromUnit ?? skillData.Unit);
            }

            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// For each entry of the SkillShareDamage custom type, this runs once per buff key and camp
        /// per release. It strips that buff from every unit of the target's camp whose existing
        /// buff of that ID has the SkillShareDamage type.
        /// </summary>
        private void PrepareSkillShareDamageRelease(BaseBattleField battleField, DData releaseData, SkillData skillData, SubUnit target)
        {
            if (target == null || battleField.BattleUnit == null)
            {
                return;
            }

            foreach (var singleBuff in DataList.List)
            {
                if (singleBuff.ExistCustomType && singleBuff.CustomTypeValue == (int)BuffType.SkillShareDamage)
                {
                    // Uses the entry's Id when positive, otherwise the skill ID, so entries
                    // without an Id share one key per skill.
                    var buffId = singleBuff.Id > 0 ? singleBuff.Id : skillData.SkillID;
                    // The key includes the camp, so targets in the same camp reuse the mark while
                    // another camp gets its own cleanup.
                    var prepareKey = $"SkillSharePrepared_{buffId}_{(int)target.BattleCamp}";
                    if (releaseData.QueryBoolean(prepareKey, false))
                    {
                        continue;
                    }

                    var attackers = battleField.BattleUnit.GetAll();
                    for (int i = 0; i < attackers.Count; ++i)
                    {
                        var attacker = attackers[i];
                        if (attacker == null || attacker.BattleCamp != target.BattleCamp)
                        {
                            continue;
                        }
                        var existBuff = attacker.BuffComponent?.GetBuff(buffId);
                        if (existBuff?.Config.BuffType == BuffType.SkillShareDamage)
                        {
                            attacker.BuffComponent.RemoveBuff(buffId);
                        }
                    }
                    // Set after the sweep, so later targets of the same release skip straight past
                    // this entry.
                    releaseData.SetBoolean(prepareKey, true);
                }
            }
        }

        private SubUnit GetBuffFromUnit(BaseBattleField battleField)
        {
            // FromType 2 reads CacheTargets. Any other value reaches here only as 1 and reads
            // Targets. Only the first ID is used.
            string key = FromType == 2 ? "CacheTargets" : "Targets";
            var cacheArray = RuntimeTree.DData.Query<LongArray>(key);
            if (cacheArray == null || cacheArray.Count <= 0)
            {
                return null;
            }
            return battleField.GetUnit(cacheArray[0]);
        }

        /// <summary>
        /// Concatenates each entry's asset names. Each entry recurses into its own Child list.
        /// </summary>
        public override List<string> GetAllModels()
        {
            var list = new List<string>();
            if (DataList != null)
            {
                foreach (var child in DataList)
                {
                    list.AddRange(child.GetAllModels(child));
                }
            }
            return list;
        }

        public override List<string> GetSkins()
        {
            var list = new List<string>();
            if (DataList != null)
            {
                foreach (var child in DataList)
                {
                    list.AddRange(child.GetSkins(child));
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Resolves the unit chosen by Target and runs the checks for playing an effect. When IsWait is
    /// set with a positive Time, it waits for that time before reporting success.
    /// </summary>
    [Serializable]
    [NodeMenuLabel("播放特效")]
    public class NPPlayEffect : NPImpactData
    {
        public PopupValues<int> GetEffectPlaces => BehaviourHelper.EffectPlaces;

        [SerializeReference]
        [SharedValueReference("特效偏移")]
        public SharedFix3 EffectOffset = new SharedFix3();

        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "皮肤支持")]
        public StringList Skins = new StringList();

        /// <summary>
        /// Stored codes are 0, 7, 1, 2, 31 and 23 in listed order. DoArray switches on these codes,
        /// and 0 falls to the base targets.
        /// </summary>
        [Popup(new int[] { 0, 7, 1, 2, 31, 23 }, new string[] { "当前目标", "自己", "堡垒", "敌方堡垒", "技能位置", "缓存目标" })]
        [CustomLabel("释放目标")]
        public int Target;

        [CustomLabel("特效名称")]
        public string Name;

        [CustomLabel("特效时间")]
        public float Time;

        [CustomLabel("是否等待时间结束")]
        public bool IsWait;

        [CustomLabel("特效绑定路径")]
        public string EffectPath;

        [CustomLabel("必须存在目标")]
        public bool IsNeedTarget;

        [Popup("GetEffectPlaces", fixedValues: true)]
        [CustomLabel("特效绑定位置")]
        public int EffectPlace;

        [CustomLabel("结束特效名称")]
        public string EndEffectName;

        [CustomLabel("是否需要目标存活")]
        public bool TargetLive;

        [CustomLabel("是否只在第一波播放")]
        public bool IsOnlyFirst;

        [CustomLabel("不挂载到单位")]
        public bool NoUnderUnit;

        [CustomLabel("记录特效")]
        public bool RecordEffect;

        [CustomLabel("固定方向")]
        public bool IsFixDir;

        [CustomLabel("随机数量")]
        public int EffectCount;

        [CustomLabel("随机旋转")]
        public float RandomRotate;

        [Popup(new int[] { 0, 1 }, new string[] { "无", "存在技能伤害" })]
        [CustomLabel("释放条件")]
        public int Condition;

        /// <summary>
        /// Only code 7 marks the node as self-targeted.
        /// </summary>
        protected override void OnInit()
        {
            this.IsSelfTarget = Target == 7;
        }

        public override ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            // For the one effect name matched by IsDisableEffect with no positive Time, the node
            // succeeds immediately without visiting any target.
            if (IsDisableEffect() && Time <= 0)
            {
                return NPImpactData.TrueTask();
            }
            switch (Target)
            {
                case 7:
                    return DoTarget(battleField, releaseID, RuntimeTree.SubUnit);
                case 1:
                    // Castle lookup with false for code 1 and true for code 2, matching the two
                    // fortress entries in the popup.
                    return DoTarget(battleField, releaseID, RuntimeTree.SubUnit.GetCastle(false));
                case 2:
                    return DoTarget(battleField, releaseID, RuntimeTree.SubUnit.GetCastle(true));
                case 31:
                    // Passes a null unit on purpose; Execute lets null through only for code 31.
                    return DoTarget(battleField, releaseID, null);  //释放位置
                case 23:
                    return DoCacheTargets(battleField, releaseID);
                default:
                    return base.DoArray(battleField, releaseID, targets);
            }
        }

        /// <summary>
        /// Same loop as NPMultiBuff's cache branch: it stops on the first false, and an empty or
        /// absent cache is success.
        /// </summary>
        private async ETTask<bool> DoCacheTargets(BaseBattleField battleField, long releaseID)
        {
            var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
            if (cacheArray != null && cacheArray.Count > 0)
            {
                for (int len = cacheArray.Length, i = 0; i < len; i++)
                {
                    bool tRes = await DoTarget(battleField, releaseID, battleField.GetUnit(cacheArray[i]));
                    if (!tRes)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (UnAvailable)
            {
                return false;
            }
            // Every code except 31 needs a real unit. A null one is skipped as success.
            if (Target != 31 && target == null)
            {
                return true;
            }
            if (TargetLive && target != null && target.IsDie)
            {
                return true;
            }
            // With IsOnlyFirst, later waves or repeated invocations return true without
            // continuing.
            if (CheckNoFirst(battleField, releaseID))
            {
                return true;
            }

            if (!BehaviourHelper.CheckNodeCond(RuntimeTree, Condition))
            {
                return true;
            }

            // Waits only when both Time is positive and IsWait is set. It checks UnAvailable again
            // afterwards, since the node may have been stopped during the wait.
            var time = Time;
            if (time > 0f && IsWait)
            {
                await battleField.FrameTimer.WaitAsync(FixHelper.MicroSec(time));
                if (UnAvailable)
                {
                    return false;
                }
            }

            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Returns true, meaning skip, when any of Wave, AtkIndex or InvokeIndex in the release
        /// data is above 1, or when the tree's own InvokeIndex is. For example, Wave 2 skips.
        /// </summary>
        bool CheckNoFirst(BaseBattleField battleField, long releaseID)
        {
            if (!IsOnlyFirst) return false;
            // Returns false here, which lets Execute go on to its other checks.
            if (UnAvailable)
            {
                return false;
            }
            var data = battleField.SkillRelease.Get(releaseID);
            var waveIndex = data.QueryInt("Wave");
            var atkIndex = data.QueryInt("AtkIndex");
            var invokeIndex = data.QueryInt("InvokeIndex");
            if (waveIndex > 1 || atkIndex > 1 || invokeIndex > 1) return true;

            var checkIndex = RuntimeTree.DData.QueryInt("InvokeIndex");
            if (checkIndex > 1) return true;

            return false;
        }

        /// <summary>
        /// Matches one fixed effect name exactly. DoArray uses it to skip the node when Time is not
        /// positive.
        /// </summary>
        bool IsDisableEffect()
        {
            return Name == "至高圣光";
        }

        /// <summary>
        /// Example: Name N, EffectCount 2 and Skins [S] give N1, SN1, N2, SN2. With EffectCount 0
        /// the result is N then SN.
        /// </summary>
        public override List<string> GetAllModels()
        {
            var list = new List<string>();
            if (!string.IsNullOrEmpty(Name))
            {
                if (EffectCount > 0)
                {
                    for (int i = 1; i <= EffectCount; i++)
                    {
                        list.Add($"{Name}{i}");

                        if (Skins != null && Skins.Count > 0)
                        {
                            for (int index = 0; index < Skins.Count; index++)
                            {
                                list.Add($"{Skins[index]}{Name}{i}");
                            }
                        }
                    }
                }
                else
                {
                    list.Add(Name);
                    if (Skins != null && Skins.Count > 0)
                    {
                        for (int index = 0; index < Skins.Count; index++)
                        {
                            list.Add(Skins[index] + Name);
                        }
                    }
                }
            }
            // Appended unconditionally, so the list holds a null or empty entry when no end effect
            // is set. It is also appended when Name is empty.
            list.Add(EndEffectName);
            return list;
        }

        /// <summary>
        /// Returns the Skins field's underlying list directly rather than building a new one.
        /// </summary>
        public override List<string> GetSkins()
        {
            return Skins.List;
        }
    }

}
