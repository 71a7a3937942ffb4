using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Run by the start and by each reload once this generation is registered: the previous generation's single-instance
	/// Hotfix parts leave the scene (so its context can unload), then this generation's are created on the app types that read them.
	/// </summary>
	[Event(HotfixLoad_AddSingletons.Name)]
	public class HotfixLoad_AddSingletons : AEvent
	{
		public const string Name = "HotfixLoad";

		public override void Run()
		{
			Game.Scene.RemoveComponents(type => type.Assembly.GetName().Name == typeof (HotfixLoad_AddSingletons).Assembly.GetName().Name && type.Assembly != typeof (HotfixLoad_AddSingletons).Assembly);
			AppType appType = App.Config.AppType;
			Game.Scene.AddSingleton<CommonExHelper>();
			Game.Scene.AddSingleton<CollectionUtil>();
			Game.Scene.AddSingleton<SkillHelper>();
			Game.Scene.AddSingleton<UnitHelper>();
			Game.Scene.AddSingleton<BuffHelper>();
			Game.Scene.AddSingleton<LevelHelper>();
			Game.Scene.AddSingleton<GlobalAttrHelper>();
			Game.Scene.AddSingleton<UnlockHelper>();
			Game.Scene.AddSingleton<ThroneHelper>();
			Game.Scene.AddSingleton<SlotHelper>();
			Game.Scene.AddSingleton<CastleHelper>();
			Game.Scene.AddSingleton<DroneHelper>();
			Game.Scene.AddSingleton<PlayerHelper>();
			Game.Scene.AddSingleton<SecretMapHelper>();
			Game.Scene.AddSingleton<DrawHelper>();
			Game.Scene.AddSingleton<CollageHelper>();
			Game.Scene.AddSingleton<ItemHelper>();
			Game.Scene.AddSingleton<ZodiacHelper>();
			Game.Scene.AddSingleton<DiceMapHelper>();
			Game.Scene.AddSingleton<LadderHelper>();
			Game.Scene.AddSingleton<ShopHelper>();
			if (appType.Is(AppType.Game)) Game.Scene.AddSingleton<CommandComponent>();
			if (appType.Is(AppType.Game)) Game.Scene.AddSingleton<TutorialMgr>();
			if (appType.Is(AppType.Game)) Game.Scene.AddSingleton<PowerHelper>();
			if (appType.Is(AppType.Game | AppType.Charge)) Game.Scene.AddSingleton<StoreComponent>();
			if (appType.Is(AppType.Battle)) Game.Scene.AddSingleton<BattleServerComponent>();
			if (appType.Is(AppType.Battle)) Game.Scene.AddSingleton<BattleMgr>();
		}
	}
}
