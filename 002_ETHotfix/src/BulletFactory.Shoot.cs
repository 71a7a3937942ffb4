using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The rest of BulletFactory: shots flying as arrows (ArrowUnit, moved by its ArrowPathComponent)
    /// from the shooter's centre to the target. A unit's own shot carries its attack percent (1: one
    /// normal attack) at its ArrowSpeed; a skill's shot the skill's damage at its ShootSpeed.
    /// </summary>
    public static partial class BulletFactory
    {
        /// <summary>
        /// A normal attack's bullet; isFirst: the attack's first bullet (the callers mark it, no
        /// rule here reads it).
        /// </summary>
        public static ArrowUnit ShootBullet(SubUnit atker, SubUnit target, bool isFirst = true)
        {
            return ShootBulletEx(atker, target, isFirst, Fix64.one);
        }

        /// <summary>
        /// A normal attack's bullet at percent of the attack.
        /// </summary>
        public static ArrowUnit ShootBulletEx(SubUnit atker, SubUnit target, bool isFirst, Fix64 percent)
        {
            if (atker == null || target == null)
            {
                return null;
            }
            DData bean = new DData();
            bean.Set("speed", atker.RefData.ArrowSpeed);
            bean.Set("damage", percent);
            bean.Set("arrowAttr", atker.UnitData.AtkAttr);
            bean.Set("skillSite", (int)atker.UnitData.SkillSite);
            return Fire(atker, target, bean);
        }

        public static ArrowUnit ShootNormal(SubUnit atker, SubUnit target, bool isFirst, float percent)
        {
            return ShootBulletEx(atker, target, isFirst, (Fix64)percent);
        }

        /// <summary>
        /// A skill's bullet: damage is the skill's damage for this target, releaseID its release
        /// (the arrow's hit fires the skill's linked skills).
        /// </summary>
        public static ArrowUnit SkillShoot(SubUnit atker, SubUnit target, SkillData skillData, Fix64 damage, long releaseID)
        {
            if (atker == null || target == null)
            {
                return null;
            }
            DData bean = new DData();
            bean.Set("speed", skillData.Config.ShootSpeed);
            bean.Set("damage", damage);
            bean.Set("arrowAttr", atker.UnitData.AtkAttr);
            bean.Set("skillSite", (int)atker.UnitData.SkillSite);
            bean.Set("releaseID", releaseID);
            return Fire(atker, target, bean);
        }

        private static ArrowUnit Fire(SubUnit atker, SubUnit target, DData bean)
        {
            BaseBattleField battleField = atker.BattleField;
            ArrowUnit arrow = BattleComponent.Create<ArrowUnit>(battleField, battleField);
            arrow.Owner = atker;
            arrow.DBean = bean;
            arrow.Position = atker.CenterPos;
            arrow.LoadGameObject(SpawnType.Battle);
            battleField.BattleUnit.AddArrow(arrow);
            if (arrow.Logic == null)
            {
                battleField.BattleUnit.RemoveArrow(arrow.Id);
                return null;
            }
            arrow.Logic.AddComponent<ArrowPathComponent>().MoveTo(atker, target);
            return arrow;
        }
    }
}
