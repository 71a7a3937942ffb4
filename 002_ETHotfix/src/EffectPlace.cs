namespace ETHotfix
{
    /// <summary>
    /// Where on a unit a buff's effect shows (BuffConfig.MagicPlace, BuffData.EffectPlace): its feet,
    /// centre, head or hit point. Numbers guessed from the unit's points (Position, CenterPos,
    /// HeadPos, its hit offset); only Hitpoint is named by the callers.
    /// </summary>
    public enum EffectPlace
    {
        Foot = 0,
        Center = 1,
        Head = 2,
        Hitpoint = 3,
    }
}
