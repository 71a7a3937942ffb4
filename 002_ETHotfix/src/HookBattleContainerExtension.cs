/*
 * Looks up a hook battle by type, or else creates one keyed by the type number as text, with fresh
 * DData.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class HookBattleContainerExtension
    {
        public static HookBattleEns TryGet(this HookBattleContainer self, int battleType)
        {
            var battle = self.Get(battleType);
            if (battle == null)
                battle = self.New(battleType.ToString(), new DData()) as HookBattleEns;
            return battle;
        }
    }
}
