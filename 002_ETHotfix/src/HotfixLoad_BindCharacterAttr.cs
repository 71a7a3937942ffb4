using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// At start and after each reload, the units' attribute handlers of the loaded generation are bound
	/// (CharacterAttrLogic.Bind), which every CharacterAttr of a role's heroes and of a battle runs on.
	/// </summary>
	[Event(HotfixLoad_AddSingletons.Name)]
	public class HotfixLoad_BindCharacterAttr : AEvent
	{
		public override void Run()
		{
			CharacterAttrLogic.Bind();
		}
	}
}
