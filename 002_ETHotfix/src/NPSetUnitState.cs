/*
 * Sets the target unit's state. It can put RealAnim in the unit's animation key for attack, move
 * or skill states, and it can return the unit to idle afterwards. Both the reset of the override
 * and the return to idle are packed into one callback that is handed to SetUnitState.
 */
using NPBehave;
using Action = System.Action;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("6_数据/设置单位状态")]
    public class NPSetUnitState : NPImpactData
    {
        [Popup(new int[] { 1, 2, 3, 4, 5 }, new string[] { "待机", "移动", "攻击", "技能", "死亡" })]
        [CustomLabel("状态")] public int State = (int)UnitState.Idle;
        [CustomLabel("是否回到待机")] public bool IsAuto;
        [CustomLabel("实际动画名")] public string RealAnim;
        [CustomLabel("是否释放者")] public bool IsSelf;

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie) return true;

            Action callBack = null;
            var animKey = string.Empty;
            if (!string.IsNullOrEmpty(RealAnim))
            {
                // Only Attack, Move and Skill map to an animation key. Idle or Death with RealAnim
                // set gets no override.
                switch (State)
                {
                    case (int)UnitState.Attack:
                        animKey = "Motion_Attack";
                        break;
                    case (int)UnitState.Move:
                        animKey = "Motion_Move";
                        break;
                    case (int)UnitState.Skill:
                        animKey = "Motion_Skill";
                        break;
                }
            }

            if (!string.IsNullOrEmpty(animKey))
            {
                // The override is written before the state change, and the callback clears it
                // again.
                target.BattleData.SetOther(animKey, RealAnim);
                callBack += () => {
                    target.BattleData.SetOther(animKey, string.Empty);
                };
            }
            if (IsAuto)
            {
                // The delegates run in the order they were added, so the override is cleared
                // before idle is set. Idle is skipped if the unit has died.
                callBack += () =>
                {
                    if (!target.IsDie)
                        target.SetUnitState(UnitState.Idle);
                };
            }

            // callBack stays null when there is no override and IsAuto is off.
            target.SetUnitState((UnitState)State, callBack);
            return true;
        }
    }
}
