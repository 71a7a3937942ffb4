/*
 * Runs once for the whole target array and ignores the targets. It passes according to whether
 * MapComponent.IsPlayerBattle reports the battle's type as a player battle, with the result put
 * through CheckBoolValue against true.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("是否PVP")]
	public class NPCondIsPvP : NPBaseCondition
	{
        public override bool IsArray => true;
        protected override bool GetShowSelf { get => false; }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
            var isPlayer = MapComponent.IsPlayerBattle(BattleField.BattleType);
            var isTarget = CheckBoolValue(isPlayer, true);

            return isTarget;
        }
	}
}
