/*
 * Brings a dead unit back to life after a delay, as a node effect. Execute filters out units that
 * may not revive, then gets the revive HP from GetLiveHp and the place from GetLivePos. It marks
 * the unit InRelive and waits LiveTime, then re-inits the unit at that place, sets its HP, records
 * the revive amount and invokes the stored m_StartRelive callback. A second wait for the revive
 * animation comes before the model is built and, for armor units, before the castle is widened.
 * PresentationStopped is checked after each wait, so a cancelled local demonstration ends the
 * node.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;
using Action = System.Action;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 复活单位
    /// </summary>
    [Serializable]
    [NodeMenuLabel("4_效果/复活")]
    public class NPRelive : NPImpactData
    {
        /// <summary>复活等待时间</summary>
        [CustomLabel("复活时间")]
        public float LiveTime;
        /// <summary>复活血量百分比(攻击力)</summary>
        [CustomLabel("复活血量比例：攻击")]
        public int LiveHpPercent;
        /// <summary>复活血量百分比(最大血量)</summary>
        [CustomLabel("复活血量比例：最大血量")]
        public int MaxLiveHpPercent;
        /// <summary>复活血量百分比(目标最大血量)</summary>
        [CustomLabel("复活血量比例：目标最大血量")]
        public int MaxTargetHpPercent;
        /// <summary>复活期间特效</summary>
        [CustomLabel("复活期间特效")]
        public string Effect = "";
        /// <summary>复活特效</summary>
        [CustomLabel("复活特效")]
        public string RebirthEffect = "";
        /// <summary>偏移值</summary>
        [SerializeReference]
        [SharedValueReference("复活偏移")]
        public SharedFix3 Offset = new SharedFix3();
        /// <summary>指定行数</summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "指定行数")]
        public IntList AssignRows = new IntList();
        [CustomLabel("复活动画")]
        public string Anim;
        [CustomLabel("复活特效延迟播放")]
        public float EffectTime;
        [CustomLabel("死亡位置")]
        public bool IsDiePos;
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "皮肤支持")]
        public StringList Skins = new StringList();
        /// <summary>
        /// Optional callback, taken and cleared at the start of each revive. It is invoked once the
        /// HP is set, or when the revive is abandoned because the battle ended or UnitData is gone.
        /// </summary>
        [NonSerialized]
        private Action m_StartRelive;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (PresentationStopped(battleField, target)) { return false; }
            if (UnAvailable) { return false; }
            // Only a dead unit that is not already reviving qualifies; any other unit is left as
            // is and counts as success.
            if (target == null || !target.IsDie || target.UnitData == null || target.InRelive)
            {
                return true;
            }
            if (battleField.BattleType == BattleType.Explore && !target.RefData.IsHero && !target.IsArmor)
            {
                //探索不允许复活非英雄
                return true;
            }
            if (target.BattleData.QueryBoolean("RemoveUnit"))
            {
                return true;
            }
            if (target.UnitData.CantRelive || (target.BuffComponent?.UnableRelive ?? false))
            {
                return true;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            SubUnit skillUnit = skillData.Unit;
            int skillKind = skillData.GetSkillKind();
            // A non-positive HP fails the node before InRelive is set, so the unit is not marked
            // as reviving.
            int liveHp = GetLiveHp(skillData, target);
            if (liveHp <= 0)
            {
                return false;
            }
            Fix3 position = GetLivePos(releaseData, target);

            // Cleared before the await, so a later Execute cannot pick up the same callback.
            var startRelive = m_StartRelive;
            m_StartRelive = null;
            target.InRelive = true;
            await battleField.FrameTimer.WaitAsync(FixHelper.MicroSec(LiveTime));
            if (PresentationStopped(battleField, target)) { return false; }
            if (!battleField.InBattle)
            {
                startRelive?.Invoke();
                return false;
            }
            if (target.UnitData == null)
            {
                NPBehave.Log.Error($"[{UnitHelper.Instance.GetUnitTopName(RuntimeTree.SubUnit.UnitId)}]尝试复活等待后，复活没有UnitData的单位[{UnitHelper.Instance.GetUnitTopName(target.UnitId)}]");
                startRelive?.Invoke();
                return false;
            }
            // The unit may have been removed during the wait; that ends the node with success and
            // without invoking the callback.
            if (target.BattleData.QueryBoolean("RemoveUnit"))
            {
                return true;//单位在复活期间已消失（如同步消息不清楚死亡）
            }

            //设置存活
            battleField.MsgManager.Publish("UnitAliveState", target.Id, true);
            //重新释放单位（成功后才真正绑定数据到团队）
            if (target.UnitData.IsCastleTarget)
            {
                // Castle-bound units revive at their slot position from CastleComponent, which
                // overrides the computed position when the component exists.
                CastleComponent castleCom = target.Castle?.Logic?.GetComponent<CastleComponent>();
                if (castleCom != null)
                {
                    position = castleCom.GetUnitPos(target.UnitData.Slot);
                }
            }
            // The unit is re-initialised before FixHp sets its HP. The revive amount is then
            // counted as ReviveHp, credited to the skill's unit.
            target.Init(target.UnitData, position, true);
            target.BattleField.BattleUnit?.RefreshDieUnits();
            //设置血量
            target.LifeComponent?.FixHp(liveHp, true);
            target.DamageCount(skillUnit, liveHp, DamageCountType.ReviveHp, skillKind, null, releaseID, null, "Revive");
            //开始复活
            startRelive?.Invoke();

            // Without Anim, the second wait defaults to 200 timer units. With Anim, it is the
            // animation length converted by FixHelper.MicroSec, and a length of 0 skips the wait
            // and its checks.
            long animTime = 200;
            if (!string.IsNullOrEmpty(Anim))
            {
                animTime = FixHelper.MicroSec(target.GetAnimTime(Anim));
            }
            if (animTime > 0)
            {
                await target.BattleField.FrameTimer.WaitAsync(animTime);
                if (PresentationStopped(battleField, target)) { return false; }
                if (!battleField.InBattle || target.BattleData == null)
                {
                    return false;
                }
                if (target.BattleData.QueryBoolean("RemoveUnit"))
                {
                    return true;
                }
            }

            //加载模型显示
            UnitFactory.Create(target, target.UnitType);
            if (GlobalConstant.PrintBattleLog)
            {
                target.BattleField.BattleInfo.AddLog($"复活{UnitHelper.Instance.GetUnitFullName(target.UnitId)}用时{LiveTime}秒");
            }
            if (UnAvailable) { return false; }
            if (target.IsArmor)//复活城墙需增加宽度
            {
                UnitDisplayData display = target.Castle?.UnitData.DisplayCfg;
                if (display != null)
                {
                    // The castle's display width grows by the revived armor's body width,
                    // ArmorWidth records that width, and then battleField.UpdateLimit is called.
                    var width = target.RefData.BodyWidth;
                    display.BodyWidth += width;
                    display.ArmorWidth = width;
                    battleField.UpdateLimit();
                }
            }
            return true;
        }

        /// <summary>本地演示战斗已停止</summary>
        private static bool PresentationStopped(BaseBattleField battleField, SubUnit target)
        {
            // Only a local presentation on a HeroDrillBattleField can stop. It counts as stopped
            // when cancelled or disposed, or when the target is gone, disposed, moved to another
            // battle field or left without BattleData.
            HeroDrillBattleField drillField = battleField as HeroDrillBattleField;
            return drillField != null && drillField.IsLocalPresentation
                && (drillField.Cancelled || drillField.IsDisposed || target == null || target.IsDisposed
                    || !ReferenceEquals(target.BattleField, drillField) || target.BattleData == null);
        }

        /// <summary>计算复活血量</summary>
        private int GetLiveHp(SkillData skillData, SubUnit target)
        {
            // MaxTargetHpPercent takes priority and uses the revived unit's MaxHp: 30 with MaxHp
            // 2000 gives 600. Otherwise HP starts at the caster's MaxHp, scaled by
            // MaxLiveHpPercent. A positive LiveHpPercent replaces that with a share of the
            // caster's Attack, so 50 with Attack 300 gives 150. With all three at 0, the caster's
            // full MaxHp is used, truncated by int_value.
            if (MaxTargetHpPercent > 0)
            {
                return (target.MaxHp * (Fix64.New(MaxTargetHpPercent) / Fix64.hundred)).int_value;
            }
            Fix64 hp = skillData.Unit.MaxHp;
            if (MaxLiveHpPercent > 0)
            {
                hp *= Fix64.New(MaxLiveHpPercent) / Fix64.hundred;
            }
            if (LiveHpPercent > 0)
            {
                int attack = skillData.Unit.UnitData.Attack;
                hp = attack * (Fix64.New(LiveHpPercent) / Fix64.hundred);
            }
            return hp.int_value;
        }

        /// <summary>计算复活位置</summary>
        private Fix3 GetLivePos(DData releaseData, SubUnit target)
        {

            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            // The base is the tree's stored Position, unless IsDiePos picks the target's current
            // position. Offset is added with its x multiplied by the skill's Forward, so an offset
            // x of 2 becomes -2 when Forward is -1.
            Fix3 deadPos = RuntimeTree.DData.QueryFix3("Position");
            if (IsDiePos)//取死亡位置
            {
                deadPos = target.Position;
            }
            Fix3 pos = Offset.Value;
            //适配阵营Z轴
            pos.x *= skillData.Forward;
            //计算偏移值
            deadPos += pos;
            //指定时按位置和行数来计算坐标
            if (AssignRows.Count > 0)
            {
                // Land and air units keep separate counters in the release data. With AssignRows
                // [1, 3], the first land unit revived in a release gets row 1 and the second gets
                // row 3; air indices start from SkillCount. An index past the end of the list uses
                // row 0, and Y is then replaced by what GetLoadY returns for that row.
                bool isLand = target.UnitData.Site != (int)BattleSite.Air;
                int row = 0;
                if (isLand)
                {
                    int index = releaseData.QueryInt("LandUnitIndex", 0);
                    if (AssignRows.Count > index)
                    {
                        row = AssignRows[index];
                    }
                    releaseData.AddInt("LandUnitIndex", 1);
                }
                else
                {
                    int index = skillData.SkillCount + releaseData.QueryInt("AirUnitIndex", 0);
                    if (AssignRows.Count > index)
                    {
                        row = AssignRows[index];
                    }
                    releaseData.AddInt("AirUnitIndex", 1);
                }
                //计算Y轴
                deadPos.y = MapComponent.Instance.GetLoadY(row, isLand, skillData.BattleField);
            }

            return deadPos;
        }

        public override List<string> GetAllModels()
        {
            List<string> modelList = new List<string>();
            // Each non-empty effect name is added once, plus one entry per skin with the skin
            // prefixed. An empty name adds nothing, not even skin variants.
            if (!String.IsNullOrEmpty(Effect))
            {
                modelList.Add(Effect);
                if (Skins != null && Skins.Count > 0)
                {
                    for (int j = 0; j < Skins.Count; j++)
                    {
                        //皮肤存储模型
                        modelList.Add(Skins[j] + Effect);
                    }
                }
            }
            if (!String.IsNullOrEmpty(RebirthEffect))
            {
                modelList.Add(RebirthEffect);
                if (Skins != null && Skins.Count > 0)
                {
                    for (int j = 0; j < Skins.Count; j++)
                    {
                        //皮肤存储模型
                        modelList.Add(Skins[j] + RebirthEffect);
                    }
                }
            }

            return modelList;
        }

        public override List<string> GetSkins()
        {
            return Skins.List;
        }
    }
}
