/*
 * A real-PvP arena cup battlefield that builds each enemy wave from OpponentData under the key "p"
 * plus the wave number. On entry it logs the opponent data, sets 180 seconds, and resets the round
 * index and the wins record; FillData restores the opponent data for replays.
 */
using ETModel;

namespace ETHotfix
{
    public class ZoneDestinyArenaCupBattleField : PlayerBattleField
    {
        public DData OpponentData;
        public override BattleType BattleType => BattleType.ZoneDestinyArenaCup;
        public override TeamType TeamType => (TeamType) 128;
        public override bool CloseTacticsSet => true;
        public override bool IsRealPvp => true;
        public override bool IsIndependentContinue => true;

        public override DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // Wave 3 reads "p3". A missing OpponentData or key yields null, which
                // GetFullTeamDb passes through.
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
                var data = GetTeamDb(battleCamp, wave);
                if (data == null)
                    return null;
                return new DData("team", data);
            }

            return base.GetFullTeamDb(battleCamp, wave);
        }

        protected override void OnEnterBattle()
        {
            if (OpponentData != null)
            {
                FillLogDb.SetData("opponentData", OpponentData);
            }

            base.OnEnterBattle();
            BattleTime = 180;
            // Every battle starts at round 1 with an empty wins record.
            this.BattleInfo.Other.SetInt("DestinyArenaRoundIndex", 1);
            this.BattleInfo.Other.SetData("DestinyArenaBattleWins", new DData());
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            // OpponentData is replaced only when the logged data contains it.
            var opponentData = data.QueryData("opponentData");
            if (opponentData != null)
            {
                this.OpponentData = opponentData;
            }
        }
    }
}
