/*
 * Holds every per-player game object of a role and builds them when the role is constructed. The
 * constructor stores the Player, then hands the data to DDomain's Load. Import, the override,
 * assigns the single objects and containers from that one bag and then calls the other parts'
 * import methods in a fixed order. Identity properties read through Player, Figure or Charge, and
 * messaging and logging are forwarded to Player. Per-action state kept outside the imported data
 * includes Rewards, OverflowItems, the action-dirty flags and DirtyPower.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 角色数据: the saved whole of a player, built from the role's data (each object under its
    /// DataKey). The Hotfix works on it through RoleExtension.
    /// </summary>
    public partial class Role : DDomain
    {
        /// <summary>
        /// The daily/weekly/monthly refresh, bound by the Hotfix (RoleComponent.Load).
        /// </summary>
        public static Action<Role> Updater;

        /// <summary>
        /// Assigned in the constructor before Load, so Guid, ActorId and the forwarding methods
        /// find it set while loading.
        /// </summary>
        public Player Player { get; }

        /// <summary>
        /// This Guid is also the value passed to DDomain's constructor and returned as DomainKey.
        /// </summary>
        public string Guid => this.Player.Guid;

        public long ActorId => this.Player.ActorId;

        /// <summary>
        /// Name, Level, MaxPower, DistId, CreateTime, Icon, Frame and Title all dereference Figure.
        /// Reading any of them before Import assigns Figure throws NullReferenceException.
        /// </summary>
        public string Name => this.Figure.Name;

        public int Level => this.Figure.Level;

        public long MaxPower => this.Figure.MaxPower;

        public int DistId => this.Figure.DistId;

        /// <summary>
        /// The setter writes straight through to FigureInfo.CreateTime, and the role keeps no copy
        /// of its own; CreateTimeDesc and CreateDayStartTime read the same value.
        /// </summary>
        public long CreateTime
        {
            get => this.Figure.CreateTime;
            set => this.Figure.CreateTime = value;
        }

        public int Icon => this.Figure.Icon;

        public int Frame => this.Figure.Frame;

        public int Title => this.Figure.Title;

        /// <summary>
        /// VIP等级 (the charge level, RoleExtension.SetVipLevel).
        /// </summary>
        public int VipLevel => this.Charge.Level;

        public AbyssInfo AbyssInfo { get; private set; }

        public CampWarInfo CampWarInfo { get; private set; }

        public CastlePeakInfo CastlePeakInfo { get; private set; }

        public HolyVaultInfo HolyVaultInfo { get; private set; }

        public HomeGuardInfo HomeGuardInfo { get; private set; }

        public JobTrialInfo JobTrialInfo { get; private set; }

        public LadderInfo LadderInfo { get; private set; }

        public LegionCupRoleInfo LegionCupRoleInfo { get; private set; }

        public MazeInfo MazeInfo { get; private set; }

        public DailyData Daily { get; private set; }

        public MonthlyData Monthly { get; private set; }

        public WeeklyData Weekly { get; private set; }

        /// <summary>
        /// Charge also backs VipLevel, so VipLevel cannot be read until Import has assigned Charge.
        /// </summary>
        public ChargeData Charge { get; private set; }

        /// <summary>
        /// What the role got in the action now running, sent with its result.
        /// </summary>
        public RewardInfos Rewards { get; } = new RewardInfos();

        /// <summary>
        /// What the bag could not take, mailed to the role (MailComponentSystem.FlushBagMail).
        /// </summary>
        public RewardInfos OverflowItems { get; } = new RewardInfos();

        public DrawInfo DrawInfo { get; private set; }

        public ThemeContainer Themes { get; private set; }

        public ActivityContainer Activities { get; private set; }

        public OriginAltarInfo OriginAltarInfo { get; private set; }

        public ResonanceInfo ResonanceInfo { get; private set; }

        public GloryJourneyInfo GloryJourneyInfo { get; private set; }

        public ChallengeDungeonInfo ChallengeDungeonInfo { get; private set; }

        public HeroSpiritInfo HeroSpiritInfo { get; private set; }

        public DailyBossInfo DailyBossInfo { get; private set; }

        public FishingInfo FishingInfo { get; private set; }

        public TohnoInfo TohnoInfo { get; private set; }

        public TrialTowerInfo TrialTowerInfo { get; private set; }

        public FigureInfo Figure { get; private set; }

        /// <summary>
        /// SerProfile backs the Account property that the campwar part declares.
        /// </summary>
        public SerProfileInfo SerProfile { get; private set; }

        public EngramForgeInfo EngramForgeInfo { get; private set; }

        /// <summary>
        /// Profile supplies BattleChapter and BattleLevel to TotalPassLevel and TotalCheckLevel in
        /// the cyclea part.
        /// </summary>
        public PlayerProfile Profile { get; private set; }

        public UnitContainer UnitContainer { get; private set; }

        /// <summary>
        /// The heroes worked out for battle, kept while the role is loaded (not saved).
        /// </summary>
        public CacheUnits CacheUnits { get; private set; }

        /// <summary>
        /// 角色培养相关数据: the attribute groups worked out for the role (not saved).
        /// </summary>
        public RoleCultivateData CultivateData { get; private set; }

        public ItemContainer Items { get; private set; }

        public CollectionContainer Collections { get; private set; }

        public EquipContainer Equips { get; private set; }

        public HeroEquipContainer HeroEquips { get; private set; }

        public RelicContainer Relics { get; private set; }

        public HookBattleContainer HookBattles { get; private set; }

        public HolyItemContainer HolyItems { get; private set; }

        public EmblemContainer Emblems { get; private set; }

        public LodeContainer Lodes { get; private set; }

        public ShapeContainer ShapeContainer { get; private set; }

        public ThroneContainer Thrones { get; private set; }

        public HeroSpiritContainer HeroSpiritContainer { get; private set; }

        public TeamPresetContainer TeamPresets { get; private set; }

        public ProfitData ProfitData { get; private set; }

        public RecordInfo Record { get; private set; }

        public DailyRecordInfo DailyRecord { get; private set; }

        public WeeklyRecordInfo WeeklyRecord { get; private set; }

        /// <summary>
        /// The player's Guid goes to DDomain's constructor, which runs before this body.
        /// </summary>
        public Role(Player player, DData data) : base(player.Guid)
        {
            // This line must come before Load. Swapping the two would leave Player null during
            // Load, and anything reading Guid or ActorId there would throw.
            this.Player = player;
            this.Load(data);
        }

        /// <summary>
        /// Every new object is given the same data bag and registered through AddDObject or
        /// AddDContainer, and the property keeps the result. The world and battle parts go first,
        /// then the objects listed here, then the partial parts.
        /// </summary>
        protected override void Import(DData data)
        {
            // ImportWorld and ImportBattle are plain private methods, so they always run. Each
            // partial method called at the end runs only if some part supplies a body; otherwise
            // the compiler drops the call.
            this.ImportWorld(data);
            this.ImportBattle(data);
            this.AbyssInfo = this.AddDObject(new AbyssInfo(this, data));
            this.CampWarInfo = this.AddDObject(new CampWarInfo(this, data));
            this.CastlePeakInfo = this.AddDObject(new CastlePeakInfo(this, data));
            this.HolyVaultInfo = this.AddDObject(new HolyVaultInfo(this, data));
            this.HomeGuardInfo = this.AddDObject(new HomeGuardInfo(this, data));
            this.JobTrialInfo = this.AddDObject(new JobTrialInfo(this, data));
            this.LadderInfo = this.AddDObject(new LadderInfo(this, data));
            this.LegionCupRoleInfo = this.AddDObject(new LegionCupRoleInfo(this, data));
            this.MazeInfo = this.AddDObject(new MazeInfo(this, data));
            this.Daily = this.AddDObject(new DailyData(this, data));
            this.Monthly = this.AddDObject(new MonthlyData(this, data));
            this.Weekly = this.AddDObject(new WeeklyData(this, data));
            this.Charge = this.AddDObject(new ChargeData(this, data));
            this.DrawInfo = this.AddDObject(new DrawInfo(this, data));
            this.Themes = this.AddDContainer(new ThemeContainer(this, data));
            this.Activities = this.AddDContainer(new ActivityContainer(this, data));
            this.OriginAltarInfo = this.AddDObject(new OriginAltarInfo(this, data));
            this.ResonanceInfo = this.AddDObject(new ResonanceInfo(this, data));
            this.GloryJourneyInfo = this.AddDObject(new GloryJourneyInfo(this, data));
            this.ChallengeDungeonInfo = this.AddDObject(new ChallengeDungeonInfo(this, data));
            this.HeroSpiritInfo = this.AddDObject(new HeroSpiritInfo(this, data));
            this.DailyBossInfo = this.AddDObject(new DailyBossInfo(this, data));
            this.FishingInfo = this.AddDObject(new FishingInfo(this, data));
            this.TohnoInfo = this.AddDObject(new TohnoInfo(this, data));
            this.TrialTowerInfo = this.AddDObject(new TrialTowerInfo(this, data));
            // From this line on, Name, Level and the other Figure-backed properties can be read.
            this.Figure = this.AddDObject(new FigureInfo(this, data));
            this.SerProfile = this.AddDObject(new SerProfileInfo(this, data));
            this.EngramForgeInfo = this.AddDObject(new EngramForgeInfo(this, data));
            this.Profile = this.AddDObject(new PlayerProfile(this, data));
            this.UnitContainer = this.AddDContainer(new UnitContainer(this, data));
            // CacheUnits and CultivateData are created with new rather than registered through
            // AddDObject. They are made after UnitContainer is assigned and before the item and
            // equipment containers.
            this.CacheUnits = new CacheUnits(this);
            this.CultivateData = new RoleCultivateData(this);
            this.Items = this.AddDContainer(new ItemContainer(this, data));
            this.Collections = this.AddDContainer(new CollectionContainer(this, data));
            this.Equips = this.AddDContainer(new EquipContainer(this, data));
            this.HeroEquips = this.AddDContainer(new HeroEquipContainer(this, data));
            this.Relics = this.AddDContainer(new RelicContainer(this, data));
            this.HookBattles = this.AddDContainer(new HookBattleContainer(this, data));
            this.HolyItems = this.AddDContainer(new HolyItemContainer(this, data));
            this.Emblems = this.AddDContainer(new EmblemContainer(this, data));
            this.Lodes = this.AddDContainer(new LodeContainer(this, data));
            this.ShapeContainer = this.AddDContainer(new ShapeContainer(this, data));
            this.Thrones = this.AddDContainer(new ThroneContainer(this, data));
            this.HeroSpiritContainer = this.AddDContainer(new HeroSpiritContainer(this, data));
            this.TeamPresets = this.AddDContainer(new TeamPresetContainer(this, data));
            this.ProfitData = this.AddDObject(new ProfitData(this, data));
            this.Record = this.AddDObject(new RecordInfo(this, data));
            this.DailyRecord = this.AddDObject(new DailyRecordInfo(this, data));
            this.WeeklyRecord = this.AddDObject(new WeeklyRecordInfo(this, data));
            // The partial parts run in the order player, core, wdata, cyclea, cycleb, pdata,
            // pcore, worldplay. ImportCycleb is a plain private method among them.
            this.ImportPlayer(data);
            this.ImportCore(data);
            this.ImportWdata(data);
            this.ImportCyclea(data);
            this.ImportCycleb(data);
            this.ImportPdata(data);
            this.ImportPcore(data);
            this.ImportWorldplay(data);
        }

        /// <summary>
        /// The objects of the player part (Role.Player.cs).
        /// </summary>
        partial void ImportPlayer(DData data);

        /// <summary>
        /// The objects of the core part (Role.Core.cs).
        /// </summary>
        partial void ImportCore(DData data);

        /// <summary>
        /// The objects of the cyclea part (Role.Cyclea.cs).
        /// </summary>
        partial void ImportCyclea(DData data);

        public void Update()
        {
            // Runs the static Updater with this role. If no Updater has been bound, the
            // null-conditional call does nothing.
            Updater?.Invoke(this);
        }

        public void AddExtraMessage(int type, params object[] args)
        {
            this.Player.AddExtraMessage(type, args);
        }

        /// <summary>
        /// The key the role's data is saved under in redis, with each object's DataKey after it.
        /// </summary>
        public string DomainKey => this.Guid;

        /// <summary>
        /// When the role last chatted, in seconds.
        /// </summary>
        public int LastChatTime { get; set; }

        /// <summary>
        /// The power sent with the result of the action now running (its "_power"), once.
        /// </summary>
        public long DirtyPower { get; set; }

        /// <summary>
        /// Each call takes a new id from IdGenerater. BuildGUID encodes one with RadixHelper.UID,
        /// the same encoding RewardBoardContainer.Get applies to an IID to find its entry.
        /// </summary>
        public long BuildIID()
        {
            return IdGenerater.GenerateId();
        }

        public string BuildGUID()
        {
            return RadixHelper.UID(this.BuildIID());
        }

        /// <summary>
        /// Because this is a HashSet, raising a flag twice stores it once. For example, after
        /// SetActionDirty(5) twice, CheckActionDirty(5) returns true and a second
        /// CheckActionDirty(5) returns false.
        /// </summary>
        private readonly HashSet<int> actionDirties = new HashSet<int>();

        public void SetActionDirty(int flag)
        {
            this.actionDirties.Add(flag);
        }

        /// <summary>
        /// A Notice is stored by its numeric value, so a Notice and an int with the same number are
        /// the same flag.
        /// </summary>
        public void SetActionDirty(Notice flag)
        {
            this.SetActionDirty((int)flag);
        }

        /// <summary>
        /// Whether the flag was set since it was last checked; checking clears it.
        /// </summary>
        public bool CheckActionDirty(int flag)
        {
            // HashSet.Remove returns true only when the flag was present, so testing the flag and
            // clearing it happen in one step.
            return this.actionDirties.Remove(flag);
        }

        public bool CheckActionDirty(Notice flag)
        {
            return this.CheckActionDirty((int)flag);
        }

        /// <summary>
        /// Like LogInfo, AddExtraMessage and the byte-array SendMessage, this forwards to Player
        /// without touching role state.
        /// </summary>
        public void SendMessage(ushort opcode, DData data)
        {
            this.Player.SendMessage(opcode, data);
        }

        public void LogError(string message)
        {
            this.Player.LogError(message);
        }
    }
}
