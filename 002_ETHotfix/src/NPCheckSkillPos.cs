/*
 * Corrects where a skill will be placed on the battlefield, for skills aimed at a formation that
 * changes. DoArray reads the release position from the runtime tree's data. In common mode it
 * refreshes the position directly. Otherwise it estimates where the skill's main area falls, wave
 * offsets included, and refreshes only when that point lies past the side's original limit.
 * RefreshPos picks a floor or column that still holds units, following the priority lists or the
 * unit's FloorAI. It then optionally moves the tree's position through SkillHelper and writes the
 * chosen floor or column back to the tree data for effects. Unavailability is the only case that
 * returns false.
 */
using ETModel;
using NPBehave;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 校正技能位置
    /// 主要针对敌人动态长宽放技能。
    /// 校正条件：因为主要是走远程这一套流程。所以近战移动，方向没有修正。
    /// 减少技能负载，不再利用一个技能给多个敌人叠加。
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/校正技能位置")]
    public class NPCheckSkillPos : NPImpactData
    {
        [CustomLabel("是否重刷位置")]
        public bool ResetPos = false;
        [CustomLabel("通用校正")]
        public bool IsCommon = false;
        /// <summary>
        /// Shown only when IsCommon is off, since the armor check runs only on the non-common path.
        /// </summary>
        [CustomLabel("是否无视装甲")]
        [Conditional("GetIsCommon", BoolTest.ShowIfFalse)]
        public bool IgnoreArmor = false;
        /// <summary>
        /// PosType, IsMulti and IsColumn appear in the inspector only when ResetPos is on.
        /// </summary>
        [Popup("GetSkillPosCheckType", true)]
        [CustomLabel("位置类型")]
        [Conditional("IsResetPos", BoolTest.ShowIfTrue)]
        public int PosType = 0;
        [CustomLabel("是否多选")]
        [Conditional("IsResetPos", BoolTest.ShowIfTrue)]
        public bool IsMulti = false;
        [CustomLabel("是否按列")]
        [Conditional("IsResetPos", BoolTest.ShowIfTrue)]
        public bool IsColumn = false;
        /// <summary>
        /// 是否通用
        /// </summary>
        public bool GetIsCommon => IsCommon;
        public bool IsResetPos => ResetPos;
        public PopupValues<int> GetSkillPosCheckType => BehaviourHelper.SkillPosCheckType;
        /// <summary>
        /// 是否层数优先级
        /// </summary>
        public bool IsFloorSort => ResetPos && !IsColumn;
        /// <summary>
        /// 是否列优先级
        /// </summary>
        public bool IsColumnSort => ResetPos && IsColumn;
        /// <summary>
        /// FloorsSort is shown when ResetPos is on and IsColumn is off, and ColumnsSort when both
        /// are on; RefreshPos still reads them whatever ResetPos is.
        /// </summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "层数优先级")]
        [Conditional("IsFloorSort", BoolTest.ShowIfTrue)]
        public IntList FloorsSort = new IntList();
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "列数优先级")]
        [Conditional("IsColumnSort", BoolTest.ShowIfTrue)]
        public IntList ColumnsSort = new IntList();
        protected override bool IsChangePos => true;
        /// <summary>
        /// The node reports IsArray as true and overrides DoArray; it has no Execute override.
        /// </summary>
        public override bool IsArray => true;
        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            // The owning tree is cast once here; both the release position and the output keys
            // live in its DData.
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            // 是否可用
            if (UnAvailable)
            {
                return false;
            }
            // 释放时的站位
            Fix3 position = runtimeTree.DData.QueryFix3("Position");
            // 通用检测，实时的方向会影响检测
            if (IsCommon)
            {
                // 按列阵型，则暂时通用时不需
                if (IsColumn)
                {
                    // In common mode a column layout is left untouched and counted as success.
                    return true;
                }
                RefreshPos(runtimeTree, battleField, position);
                return true;
            }

            TeamData team = battleField.GetFirstTeamByUnit(runtimeTree.SkillConfig.IsEnemy, runtimeTree.SubUnit);
            if (team == null)
            {
                // Without a team on the skill's side there is nothing to measure against, so the
                // node succeeds without changes.
                return true;
            }

            // 存在装甲，会在装甲行内重刷位置
            if (!IgnoreArmor && team.ExistBattleBottom())
            {
                // With armor present and IgnoreArmor off, the node stops here and leaves
                // correction to the armor row.
                return true;
            }

            //存在予以防御迁跃，增加技能叠加判断，主位置超过左右边界则用刷新过的位置来校正
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            Fix64 skillOffset = position.x;
            // For multi-wave skills with a horizontal wave offset, the checked point moves to the
            // far edge of the area and back by the waves already cast: position.x 5, Area 4,
            // Forward 1, WaveOffset.x 2 and wave 3 give 5 + 2 - 4 = 3.
            if (skillData.Wave > 1 && skillData.WaveOffset.x != Fix64.zero)
            {
                skillOffset += skillData.Area / 2 * skillData.Forward;
                int smallWave = releaseData.QueryInt("Wave", 0);
                skillOffset -= skillData.WaveOffset.x * (smallWave - 1);
            }
            bool isRight = team.IsRightSide;
            // The limit sits just outside the side's original edge by Fix64.DECIMAL_DOT_1, so a
            // point exactly on the edge does not trigger.
            Fix64 limit = isRight ? battleField.BattleInfo.OriginRightLimit + Fix64.DECIMAL_DOT_1 : battleField.BattleInfo.OriginLeftLimit - Fix64.DECIMAL_DOT_1;
            // Right-side teams trigger at or beyond the right limit, and left-side teams at or
            // beyond the left limit.
            bool checkLimit = isRight ? skillOffset >= limit : skillOffset <= limit;
            if (checkLimit)
            {
                // 主站位超过可放技能边界了，会校正到规则内。
                // 那么将这个主攻击空间用于校正技能放置
                runtimeTree.DData.SetBoolean("IsSkillGuard", true);
                // The IsSkillGuard flag is set on the tree data before the refresh, and only on
                // this out-of-bounds path.
                RefreshPos(runtimeTree, battleField, position);
            }
            await ETTask.CompletedTask;
            return true;
        }

        private void RefreshPos(ETRuntimeTree runtimeTree, BaseBattleField battleField, Fix3 position)
        {
            // assigns is filled only in multi mode; assign keeps the single chosen floor or
            // column, or -1 when none has units.
            List<int> assigns = null;
            // 层数、列数
            int assign = -1;
            // 找存活的敌人来校正
            bool isCommand = runtimeTree.SkillConfig.IsEnemy == !runtimeTree.SubUnit.IsEnemyNow;
            // 当前没法将不同的team分得那么开，以后再有另外玩法再改了
            TeamData team = battleField.GetFirstTeamByUnit(runtimeTree.SkillConfig.IsEnemy, runtimeTree.SubUnit);
            // Column mode uses ColumnsSort only; an empty list or a missing team leaves assign at
            // -1.
            if (IsColumn)
            {
                if (ColumnsSort != null)
                {
                    for (int i = 0; i < ColumnsSort.Count; i++)
                    {
                        int column = ColumnsSort[i];
                        int num = team?.GetBattleColumnUnitsNum(column, false) ?? 0;
                        if (num > 0)
                        {
                            assign = column;
                            // In single mode the first column with units wins; in multi mode every
                            // matching column is collected and assign ends on the last match.
                            if (!IsMulti)
                            {
                                break;
                            }
                            if (assigns == null)
                            {
                                assigns = new List<int>();
                            }
                            assigns.Add(assign);
                        }
                    }
                }
            }
            else if (FloorsSort != null && FloorsSort.Count > 0)
            {
                // 按层数，需要有层优先级
                for (int i = 0; i < FloorsSort.Count; i++)
                {
                    int floor = FloorsSort[i];
                    // Common mode counts units per floor from the battle info for the commanding
                    // side, not from one team.
                    int num = IsCommon 
                        ? battleField.BattleInfo.GetFloorNum(isCommand, floor) 
                        : team?.GetBattleFloorUnitsNum(floor, false) ?? 0;
                    if (num > 0)
                    {
                        assign = floor;
                        if (!IsMulti)
                        {
                            break;
                        }
                        if (assigns == null)
                        {
                            assigns = new List<int>();
                        }
                        assigns.Add(assign);
                    }
                }
            }
            else if(!IsMulti)
            {
                // 加个默认流程，没有这个，npc就不会去校正位置了。
                int[] aiFloors = runtimeTree.SubUnit.RefData.FloorAI;
                // This fallback runs only in single, floor-based mode with no floor priority; a
                // unit without FloorAI checks floors 1, 2 and 3 in that order.
                if(aiFloors == null || aiFloors.Length == 0)
                {
                    aiFloors = new int[] { 1, 2, 3 };
                }
                for (int i = 0; i < aiFloors.Length; i++)
                {
                    int floor = aiFloors[i];
                    int num = team?.GetBattleFloorUnitsNum(floor, false) ?? 0;
                    if (num > 0)
                    {
                        assign = floor;
                        break;
                    }
                }
            }
            // 校正技能位置，超过边界的话，会再往内校正
            if (ResetPos)
            {
                // 校正位置
                Fix3 pos = SingleComponent<SkillHelper>.Instance.CheckPos(runtimeTree, battleField, isCommand, assign, IsColumn, IsMulti, position);
                // CheckPos computes the position for the chosen floor or column, CheckPosCheck
                // then adjusts it by PosType, and the result replaces the tree's position.
                pos = SingleComponent<SkillHelper>.Instance.CheckPosCheck(runtimeTree, pos, PosType);
                runtimeTree.SetPosition(pos);
            }
            // 技能写入，给特效使用
            if (assigns != null)
            {
                // Multi mode stores the list under AssignColumns or AssignFloors. Otherwise,
                // including multi mode with no match, a single int goes under AssignColumn or
                // AssignFloor, -1 when nothing was found.
                runtimeTree.DData.Set(IsColumn ? "AssignColumns" : "AssignFloors", assigns);
            }
            else {
                runtimeTree.DData.SetInt(IsColumn ? "AssignColumn" : "AssignFloor", assign);
            }
        }
    }
}
