namespace ETHotfix
{
    /// <summary>
    /// The special curves of one bullet's flight. BattleInfo.Shoot takes them; the server moves a
    /// bullet by its move type and time only, so nothing is read from them.
    /// </summary>
    public class SingleSpecialCurveList
    {
    }
}
