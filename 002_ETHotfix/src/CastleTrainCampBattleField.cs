/*
 * A PvP castle battle that can strengthen the enemy camp by a defence buff level. The level comes
 * from OnConfig as a boxed int or from FillData under "defBuffLevel", and it is written to the log
 * on entry. After the base setup, RefreshDefBuff turns it into a camp-wide multiplier taken from a
 * config table.
 */
using ETModel;

namespace ETHotfix
{
    public class CastleTrainCampBattleField : PlayerBattleField
    {
        private int m_DefBuffLevel;

        public override BattleType  BattleType      => BattleType.CastleTrainCamp;
        public override ETModel.TeamType  TeamType        => ETModel.TeamType.Pvp3;
        public override bool        CloseTacticsSet => true;
        public override bool        ExitJump        => true;
        public override bool        BeforeBattleResult => true;
        public override bool        PreJumpBeforeFight => true;
        public override bool        CantExit        => true;
        public override bool        IsRealPvp       => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
           
            FillLogDb.SetInt("defBuffLevel", m_DefBuffLevel);

            base.OnEnterBattle();
            
            // Applied only after the base entry steps have run.
            RefreshDefBuff();

            BattleTime = 180;
        }

        private void RefreshDefBuff()
        {
            // A level of 0 or below adds nothing.
            if (m_DefBuffLevel > 0)
            {
                Fix64 value = Fix64.hundred;
                int   length = CommonConfig.CastleTrainCampDefBuff.Length;
                // Levels past the end of the table use the last entry; for example, a 3-entry
                // table and level 5 read index 2. Otherwise level n reads index n - 1.
                if (m_DefBuffLevel >= length)
                {
                    value += CommonConfig.CastleTrainCampDefBuff[length - 1];
                }
                else
                {
                    value += CommonConfig.CastleTrainCampDefBuff[m_DefBuffLevel - 1];
                }

                RefreshCampBasePlus(BattleCamp.Enemy, value, (long) MyPropCoefficient.Last);
            }
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
                m_DefBuffLevel = (int) args;
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            m_DefBuffLevel = data.QueryInt("defBuffLevel", 0);
        }
    }
}
