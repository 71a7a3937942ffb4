/*
 * A real-PvP arena battlefield whose enemy team for each wave comes from OpponentData under a
 * per-wave key. On entry it logs the opponent's identity, ranks, suppression flag and data, sets
 * 180 seconds, and resets the round index and the wins record. FillData restores the same values
 * from logged data, so a replayed battle rebuilds identical enemy waves.
 */
using ETModel;

namespace ETHotfix
{
    public class ZoneDestinyArenaBattleField : PlayerBattleField
    {
        public string EnemyGuid;
        public int MyRank;
        public int EnemyRank;
        public bool IsSuppress;
        public DData OpponentData;
        public DData EnemyRoleData;
        public override BattleType BattleType => BattleType.ZoneDestinyArena;
        public override TeamType TeamType => (TeamType) 128;
        public override bool CloseTacticsSet => true;
        public override bool IsRealPvp => true;
        public override bool ExitJump => true;
        public override bool BeforeBattleResult => true;
        public override bool PreJumpBeforeFight => true;
        public override bool CantExit => true;
        public override bool IsIndependentContinue => true;

        public override DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // The key is "p" plus the wave number, so wave 2 reads "p2". A missing
                // OpponentData or key yields null.
                var data = this.OpponentData?.QueryData($"p{wave}");
                data?.SetInt("wave", wave);
                return data;
            }

            return base.GetTeamDb(battleCamp, wave);
        }

        public override DData GetFullTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // A null wave passes through; otherwise the team is wrapped under "team".
                var data = GetTeamDb(battleCamp, wave);
                if (data == null)
                    return null;
                return new DData("team", data);
            }

            return base.GetFullTeamDb(battleCamp, wave);
        }

        protected override void OnEnterBattle()
        {
            FillLogDb.SetString("enemyGuid", EnemyGuid);
            FillLogDb.SetInt("myRank", MyRank);
            FillLogDb.SetInt("enemyRank", EnemyRank);
            FillLogDb.SetBoolean("suppress", IsSuppress);
            if (OpponentData != null)
            {
                FillLogDb.SetData("opponentData", OpponentData);
            }

            if (EnemyRoleData != null)
            {
                FillLogDb.SetData("enemyRoleData", EnemyRoleData);
            }

            base.OnEnterBattle();
            BattleTime = 180;
            // Each battle starts at round 1 with an empty wins record.
            this.BattleInfo.Other.SetInt("DestinyArenaRoundIndex", 1);
            this.BattleInfo.Other.SetData("DestinyArenaBattleWins", new DData());
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            this.EnemyGuid = data.QueryString("enemyGuid");
            this.MyRank = data.QueryInt("myRank");
            this.EnemyRank = data.QueryInt("enemyRank");
            this.IsSuppress = data.QueryBoolean("suppress");
            // The opponent and role data are replaced only when present, so absent keys keep the
            // current values.
            var opponentData = data.QueryData("opponentData");
            if (opponentData != null)
            {
                this.OpponentData = opponentData;
            }

            var enemyRoleData = data.QueryData("enemyRoleData");
            if (enemyRoleData != null)
            {
                this.EnemyRoleData = enemyRoleData;
            }
        }
    }
}
