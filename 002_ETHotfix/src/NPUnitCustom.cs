/*
 * Turns custom AI on or off for a living target by calling RefreshCustomeAI with IsCustom. A
 * missing or dead target succeeds without any change.
 */
using NPBehave;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    [Serializable, NodeMenuLabel("6_数据/单位自定义状态")]
    public class NPUnitCustom : NPImpactData
    {
        [CustomLabel("是否自定义AI")] public bool IsCustom = true;


        public async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie) return true;

            target.RefreshCustomeAI(IsCustom, logicActive: 1);
            return true;
        }
    }
}
