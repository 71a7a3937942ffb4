/*
 * Sets up a real-time PvP camp war battle with a battle time of 180, whose city buffs change camp
 * attributes on entry. City buff ids arrive as the cwBuff array in DData, through OnConfig or
 * FillData, and are kept in m_CityBuffIds and logged. OnEnterBattle runs the base entry first,
 * then applies each buff's attribute pairs to the player or enemy camp. The battle counts as
 * always won only when BattleInfo.Other holds true under NeutralField.
 */
using ETModel;
using Log = ETModel.Log;

namespace ETHotfix;

public sealed class CampWarBattleField : PlayerBattleField
{
    /// <summary>
    /// Field name keys; NeutralField is read by AlwaysWin.
    /// </summary>
    public const string HonorField = "campWarHonor";
    public const string DispatchField = "campWarDispatch";
    public const string NeutralField = "campWarNeutral";

    private int[] m_CityBuffIds;

    public override BattleType BattleType => BattleType.CampWar;
    public override TeamType TeamType => TeamType.CampWar;
    public override LevelType LevelType => LevelType.CampWar;

    public override bool IsMoveEnter => false;
    public override bool CloseTacticsSet => true;
    public override bool ExitJump => true;
    public override bool BeforeBattleResult => false;
    public override bool PreJumpBeforeFight => false;
    public override bool CantExit => true;
    public override bool IsRealPvp => true;
    /// <summary>
    /// A null BattleInfo or Other, or a missing flag, gives false.
    /// </summary>
    public override bool AlwaysWin => BattleInfo?.Other?.QueryBoolean(NeutralField) == true;
    public override bool EnableCustomContinue => false;

    protected override void OnConfig(object args)
    {
        // Arguments that are not DData are ignored, which leaves the buff ids unset.
        if (args is DData data)
        {
            FillData(data);
        }
    }

    protected override void OnEnterBattle()
    {
        base.OnEnterBattle();
        BattleTime = 180;
        RefreshCityBuffs();
    }

    public override void FillData(DData data)
    {
        InitCityBuffIds(data.QueryIntArray("cwBuff"));
    }

    private void InitCityBuffIds(int[] cityBuffIds)
    {
        // The array is stored even when it is null or empty; in that case only the fill log entry
        // is skipped.
        m_CityBuffIds = cityBuffIds;
        if (m_CityBuffIds == null || m_CityBuffIds.Length == 0)
        {
            return;
        }

        FillLogDb.Set("cwBuff", m_CityBuffIds);
    }

    private void RefreshCityBuffs()
    {
        if (m_CityBuffIds == null || m_CityBuffIds.Length == 0)
        {
            return;
        }

        // A bad entry is logged and skipped without stopping the loop, so the other buffs are
        // still applied.
        foreach (var cityBuffId in m_CityBuffIds)
        {
            var config = CampWarCityBuffConfigCategory.Instance.Get(cityBuffId);
            if (config == null)
            {
                Log.Error($"余烬纷争城池状态配置不存在: {cityBuffId}");
                continue;
            }

            if (!TryGetBattleCamp(config.TargetType, out var battleCamp))
            {
                Log.Error($"余烬纷争城池状态目标异常: {cityBuffId}");
                continue;
            }

            // Keys and values are paired by index, so both arrays must exist and have the same
            // length.
            if (config.AttrKeys == null || config.AttrValues == null ||
                config.AttrKeys.Length != config.AttrValues.Length)
            {
                Log.Error($"余烬纷争城池状态属性数组异常: {cityBuffId}");
                continue;
            }

            for (var i = 0; i < config.AttrKeys.Length; i++)
            {
                var key = config.AttrKeys[i];
                if (string.IsNullOrEmpty(key))
                {
                    Log.Error($"余烬纷争城池状态属性 Key 为空: {cityBuffId}, index={i}");
                    continue;
                }

                // Each key's value is applied to the target camp through RefreshCampAttr.
                RefreshCampAttr(battleCamp, key, config.AttrValues[i], 37L);
            }
        }
    }

    private static bool TryGetBattleCamp(int targetType, out BattleCamp battleCamp)
    {
        // Target type 1 maps to the player camp and 2 to the enemy camp; anything else sets Other
        // and returns false, so the caller skips that buff.
        switch (targetType)
        {
            case 1:
                battleCamp = BattleCamp.Player;
                return true;
            case 2:
                battleCamp = BattleCamp.Enemy;
                return true;
            default:
                battleCamp = BattleCamp.Other;
                return false;
        }
    }
}
