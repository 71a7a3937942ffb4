/*
 * Runs a move effect over an array of targets while the caster moves. DoArray takes a start point
 * from the tree's stored Position and writes it to Charge_LastMovePos and Charge_MovePos. It then
 * registers a per-frame battle update action, which passes each unit to
 * SkillHelper.MoveUpdateAction along with one pooled dictionary. SkillHelper.DoMoveTask drives the
 * move; when it finishes, the action is unregistered and the dictionary goes back to the pool.
 * GetAllModels and GetSkins collect names from MoveData and from both buff lists.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 使用移动魔法，适用于移动状态下修改位置的情况
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/移动魔法")]
    public class NPMoveMagic : NPImpactData
    {
        [CustomLabel("数据")]
        public MoveData Data = new MoveData();

        [SerializeReference]
        [Reference]
        public NPGetSkillTarget SelectData = new NPGetSkillTarget();
        [CustomLabel("缓存终点位置")]
        public bool IsEndPos;
        protected override void OnInit()
        {
            // Both buff lists get their ids from SkillHelper.InitBuffId with this tree before any
            // execution; a null list is skipped.
            List<SingleBuffData> list = Data.BuffList?.List;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    SingleBuffData data = list[i];
                    SkillHelper.Instance.InitBuffId(RuntimeTree, data);
                }
            }
            list = Data.BackBuffList?.List;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    SingleBuffData data = list[i];
                    SkillHelper.Instance.InitBuffId(RuntimeTree, data);
                }
            }
        }

        protected override bool IsChangePos => true;
        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (UnAvailable) { return false; }
            if (!battleField.IsLogic)
            {
                // Outside logic-only battles, D_ExecuteArray is started as a fire-and-forget
                // coroutine, so the move below runs alongside it.
                DoSub(battleField, D_ExecuteArray(battleField, releaseID, targets), ReleaseId).Coroutine();
            }

            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            Fix3 fromPos = runtimeTree.DData.QueryFix3("Position");
            // Area is split around the start point and signed by facing. For example, Area 4 with
            // Forward -1 gives halfArea -2, so x below is moved by +2. An Area of 0 or less leaves
            // the start unchanged.
            Fix64 halfArea = Data.Area / 2 * skillData.Forward;
            Fix3 lastMovePos = fromPos;
            if (Data.Area > 0)
            {
                lastMovePos.x -= halfArea;
            }
            // Every call of the update action shares this dictionary during the move, and the
            // DoMoveTask callback clears it. It is released to the pool only after the action has
            // been removed.
            var updateDict = Pools.GetDict<long, Fix64>();
            runtimeTree.DData.Set("Charge_LastMovePos", lastMovePos);
            runtimeTree.DData.Set("Charge_MovePos", lastMovePos);
            var action = new Action<SubUnit>((target) =>
            {
                SkillHelper.Instance.MoveUpdateAction(runtimeTree, Data, target, SelectData, updateDict);
            });
            long actionId = battleField.IDGenerater.Get();
            battleField.MsgManager.Publish("AddBattleUpdateAction", actionId, action);
            // Nothing after this runs until DoMoveTask completes the whole move.
            await SkillHelper.Instance.DoMoveTask(runtimeTree, Data, () =>
            {
                updateDict.Clear();
            });
            battleField.MsgManager.Publish("RemoveBattleUpdateAction", actionId);
            Pools.Release(updateDict);

            // The node can become unavailable during the move; in that case the end position is
            // not applied.
            if (UnAvailable) { return false; }

            // IsEndPos snaps the tree to the far edge of the area by shifting fromPos.x by
            // +halfArea, mirroring the shift at the start.
            if (IsEndPos && Data.Area > 0)
            {
                fromPos.x += halfArea;
                runtimeTree.SetPosition(fromPos);
            }
            await ETTask.CompletedTask;
            return true;
        }

        public override List<string> GetAllModels()
        {
            List<string> modelList = new List<string>();
            if (Data != null)
            {
                modelList.Add(Data.Effect);
                modelList.Add(Data.HitEffect);
                if (Data.Skins != null && Data.Skins.Count > 0)
                {
                    // Each skin variant is the skin prefix joined to an effect name and is added
                    // only for non-empty names. The base Effect and HitEffect are added as they
                    // are.
                    for (int j = 0; j < Data.Skins.Count; j++)
                    {
                        //皮肤存储模型
                        if (!string.IsNullOrEmpty(Data.Effect))
                        {
                            modelList.Add(Data.Skins[j] + Data.Effect);
                        }
                        if (!string.IsNullOrEmpty(Data.HitEffect))
                        {
                            modelList.Add(Data.Skins[j] + Data.HitEffect);
                        }
                    }
                }
                if (Data.BuffList != null)
                {
                    foreach (SingleBuffData buffData in Data.BuffList)
                    {
                        modelList.AddRange(buffData.GetAllModels(buffData));
                    }
                }
                if (Data.BackBuffList != null)
                {
                    foreach (SingleBuffData buffData in Data.BackBuffList)
                    {
                        modelList.AddRange(buffData.GetAllModels(buffData));
                    }
                }
            }
            return modelList;
        }

        public override List<string> GetSkins()
        {
            List<string> list = new List<string>();
            if (Data?.Skins != null)
            {
                list.AddRange(Data.Skins.List);
            }
            if (Data?.BuffList != null)
            {
                foreach (SingleBuffData data in Data.BuffList)
                {
                    list.AddRange(data.GetSkins(data));
                }
            }
            if (Data?.BackBuffList != null)
            {
                foreach (SingleBuffData data in Data.BackBuffList)
                {
                    list.AddRange(data.GetSkins(data));
                }
            }
            return list;
        }
    }
}
