/*
 * Tohno tower variant of the Tohno battle. It keeps all of the parent's state and checks, but
 * reads its star conditions from the tower theme config keyed by SubId instead of the level config
 * keyed by ConfigId.
 */
using ETModel;

namespace ETHotfix
{
    public class TohnoTowerBattleField : TohnoBattleField
    {
        public override BattleType BattleType => BattleType.TohnoTower;
        protected override void DoOverBattle()
        {
            RefreshHeroHpAverage();
            if (IsWin)
            {
                // If the lookup returns a different config type, the as cast yields null and a win
                // sets no star bits at all, not even the clear bit.
                var config = ThemeTohnoTowerConfigCategory.Instance.Get(SubId) as ThemeTohnoTowerConfig;
                if (config != null)
                {
                    // 通关
                    BitsHelper.SetBit(ref StarBit, 0);
                    if (CheckStar(config.StarType2, config.StarValue2))
                    {
                        BitsHelper.SetBit(ref StarBit, 1);
                    }
                    if (CheckStar(config.StarType3, config.StarValue3))
                    {
                        BitsHelper.SetBit(ref StarBit, 2);
                    }
                }
            }
            else
            {
                StarBit = 0;
            }
        }
    }
}
