/*
 * Hooks AccountUserComponent's awake event up to AccountUserComponentSystem.Awake.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class AccountUserAwakeSystem : AwakeSystem<AccountUserComponent>
	{
		public override void Awake(AccountUserComponent self)
		{
			AccountUserComponentSystem.Awake(self);
		}
	}
}
