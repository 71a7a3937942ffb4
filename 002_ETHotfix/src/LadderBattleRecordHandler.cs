using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 竞技场战斗记录: the ladder's battles (RecordLadder, from the "p1" log), kept as the main line's are, under its own keys;
    /// no file held a handler of this type.
    /// </summary>
    public class LadderBattleRecordHandler : NormalBattleRecordHandler
    {
        public override int Type => (int)BattleType.Ladder;
    }
}
