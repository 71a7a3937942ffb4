namespace Hotfix.__GENERATE__
{
    /// <summary>
    /// The message ids under the name the campaign war auction and GM attack files use: the ids of
    /// IMSGID, plus the self patch the area server sends to one outbid player.
    /// </summary>
    public class GameCommand : ETHotfix.IMSGID
    {
        /// <summary>
        /// Not worked out from the code: the next number after the campaign war pushes (10551 to
        /// 10558).
        /// </summary>
        public const ushort G2C_AREA_CAMPWAR_SELF_PATCH = 10559;
    }
}
