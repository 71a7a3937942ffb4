/*
 * Applies one of the battlefield state changes listed in the State popup to the target. Execution
 * runs two switches. The first handles states 10, 13 and 14 even for dead targets. After returning
 * early for a dead target, the second handles selectability, custom AI, the release-block counter
 * and the air/land site. States 6, 7, 11 and 12 have no case in either switch, so for them Execute
 * just returns true.
 */
using NPBehave;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("6_数据/单位战场状态")]
    public class NPSetUnitBattleFieldState : NPImpactData
    {
        /// <summary>
        /// Each State value is the position of its label in the second array.
        /// </summary>
        [Popup(new int[]
        {
            0,
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            11,
            12,
            13,
            14,
            15,
            16
        }, new string[]
        {
            "进入战场",
            "离开战场",
            "自定义AI",
            "取消自定义AI",
            "禁止释放技能",
            "取消禁止释放技能",
            "隐藏其它条",
            "显示其它条",
            "切换空中单位",
            "切换地面单位",
            "技能整场生效次数",
            "隐藏血条特效",
            "显示血条特效",
            "正在复活",
            "延迟复活",
            "可以选中",
            "无法选中"
        })]
        [CustomLabel("状态")] public int State;
        [Conditional("IsValue")]
        [CustomLabel("值")] public bool Value;
        [Conditional("IsIntValue")]
        [CustomLabel("值")] public int IntValue;
        [CustomLabel("是否释放者")] public bool IsSelf;

        /// <summary>
        /// The bool field appears for every State of 13 or more, but only 13 and 14 read it.
        /// </summary>
        public bool IsValue => State >= 13;
        public bool IsIntValue => State == 10;

        protected override void OnInit()
        {
            // State 10 sets IsSelfTarget whatever IsSelf is.
            IsSelfTarget = IsSelf || State == 10;
        }

        public async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)
            { return true; }
            switch (State)
            {
                case 10:
                    {
                        // A count of zero or less is treated as 1.
                        var value = IntValue > 0 ? IntValue : 1;
                        // The call is made with the tree's skill config ID. When the owner or its
                        // BattleData is null, disabled is false and nothing else happens. When it
                        // returns true, Disable is set on the current skill's release data.
                        var disabled = RuntimeTree.SubUnit?.BattleData?.UpdateSkillEffectTimes(RuntimeTree.SkillConfig.Id, value) ?? false;
                        if (disabled)
                        {
                            if (UnAvailable) return false;
                            var releaseData = battleField.SkillRelease.Get(releaseID);
                            var skillData = releaseData.Query<SkillData>("SkillData");
                            skillData.GetReleaseData().SetBoolean("Disable", true);
                        }
                    }
                    break;
                case 13:
                    target.InRelive = Value;
                    break;
                case 14:
                    target.BattleData?.SetBoolean("DelayRelive", Value);
                    break;
            }
            // Every state below needs a living target.
            if (target.IsDie) return true;

            switch (State)
            {
                case 0:
                    target.ReleaseCanSelect(-1);
                    target.RefreshCustomeAI(false, logicActive: 1);
                    // CantRelease is a counter that leaving (1) and blocking (4) raise and
                    // entering (0) and unblocking (5) lower, so these states have to be used in
                    // matching pairs.
                    target.UnitData.BattleData.CantRelease -= 1;
                    break;
                case 1:
                    target.AddCanSelect();
                    target.RefreshCustomeAI(true, logicActive: 1);
                    target.UnitData.BattleData.CantRelease += 1;
                    break;
                case 2:
                    target.RefreshCustomeAI(true, logicActive: 1);
                    break;
                case 3:
                    target.RefreshCustomeAI(false, logicActive: 1);
                    break;
                case 4:
                    target.UnitData.BattleData.CantRelease += 1;
                    break;
                case 5:
                    target.UnitData.BattleData.CantRelease -= 1;
                    break;
                case 8:
                    // States 8 and 9 move the target between the air and land sites through the
                    // battlefield's unit manager.
                    target.BattleField.BattleUnit.ChangeSite(target, (int)BattleSite.Air);
                    break;
                case 9:
                    target.BattleField.BattleUnit.ChangeSite(target, (int)BattleSite.Land);
                    break;
                case 15:
                    target.ReleaseCanSelect(-1);
                    break;
                case 16:
                    target.AddCanSelect();
                    break;
            }
            return true;
        }
    }
}
