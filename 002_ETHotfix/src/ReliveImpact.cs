/*
 * Revives a dead target. It picks the revive HP and position, marks the unit as reviving, and
 * waits the skill's LastTime. It then re-initialises the unit, restores HP and records the heal.
 * After WaitAsync(200), it rebuilds the unit's components through UnitFactory. Leaving battle
 * during either wait returns false.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary> 复活 </summary>
    public class ReliveImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            // Only dead targets with UnitData are revived; a living target or one barred from
            // revival is a no-op success.
            if (target == null || !target.IsDie || target.UnitData == null) { return true; }
            if (target.UnitData.CantRelive || target.BuffComponent?.UnableRelive == true) { return true; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            Fix64 waitTime = skillData.LastTime; //extend用于复活的偏差时间
            int hp = GetLiveHp(skillData);
            // HP of zero or less logs an error and fails before any state changes.
            if (hp <= 0) { Log.Error("复活的血量为0，请检查"); return false; }

            Fix3 position = GetLivePos(releaseData, target);
            // The position is saved on the battle data and InRelive is set before the wait, so
            // both hold while the unit waits to revive.
            target.BattleData.SetOther("RelivePos", position);
            target.InRelive = true; //修改复活状态
            if (waitTime > 0)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(waitTime));
                if (!skillData.BattleField.InBattle) { return false; }
            }
            battleField.MsgManager.Publish("UnitAliveState", target.Id, true); //标记为存活
            target.Init(target.UnitData, position, true);
            //战场记录
            target.BattleField.BattleUnit?.RefreshDieUnits();
            target.LifeComponent?.FixHp(hp, true, false, false);
            target.DamageCount(skillData.Unit, hp, (int)DamageCountType.HealthCount
                , skillData.GetSkillKind(), null, releaseID, null, "Revive"); //复活数统计
            await target.BattleField.FrameTimer.WaitAsync(200);
            if (!skillData.BattleField.InBattle) { return false; }

            //添加AI-Component(复用，重建)
            UnitFactory.Create<SubUnit>(target, target.UnitType);
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary> 复活血量 </summary>
        private int GetLiveHp(SkillData skillData)
        {
            int hp = skillData.Unit.MaxHp;
            // A non-positive OtherValue revives at full MaxHp. Otherwise it is a percent, so 50
            // with MaxHp 1000 gives 500.
            if (skillData.OtherValue > Fix64.zero)
            {
                hp = ((skillData.OtherValue / 100) * hp).int_value;
            }
            return hp;
        }

        /// <summary> 复活位置 </summary>
        private Fix3 GetLivePos(DData releaseData, SubUnit target)
        {
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            Fix3 position = releaseData.Query<Fix3>("Position");
            bool nextStep = true;
            // A non-zero HitBackDist shifts the release Position along x in the facing direction.
            // For example, Forward -1 and 2 move it 2 toward negative x.
            if (skillData.Config.HitBackDist != Fix64.zero)    //受击偏移-attribute特效先写在了这
            {
                position += skillData.Forward * skillData.Config.HitBackDist * Fix3.right;
                nextStep = false;
            }
            if (skillData.Config.SummonRows.Length != 0)
            {
                // Land and air units count separately: land uses LandUnitIndex, and air starts at
                // SkillCount plus AirUnitIndex. Each counter rises on every revive, and an index
                // past the row list falls back to row 0.
                bool isLand = target.UnitData.Site != (int)BattleSite.Air;
                int row = 0;
                if (isLand)
                {
                    int landIndex = releaseData.QueryInt("LandUnitIndex");
                    if (skillData.Config.SummonRows.Length > landIndex)
                    {
                        row = skillData.Config.SummonRows[landIndex];
                    }
                    releaseData.AddInt("LandUnitIndex");
                }
                else
                {
                    int heighterArea = skillData.SkillCount + releaseData.QueryInt("AirUnitIndex");
                    if (skillData.Config.SummonRows.Length > heighterArea)
                    {
                        row = skillData.Config.SummonRows[heighterArea];
                    }
                    releaseData.AddInt("AirUnitIndex");
                }
                // Only y is replaced, by the row's ground height; x keeps the release or hit-back
                // value.
                position.y = SingleComponent<MapComponent>.Instance.GetLoadY(row, isLand, skillData.BattleField);
                nextStep = false;
            }
            // Without hit-back or summon rows, the unit revives at its current position.
            if (nextStep)
            {
                position = target.Position;
            }

            return position;
        }
    }
}
