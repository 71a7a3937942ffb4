using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A conditional damage bonus kept in a unit's or team's battle data (BattleData.ComposeBattleAttrs):
    /// of kind Type, for units of UnitMatchType against targets of TargetMatchType (0: any), worth
    /// Value when the ConditionType (BuffConditionType) holds for ComposeId / LongComposeId /
    /// ComposeKey, at most Limit where the value grows with the target's.
    /// </summary>
    public class ComposeBattleAttr
    {
        public int Type;
        public int UnitMatchType;
        public int TargetMatchType;
        public int ConditionType;
        public int ComposeId;
        public long LongComposeId;
        public string ComposeKey;
        public Fix64 Limit;
        public Fix64 Value;
    }
}
