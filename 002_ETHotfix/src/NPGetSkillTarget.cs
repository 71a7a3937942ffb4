/*
 * Selects the targets of a skill step in a behaviour tree and stores them on the node. OnFunc2
 * first settles the selection parameters, either from the inspector fields or, when IsConfig is
 * set, from the tree's UnitSkillConfig. It then handles the Self and IsMaster shortcuts, or else
 * gathers candidates by camp and site and narrows them through SkillHelper filters, requirement
 * checks, sorting and a final CheckTarget pass. SetTargets writes the result to the cached or the
 * regular target store. IsUnitDisable applies much of the same rule set to a single unit so a
 * stored target can be judged again later.
 */
using System.Collections.Generic;
using ETModel;
using NPBehave;
#pragma warning disable IDE0056
#pragma warning disable IDE0057
#pragma warning disable IDE1006
namespace ETHotfix
{
    [System.Serializable]
    [NodeMenuLabel("获取技能目标")]
    public class NPGetSkillTarget : NPImpactData
    {
        /// <summary>
        /// When true, OnFunc2 and IsUnitDisable take most selection rules from the skill config
        /// instead of the fields below, and GetCustomConfig hides those fields in the inspector.
        /// </summary>
        [CustomLabel("是否读取配置")]
        public bool IsConfig;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup(methodName:"GetSkillSites", true)]
        [CustomLabel("目标类型")]
        public int SkillSite;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [CustomLabel("是否敌方")]
        public bool IsEnemy;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup(methodName:"GetSkillScope", true)]
        [CustomLabel("范围类型")]
        public int SkillScope;
        
        /// <summary>
        /// Changing SkillAI in the inspector calls OnTypeSelected, the method named by
        /// ChangeTrigger.
        /// </summary>
        [ChangeTrigger("OnTypeSelected")]
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup(methodName:"GetSkillAIs", true)]
        [CustomLabel("选择方式")]
        public int SkillAI;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup(methodName:"GetSkillSorts", true)]
        [CustomLabel("二段排序")]
        public int SkillSort;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup(methodName:"GetSkillRequire", true)]
        [CustomLabel("目标需求")]
        public int SkillRequire;

        /// <summary>
        /// Float requirement value, shown and read whenever GetIsIntRequire is false; the
        /// integer-valued requirements use SkillRequireValue2 instead.
        /// </summary>
        [CustomLabel("目标需求值")]
        [Conditional("GetIsIntRequire", BoolTest.ShowIfFalse)]
        public float SkillRequireValue;

        [CustomLabel("目标需求值")]
        [Conditional("GetIsIntRequire", BoolTest.ShowIfTrue)]
        public int SkillRequireValue2;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [CustomLabel("目标数量")]
        public int SkillCount;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [CustomLabel("范围")]
        public float SkillArea;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [CustomLabel("无视装甲规则")]
        public bool IgnoreArmor;

        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [CustomLabel("是否单体")]
        public bool IsSingle;

        [CustomLabel("必须存在目标")]
        public bool NeedTarget;

        [CustomLabel("是否可以选择死亡单位")]
        public bool IsSelectDie;   

        [CustomLabel("是否需要重刷位置")]
        public bool IsRefPos;

        [CustomLabel("排除之前的目标")]
        public bool ExcludeBefore;

        [CustomLabel("是否选择该对象父亲的目标")]
        public bool IsMaster;

        [CustomLabel("堡垒不视为整体")]
        public bool NoCheckCastle;

        [CustomLabel("动态堡垒目标")]
        public bool IsCastleSort;

        [CustomLabel("是否叠加目标")]
        public bool IsAddArray;

        /// <summary>
        /// Floor whitelist; when it is empty, OnFunc2 and IsUnitDisable fall back to the tree's
        /// "AssignFloors" list, and neither list is resolved when IsCastleSort is set.
        /// </summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "限定层数")]
        public IntList AssignFloors = new IntList();

        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "限定列数")]
        public IntList AssignColumns = new IntList();

        /// <summary>
        /// Switches SetTargets to the cached target store and makes IsChangeTargets false.
        /// </summary>
        [CustomLabel("缓存目标")]
        public bool CacheTargets;

        /// <summary>
        /// Inspector condition: the custom selection fields are visible only while IsConfig is off.
        /// </summary>
        public bool GetCustomConfig => !IsConfig;
        /// <summary>
        /// Option sources named by the Popup attributes, each delegating to BehaviourHelper.
        /// </summary>
        public PopupValues<int> GetSkillSites => BehaviourHelper.GetSkillSites();
        public PopupValues<int> GetSkillScope => BehaviourHelper.GetSkillScope();
        public PopupValues<int> GetSkillAIs => BehaviourHelper.GetSkillAIs();
        public PopupValues<int> GetSkillSorts => BehaviourHelper.GetSkillSorts();
        public PopupValues<int> GetSkillRequire => BehaviourHelper.GetSkillRequire();
        /// <summary>
        /// True only for custom config with MinHp, MaxHp or ContainBuffFirst. Example: SkillRequire
        /// set to MaxHp with SkillRequireValue2 = 2 yields a Fix64 requirement of 2, while any
        /// other requirement reads the float SkillRequireValue.
        /// </summary>
        public bool GetIsIntRequire => GetCustomConfig && (this.SkillRequire == (int)ETHotfix.SkillRequire.MinHp || this.SkillRequire == (int)ETHotfix.SkillRequire.MaxHp || this.SkillRequire == (int)ETHotfix.SkillRequire.ContainBuffFirst);
        protected override bool IsChangeTargets => !CacheTargets;
        private void OnTypeSelected(int from, int to) { }
        /// <summary>
        /// Binds OnFunc2 as the node's action delegate; NPBehave passes isStop as true when the
        /// node is being stopped.
        /// </summary>
        public override System.Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }
        public Action.Result OnFunc2(bool isStop)
        {
            if (isStop)
            {
                //停止后要立刻结束 不然代码会报错
                return SetResult(Action.Result.Failed);
            }
            ETRuntimeTree runtimeTree = this.OwnerRuntimeTree as ETRuntimeTree;
            SubUnit subUnit = runtimeTree.SubUnit;
            UnitSkillConfig skillConfig = runtimeTree.SkillConfig;
            BaseBattleField battleField = runtimeTree.BattleField;
            // Without a unit or its UnitData there is no camp or position to select from, so the
            // step fails.
            if (subUnit == null || subUnit.UnitData == null)
            {
                return SetResult(Action.Result.Failed);
            }
            long releaseId = this.ReleaseId;
            // When UnAvailable is set the step fails before the release record for ReleaseId is
            // read.
            if (this.UnAvailable) { return SetResult(Action.Result.Failed); }
            //获取发动者位置
            Fix3 position = runtimeTree.DData.QueryFix3("Position");
            //获取技能
            DData skillRelease = battleField.SkillRelease.Get(releaseId);
            SkillData skillData = skillRelease.Query<SkillData>("SkillData");
            SkillSite skillSite = (SkillSite)this.SkillSite;
            bool isEnemy = this.IsEnemy;
            SkillScope skillScope = (SkillScope)this.SkillScope;
            UnitAI skillAi = (UnitAI)SkillAI;
            SkillSort skillSort = (SkillSort)this.SkillSort;
            SkillRequire skillRequire = (SkillRequire)this.SkillRequire;
            // Converts the chosen requirement value to Fix64 once; the config branch may overwrite
            // it.
            Fix64 skillRequireValue = this.GetIsIntRequire ? (Fix64)SkillRequireValue2 : (Fix64)SkillRequireValue;
            // filterGuard is false only when selecting enemies without IgnoreArmor; for example,
            // IsEnemy = false gives true whatever IgnoreArmor holds.
            bool filterGuard = this.IgnoreArmor || !this.IsEnemy;
            bool selectDie = this.IsSelectDie;
            int skillCount = this.SkillCount;
            bool isSingle = this.IsSingle;
            Fix64 area = (Fix64)this.SkillArea;
            // Holds the negation of NoCheckCastle and is passed as the last argument of
            // CheckTarget.
            bool noCheckCastle = !this.NoCheckCastle;
            // Config mode overwrites site, camp side, scope, AI, sort, requirement and its value,
            // count, area, guard and death flags and single mode; noCheckCastle, IsMaster,
            // ExcludeBefore, IsRefPos and the floor and column settings still come from the node.
            if (this.IsConfig)
            {
                //固定读取配置
                if (skillConfig == null) { return SetResult(Action.Result.Failed); }
                skillSite = skillConfig.SkillSite;
                isEnemy = skillConfig.IsEnemy;
                skillScope = skillConfig.SkillScope;
                // A config marked random forces UnitAI.Random over its configured AI.
                skillAi = skillConfig.IsRandom ? UnitAI.Random : skillConfig.UnitAI;
                skillSort = (SkillSort)skillConfig.Other.QueryInt("SkillSort",0);
                skillRequire = skillConfig.SkillRequire;
                // OtherValue is used only when ExistRequireValue reports that this requirement
                // takes a value; otherwise the value is zero.
                skillRequireValue = SkillHelper.ExistRequireValue(skillRequire) ? skillConfig.OtherValue : Fix64.zero;
                skillCount = skillConfig.SkillCount;
                area = skillConfig.Area;
                // Non-damage skills always filter guards; damage skills do so only when the
                // "NoFilterGuard" flag is set in Other.
                filterGuard = !skillConfig.IsDamageSkill || skillConfig.Other.QueryBoolean("NoFilterGuard");
                selectDie = skillConfig.Other.QueryBoolean("SelectDieTarget");
                // Shoot and Link skills count as single-target.
                isSingle = skillConfig.SkillType == SkillType.Shoot || skillConfig.SkillType == SkillType.Link;
            }
            // SkillData.GetArea is applied to whichever base area was chosen, so it runs in both
            // modes.
            area = skillData.GetArea(area);
            //执行获取目标（特殊类型）
            //1 指定自己
            if (skillSite == ETHotfix.SkillSite.Self)
            {
                // Self selection bypasses every filter and stores a one-element array holding the
                // caster's id.
                LongArray array = LongArray.Create(1);
                array.Add(subUnit.Id);
                SetTargets(array);
                return SetResult(Action.Result.Success);
            }
            //获取拥有者
            if(IsMaster)
            {
                // Looks up the unit with the caster's MasterID; if none is found an empty array is
                // still stored and the step succeeds.
                LongArray array = LongArray.Create(1);
                SubUnit enemy = BattleField.FightComponent.GetEnemyUnit(subUnit.MasterID,true);
                if (enemy != null)
                {
                    array.Add(enemy.Id);
                }
                SetTargets(array);
                return SetResult(Action.Result.Success);
            }
            //常规
            isSingle = isSingle || skillScope <= ETHotfix.SkillScope.Single;
            //战斗阵营
            BattleCamp battleCamp = isEnemy ? subUnit.EnemyCamp : subUnit.BattleCamp;
            // TempSkillBindId is written into the caster's BattleData just before the site lookup
            // and reset to 0 right after, so it is set only during GetUnitBySkillSite;
            // IsUnitDisable brackets IsSatisfySite the same way.
            if (skillSite == ETHotfix.SkillSite.SkillBindUnit && skillConfig != null)
            {
              subUnit.BattleData.SetOther("TempSkillBindId", skillConfig.MainID);
            }
            //获取目标
            LongArray viewArray = runtimeTree.BattleField.BattleUnit.GetUnitBySkillSite(battleCamp, skillSite, subUnit, this.IsSelectDie);
            if (skillSite == ETHotfix.SkillSite.SkillBindUnit && skillConfig != null)
            {
              subUnit.BattleData.SetOther("TempSkillBindId", 0);
            }

            //检查限定层数
            int assignFloor = runtimeTree.DData.QueryInt("AssignFloor",0);
            if (assignFloor > 0)
            {
                SingleComponent<SkillHelper>.Instance.CheckTargetAssignFloor(viewArray, subUnit, assignFloor);
            }

            // Floor list for the guard check: the inspector list wins when non-empty, else the
            // tree's "AssignFloors"; with IsCastleSort it stays null.
            List<int> assignFloors = null;
            if (!this.IsCastleSort)
            {
                assignFloors = this.AssignFloors?.List;
                if (assignFloors == null || assignFloors.Count == 0)
                {
                    assignFloors = runtimeTree.DData.QueryIntList("AssignFloors");
                }
            }

            //检查限定列数
            int assignColumn = runtimeTree.DData.QueryInt("AssignColumn",0);
            if (assignColumn > 0)
            {
                SingleComponent<SkillHelper>.Instance.CheckTargetAssignColumn(viewArray, subUnit, assignColumn);
            }

            List<int> assignColumns = null;
            if (!this.IsCastleSort)
            {
                assignColumns = this.AssignColumns?.List;
                if (assignColumns == null || assignColumns.Count == 0)
                {
                    assignColumns = runtimeTree.DData.QueryIntList("AssignColumns");
                }
            }

            // Both the raw inspector lists and the resolved lists with their fallbacks are passed,
            // together with the single floor and column values.
            SingleComponent<SkillHelper>.Instance
            .CheckTargetsGuard(viewArray, subUnit, skillScope, skillSite, isEnemy, this.IsSelectDie, filterGuard, this.IsCastleSort, this.AssignFloors?.List, this.AssignColumns?.List, assignFloor, assignFloors, assignColumn, assignColumns);
            //额外的检查
            bool alreadyRequire = false;
            // ContainBuffFirst goes to CheckTargetsBuff with the inspector's SkillRequireValue2;
            // when that returns true the AI sort below is skipped. Any other requirement goes
            // through CheckTargetRequire and is then always sorted.
            if(skillRequire == ETHotfix.SkillRequire.ContainBuffFirst)
            {
                alreadyRequire = SingleComponent<SkillHelper>.Instance.CheckTargetsBuff(viewArray, subUnit, this.SkillRequireValue2);
            }
            else
            {
                SingleComponent<SkillHelper>.Instance.CheckTargetRequire(viewArray, subUnit, skillRequire, skillRequireValue, skillAi);
            }
            if (!alreadyRequire)
            {               
                SingleComponent<SkillHelper>.Instance.SortAI(viewArray, skillAi, skillSort, subUnit, position);
            }
            // Runs after sorting, with the count and requirement, so it sees the ordered list.
            SingleComponent<SkillHelper>.Instance
                        .AfterCheckTargetRequire(viewArray, subUnit, skillCount, skillRequire);

            //剔除无效的上次目标
            if (ExcludeBefore)
            {
                if (runtimeTree.DData.QueryBoolean("ImpactTarget"))
                {
                    long target = runtimeTree.DData.QueryLong("Target");
                    viewArray.Remove(target);
                }
                else
                {
                    LongArray targets = runtimeTree.DData.Query<LongArray>("Targets");
                    if(targets != null)
                    {
                        for (int i = 0; i < targets.Count; i++)
                        {
                            viewArray.Remove(targets[i]);
                        }
                    }
                }
            }
            //设置目标数量
            int newCount = skillCount > 0 ? skillCount : viewArray.Length;
            //额外的设置
            if (isSingle && skillScope < ETHotfix.SkillScope.BEffect)
            {
                skillScope = ETHotfix.SkillScope.Single;
            }
            // IsRefPos replaces the position read from the tree's data with the caster's current
            // position.
            if (this.IsRefPos)
            {
                position = subUnit.Position;
            }
            //转换为目标
            viewArray = SingleComponent<SkillHelper>.Instance
                .CheckTarget(viewArray, subUnit, position, skillScope, area, skillSite, isEnemy, isSingle, newCount, selectDie, noCheckCastle);
            // An empty result is disposed and turned into null, so SetTargets receives null rather
            // than an empty array when nothing was found.
            if(viewArray == null || viewArray.Count == 0)
            {
                if (viewArray != null)
                {
                    viewArray.Dispose();
                }
                viewArray = null;
            }
            SetTargets(viewArray);
            return SetResult(Action.Result.Success);       
        }

        /// <summary>
        /// Chooses the cached or the regular target store by CacheTargets; IsAddArray is passed to
        /// both.
        /// </summary>
        private void SetTargets(LongArray units)
        {
            if (this.CacheTargets)
            {
                SetCacheSkillTargets(units, IsAddArray);
            }
            else
            {
                SetSkillTargets(units, IsAddArray);
            }
        }

        //重新筛选目标是否有效
        public bool IsUnitDisable(ETRuntimeTree runtimeTree, SubUnit target)
        {
            // Returns true when the target should no longer count; a missing target or tree, or a
            // disposed tree, counts as disabled.
            if (target == null || runtimeTree == null || runtimeTree.IsDisposed)
            {
                return true;
            }
            // Config mode skips the field-based checks: an unavailable release disables the
            // target, otherwise IsEnemyDisable decides using the release's SkillData.
            if (IsConfig)
            {
                if (runtimeTree.BattleField.UnAvailableSkill(runtimeTree.ReleaseId))
                {
                    return true;
                }
                DData skillRelease = runtimeTree.BattleField.SkillRelease.Get(runtimeTree.ReleaseId);
                SkillData skillData = skillRelease.Query<SkillData>("SkillData");
                //读取配置的直接用
                return SingleComponent<SkillHelper>.Instance.IsEnemyDisable(skillData, target, runtimeTree.ReleaseId, false);
            }
            // The remaining checks mirror the custom path of OnFunc2 (death, castle units, camp,
            // guards, floor and column limits, site, requirement and castle order) and return true
            // at the first one that fails.
            if (!this.IsSelectDie && target.IsDie)
            {
                return true;
            }
            if (target.UnitData.IsBattleCastle)
            {
                return true;
            }
            bool isEnemy = this.IsEnemy;
            if (isEnemy)
            {
                if (target.UnitData.BattleCamp != runtimeTree.SubUnit.EnemyCamp)
                {
                    return true;
                }
                // An enemy guard is rejected unless IgnoreArmor is set or ExistBattleBottom is
                // false for its team.
                if (target.IsGuard && !this.IgnoreArmor && target.TeamData.ExistBattleBottom())
                {
                    return true;
                }
            }
            else
            {
                if (target.UnitData.BattleCamp != runtimeTree.SubUnit.BattleCamp)
                {
                    return true;
                }
            }
            int assignFloor = runtimeTree.DData.QueryInt("AssignFloor", 0);
            if (assignFloor > 0)
            {
                if (target.BattleUnitData.RealFloor != assignFloor)
                {
                    return true;
                }
            }
            if (!this.IsCastleSort)
            {
                // Same fallback as in OnFunc2: a non-empty inspector list wins, else the tree's
                // "AssignFloors"; an empty result places no limit.
                List<int> assignFloors = this.AssignFloors?.List;
                if (assignFloors == null || assignFloors.Count == 0)
                {
                    assignFloors = runtimeTree.DData.QueryIntList("AssignFloors");
                }
                if(assignFloors != null && assignFloors.Count > 0)
                {
                    if (!assignFloors.Contains(target.BattleUnitData.RealFloor))
                    {
                        return true;
                    }
                }
            }
            int assignColumn = runtimeTree.DData.QueryInt("AssignColumn", 0);
            if (assignColumn > 0)
            {
                if (target.BattleUnitData.Column != assignColumn)
                {
                    return true;
                }
            }
            if (!this.IsCastleSort)
            {
                List<int> assignColumns = this.AssignColumns?.List;
                if (assignColumns == null || assignColumns.Count == 0)
                {
                    assignColumns = runtimeTree.DData.QueryIntList("AssignColumns");
                }
                if (assignColumns != null && assignColumns.Count > 0)
                {
                    if (!assignColumns.Contains(target.BattleUnitData.Column))
                    {
                        return true;
                    }
                }
            }
            // Same TempSkillBindId bracket as in OnFunc2, here around IsSatisfySite.
            SkillSite skillSite = (SkillSite)SkillSite;
            if (skillSite == ETHotfix.SkillSite.SkillBindUnit && runtimeTree.SkillConfig != null)
            {
                runtimeTree.SubUnit.BattleData.SetOther("TempSkillBindId", runtimeTree.SkillConfig.MainID);
            }
            bool skill = SingleComponent<SkillHelper>.Instance.IsSatisfySite(runtimeTree.SubUnit, skillSite, target);
            if (skillSite == ETHotfix.SkillSite.SkillBindUnit && runtimeTree.SkillConfig != null)
            {
                runtimeTree.SubUnit.BattleData.SetOther("TempSkillBindId", 0);
            }
            if (!skill)
            {
                return true;
            }
            // The requirement value is picked by GetIsIntRequire exactly as in OnFunc2.
            Fix64 skillRequireValue = this.GetIsIntRequire ? (Fix64)SkillRequireValue2 : (Fix64)SkillRequireValue;
            if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(target, runtimeTree.SubUnit, (SkillRequire)this.SkillRequire, skillRequireValue))
            {
                return true;
            }
            // With IsCastleSort, a guard must also pass IsCastleSort against the inspector floor
            // and column lists.
            if (this.IsCastleSort && target.IsGuard)
            {
                if (!SingleComponent<SkillHelper>.Instance.IsCastleSort(target, runtimeTree.SubUnit, this.AssignFloors?.List, this.AssignColumns?.List))
                {
                    return true;
                }
            }
            return false;
        }

        public int GetSkillCount(ETRuntimeTree runtimeTree)
        {
            // Config mode reads SkillCount from the tree's config and yields 0 when the tree or
            // config is null; otherwise the field value is returned.
            return IsConfig ? runtimeTree?.SkillConfig?.SkillCount ?? 0 : SkillCount;
        }
    }
}
