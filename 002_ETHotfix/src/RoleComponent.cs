/*
 * Connects a role component to the framework: both awake and load end in Load. Load installs
 * static callbacks on Role and on the container and ensemble types, so their bind and refresh
 * steps run these hotfix extension methods. The hooks are plain static assignments, so running
 * Load again overwrites them.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class RoleComponentAwakeSystem : AwakeSystem<RoleComponent>
    {
        public override void Awake(RoleComponent self)
        {
            self.Awake();
            self.Load();
        }
    }

    [ObjectSystem]
    public class RoleComponentLoadSystem : LoadSystem<RoleComponent>
    {
        public override void Load(RoleComponent self)
        {
            self.Load();
        }
    }

    public static class RoleComponentSystem
    {
        public static void Awake(this RoleComponent self)
        {
        }

        public static void Load(this RoleComponent self)
        {
            Role.Updater = Update;
            ItemContainer.BindProxy = ItemContainerExtension.Bind;
            UnitContainer.BindProxy = UnitContainerExtension.Bind;
            UnitEns.BeforeRefreshProxy = UnitContainerExtension.BeforeEnsRefresh;
            UnitEns.AfterRefreshProxy = UnitContainerExtension.AfterEnsRefresh;
            TeamContainer.BindProxy = TeamContainerExtension.Bind;
            SpecialUnitContainer.BindProxy = SpecialUnitContainerExtension.Bind;
            HeroSpiritContainer.BindProxy = HeroSpiritContainerExtension.Bind;
            HeroSpiritEns.AfterEnsRefreshProxy = HeroSpiritEnsExtension.AfterEnsRefresh;
        }

        static void Update(Role role)
        {
            // The daily, weekly and monthly refreshes run in that order with one shared game time,
            // so all three see the same moment.
            int now = DateMgr.Game.Now;
            role.UpdateDaily(now);
            role.UpdateWeekly(now);
            role.UpdateMonthly(now);
        }
    }
}
