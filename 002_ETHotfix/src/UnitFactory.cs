using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Makes the battle's units: a unit of the data at a place (an army as a PartUnit with its
    /// children), with the parts its type fights with; a summon bare (its skill adds those parts
    /// once it appears); a relived unit gets its parts again. A unit made or relived here is active
    /// at once (selectable).
    /// </summary>
    public static class UnitFactory
    {
        public static T Create<T>(BaseBattleField battleField, UnitData data, UnitType unitType, Vector3 pos) where T : SubUnit, new()
        {
            return Create<T>(battleField, data, unitType, (Fix3)pos);
        }

        public static T Create<T>(BaseBattleField battleField, UnitData data, UnitType unitType, Fix3 pos) where T : SubUnit, new()
        {
            SubUnit unit = unitType == UnitType.Army
                ? BattleComponent.Create<PartUnit>(battleField, battleField)
                : BattleComponent.Create<T>(battleField, battleField);
            unit.Awake(data, pos);
            AddComponents(unit, unitType);
            unit.OnInited();
            // Active now: the unselectable count its Init adds is given back, as a summon's is
            // once it has appeared (SkillHelper.OnLoadSummon).
            unit.ReleaseCanSelect();
            return unit as T;
        }

        /// <summary>
        /// A relived unit: its parts were dropped with its old logic part (Init), it gets them again.
        /// </summary>
        public static T Create<T>(T unit, UnitType unitType) where T : SubUnit
        {
            AddComponents(unit, unitType);
            unit.ReleaseCanSelect();
            return unit;
        }

        public static SubUnit CreateSummon(UnitData data, Fix3 pos)
        {
            SubUnit unit = BattleComponent.Create<SubUnit>(data.BattleField, data.BattleField);
            unit.Awake(data, pos);
            return unit;
        }

        private static void AddComponents(SubUnit unit, UnitType unitType)
        {
            if (unit.Logic == null)
            {
                return;
            }
            if (unitType == UnitType.Castle)
            {
                if (unit.Logic.GetComponent<CastleComponent>() == null)
                {
                    unit.Logic.AddComponent<CastleComponent>();
                }
                return;
            }
            // As summons: races from Doctor up cannot attack.
            if ((int)unit.RefData.UnitRace >= (int)UnitRace.Doctor)
            {
                return;
            }
            if (unit.Logic.GetComponent<AttackComponent>() == null)
            {
                unit.Logic.AddComponent<AttackComponent>();
            }
            if (unit.Logic.GetComponent<UnitPathComponent>() == null)
            {
                unit.Logic.AddComponent<UnitPathComponent>();
            }
            if (unit.Logic.GetComponent<UnitMoveComponent>() == null)
            {
                unit.Logic.AddComponent<UnitMoveComponent>();
            }
        }
    }
}
