/*
 * Runs this profile's repairs, mostly by delegating to RepairDorneTra, RepairJalleRo and
 * RepairHive. The keys here are this class's own constants, so a RepairHive method run here is
 * gated separately from the same method run by RepairHive.Execute. For example, the race shop
 * refresh uses key 45 here and key 17 there.
 */
namespace ETHotfix
{
    public static class RepairNone
    {
        /// <summary>
        /// Keys passed to SerProfile.TrySetFixed by the repairs in Execute; each value gates one
        /// call.
        /// </summary>
        public const int KeyExample = 0;
        public const int RefreshHero14004 = 39;
        public const int RefreshTeam260326 = 40;
        public const int TotalCharge = 41;
        public const int RepairThemeDamage = 42;
        public const int RepairThemeDamageHive = 43;
        public const int RepairThemeDamageHive2 = 44;
        public const int RefreshRaceShop20260610 = 45;
        public const int RefreshTrialTowerLevel = 47;
        public const int RepairDrawScoreReward = 48;
        public const int RepairAnniversaryGameTargetClaim = 49;
        public const int RepairJobTrialBoxKey = 51;
        public const int RefreshRaceShop20260723 = 52;
        public const int RefreshRaceShop20260724 = 53;
        public const int RepairActivityExceptionCompensationKey = 54;
        public const int RefreshZoneCupShop20261009 = 55;

        public static void Execute(Role self)
        {
            RepairDorneTra.RepairHero14004(self, RefreshHero14004);
            RepairJalleRo.RepairTotalCharge(self, TotalCharge);
            RepairDorneTra.RepairThemeDamage(self, RepairThemeDamage);
            // Both theme-rank repairs from RepairHive run here under keys 43 and 44.
            RepairHive.RepairThemeDamage(self, RepairThemeDamageHive);
            RepairHive.RepairThemeDamage2(self, RepairThemeDamageHive2);
            RepairHive.RepairRefreshRaceShop(self, RefreshRaceShop20260610);
            RepairDorneTra.RepairRefreshTrialTowerLevel(self, RefreshTrialTowerLevel);
            RepairDorneTra.RepairDrawScoreRewardMail(self, RepairDrawScoreReward);
            RepairDorneTra.RepairAnniversaryGameTargetClaimStatus(self, RepairAnniversaryGameTargetClaim);
            // The mail title and body are given in Chinese; the reward logic is shared with
            // RepairHive's call.
            RepairDorneTra.RepairJobTrialBox(self,
                RepairJobTrialBoxKey,
                "英魂大陆奖励补发",
                "根据历史英魂大陆层级箱子奖励补发，您未领取的奖励已经打包发送，请及时查收！");
            // Two race shop refresh calls in a row under keys 52 and 53, each passing through its
            // own gate, so the shop can be refreshed twice in one Execute.
            RepairHive.RepairRefreshRaceShop(self, RefreshRaceShop20260723);
            RepairHive.RepairRefreshRaceShop(self, RefreshRaceShop20260724);
            RepairDorneTra.RepairActivityExceptionCompensation(self, RepairActivityExceptionCompensationKey);
            RepairHive.RepairRefreshZoneCupShop(self, RefreshZoneCupShop20261009);
        }
    }
}
