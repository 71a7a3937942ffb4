using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 契物 (throne) checks the throne commands run before they act, written from what each command
    /// then does: the throne (and unit) it touches must exist, and what it pays must be there. An
    /// error key, or null.
    /// </summary>
    public static class ThroneCheckExtension
    {
        // The stone a level costs (CMD_THRONE_UPGRADE pays item 1085) and the diamonds of a rebirth.
        private const int ThroneStone = 1085;
        private const int RebirthDiamond = 500;

        /// <summary>
        /// 升级: the current level's cost row (paid now) and a next level's row must exist.
        /// </summary>
        public static string CheckThroneUpgrade(this ThroneHelper self, Player player, int throneId)
        {
            ThroneEns throne = player.Thrones.Get(throneId);
            if (throne == null)
            {
                return ErrType.Data_Error;
            }
            int quality = throne.Config().Quality;
            ThroneLevelConfig levelConfig = ThroneLevelConfigCategory.Instance.GetConfig(quality, throne.Level);
            if (levelConfig == null || ThroneLevelConfigCategory.Instance.GetConfig(quality, throne.Level + 1) == null)
            {
                return ErrType.Data_Error;
            }
            if (!player.CheckGold(levelConfig.CostGold))
            {
                return ErrorCode.ERR_NotEnough_Gold;
            }
            return player.Role.CheckCostX(ThroneStone, levelConfig.CostStone);
        }

        /// <summary>
        /// 升星: the next star's row must exist; its pieces are paid.
        /// </summary>
        public static string CheckThroneStarUp(this ThroneHelper self, Player player, int throneId)
        {
            ThroneEns throne = player.Thrones.Get(throneId);
            if (throne == null)
            {
                return ErrType.Data_Error;
            }
            int quality = throne.Config().Quality;
            if (ThroneStarConfigCategory.Instance.GetConfig(quality, throne.Star + 1) == null)
            {
                return ErrType.Data_Error;
            }
            int num = ThroneStarConfigCategory.Instance.GetStarChipNum(quality, throne.Star + 1);
            return player.Role.CheckCostX(ItemHelper.GetPieceId(throne.ClassId), num);
        }

        /// <summary>
        /// 合成: a throne the player doesn't hold yet (one of each), from its pieces.
        /// </summary>
        public static string CheckThroneCompose(this ThroneHelper self, Player player, int throneId)
        {
            ThroneConfig config = ThroneConfigCategory.Instance.Get(throneId);
            if (config == null || player.Thrones.Get(throneId) != null)
            {
                return ErrType.Data_Error;
            }
            int num = ThroneStarConfigCategory.Instance.GetComposeNum(config.Quality);
            return player.Role.CheckCostX(ItemHelper.GetPieceId(throneId), num);
        }

        /// <summary>
        /// 重生: a throne above level 1; free skips the diamonds (no caller passes it, guessed).
        /// </summary>
        public static string CheckThroneRebirth(this ThroneHelper self, Player player, int throneId, bool free)
        {
            ThroneEns throne = player.Thrones.Get(throneId);
            if (throne == null || throne.Level <= 1)
            {
                return ErrType.Data_Error;
            }
            if (!free && !player.CheckDiamond(RebirthDiamond))
            {
                return ErrType.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// 充能: two different thrones the player holds, the first not already charged by the second.
        /// </summary>
        public static string CheckThroneEnergy(this ThroneHelper self, Player player, int throneId, int injectId)
        {
            ThroneEns throne = player.Thrones.Get(throneId);
            if (throne == null || throneId == injectId || player.Thrones.Get(injectId) == null || throne.Inject == injectId)
            {
                return ErrType.Data_Error;
            }
            return null;
        }

        /// <summary>
        /// 解除充能: the first throne is charged by the second.
        /// </summary>
        public static string CheckThroneTakeOffEnegy(this ThroneHelper self, Player player, int throneId, int injectId)
        {
            ThroneEns throne = player.Thrones.Get(throneId);
            if (throne == null || injectId <= 0 || throne.Inject != injectId || player.Thrones.Get(injectId) == null)
            {
                return ErrType.Data_Error;
            }
            return null;
        }

        /// <summary>
        /// 上阵/下阵/替换: the unit and the throne are the player's, and the throne's star opens the slot.
        /// </summary>
        public static string CheckUnitTakeOnThrone(this ThroneHelper self, Player player, long unitIID, int throneId, int slot)
        {
            if (player.GetUnit(unitIID) == null || player.Thrones.Get(throneId) == null)
            {
                return ErrType.Data_Error;
            }
            if (slot < 0 || !self.CheckThroneSlotUnlock(player, throneId, slot))
            {
                return ErrType.Unlock_Function;
            }
            return null;
        }

        /// <summary>
        /// No unit sits on the throne.
        /// </summary>
        public static bool CheckEmpty(this ThroneEns self)
        {
            var units = self.Units;
            if (units == null)
            {
                return true;
            }
            foreach (long unit in units)
            {
                if (unit > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
