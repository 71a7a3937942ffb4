namespace ETHotfix
{
    /// <summary>
    /// 手动释放主动技能: the player's click on a unit's active skill (UnitSkillComponent.ReleaseSkill),
    /// run on its frame for the player's own unit of that UnitId.
    /// </summary>
    public class InputReleaseSkill : ABattleInput
    {
        public int UnitId { get; private set; }

        public InputReleaseSkill()
        {
        }

        public InputReleaseSkill(int unitId)
        {
            UnitId = unitId;
        }

        protected override string[] GetArgs() => new[] { UnitId.ToString() };

        protected override bool SetArgs(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int unitId))
                return false;
            UnitId = unitId;
            return true;
        }

        /// <summary>
        /// The player's (not the enemy's, not the right side's) unit of that UnitId that has skills.
        /// </summary>
        public static SubUnit FindUnit(BaseBattleField battleField, int unitId)
        {
            foreach (SubUnit unit in battleField.BattleUnit.GetAll())
            {
                if (unit != null && unit.UnitId == unitId && !unit.IsEnemy && !unit.IsRight && unit.SkillComponent != null)
                    return unit;
            }
            return null;
        }

        public override bool Execute()
        {
            SubUnit unit = FindUnit(BattleField, UnitId);
            return unit != null && unit.SkillComponent.ReleaseSkill(false, true);
        }
    }
}
