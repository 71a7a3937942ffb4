/*
 * Runs an arena battle, marked obsolete, that is treated as real PvP, closes tactics setup, jumps
 * on exit and cannot be left. Its team type is a boxed int passed to OnConfig. A step counter
 * starts at 1, and only on step 1 is the battle id stored under "ArenaId" in the battle info.
 */
namespace ETHotfix
{
    [System.Obsolete("高阶竞技场已废弃")]
    public class ArenaBattleField : PlayerBattleField
    {
        public override BattleType BattleType
        {
            get { return ETHotfix.BattleType.Arena; }
        }
        
        public override ETModel.TeamType TeamType
        {
            get { return (ETModel.TeamType)m_TeamType; }
        }
        
        public override bool CloseTacticsSet
        {
            get { return true; }
        }
        
        public override bool ExitJump
        {
            get { return true; }
        }
        
        public override bool BeforeBattleResult
        {
            get { return true; }
        }
        
        public override bool PreJumpBeforeFight
        {
            get { return false; }
        }

        public override bool CantExit
        {
            get { return true; }
        }
        
        public override bool IsRealPvp
        {
            get { return true; }
        }

        public int Step;
        public bool IsJump;
        private int m_TeamType;

        protected override void OnAwake()
        {
            base.OnAwake();
            Step = 1;
            IsJump = false;
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            BattleTime = 180;
            // Later steps, set through SetStep, keep the id recorded on the first step.
            if (Step == 1)
            {
                BattleInfo.Other.SetLong("ArenaId", BattleId);
            }
        }

        public void SetStep(int step)
        {
            Step = step;
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // Unboxing throws InvalidCastException unless args is a boxed int.
                m_TeamType = (int) args;
            }
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
        }
    }
}
