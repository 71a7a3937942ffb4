using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 玩家: a loaded role, kept by PlayerComponent under its ActorId (the Id, the guid's number).
    /// </summary>
    public partial class Player : Entity
    {
        public string Guid { get; set; }

        public long ActorId => this.Id;

        public Role Role { get; set; }

        public string Name => this.Role.Name;

        public int Level => this.Role.Level;

        public long MaxPower => this.Role.MaxPower;

        public AbyssInfo AbyssInfo => this.Role.AbyssInfo;

        public HomeGuardInfo HomeGuardInfo => this.Role.HomeGuardInfo;

        public JobTrialInfo JobTrialInfo => this.Role.JobTrialInfo;

        public LadderInfo LadderInfo => this.Role.LadderInfo;

        public MazeInfo MazeInfo => this.Role.MazeInfo;

        public ChargeData Charge => this.Role.Charge;

        public DailyData Daily => this.Role.Daily;

        public DrawInfo DrawInfo => this.Role.DrawInfo;

        public ResonanceInfo ResonanceInfo => this.Role.ResonanceInfo;

        public GloryJourneyInfo GloryJourneyInfo => this.Role.GloryJourneyInfo;

        public ChallengeDungeonInfo ChallengeDungeonInfo => this.Role.ChallengeDungeonInfo;

        public HeroSpiritInfo HeroSpiritInfo => this.Role.HeroSpiritInfo;

        public DailyBossInfo DailyBossInfo => this.Role.DailyBossInfo;

        public FishingInfo FishingInfo => this.Role.FishingInfo;

        public TohnoInfo TohnoInfo => this.Role.TohnoInfo;

        public TrialTowerInfo TrialTowerInfo => this.Role.TrialTowerInfo;

        public FigureInfo Figure => this.Role.Figure;

        public EngramForgeInfo EngramForgeInfo => this.Role.EngramForgeInfo;

        public PlayerProfile Profile => this.Role.Profile;

        public ProfitData ProfitData => this.Role.ProfitData;

        public UnitContainer UnitContainer => this.Role.UnitContainer;

        public EquipContainer Equips => this.Role.Equips;

        public HeroEquipContainer HeroEquips => this.Role.HeroEquips;

        public EmblemContainer Emblems => this.Role.Emblems;

        public LodeContainer Lodes => this.Role.Lodes;

        public ShapeContainer ShapeContainer => this.Role.ShapeContainer;

        public RelicContainer Relics => this.Role.Relics;

        public ThroneContainer Thrones => this.Role.Thrones;

        public HookBattleContainer HookBattles => this.Role.HookBattles;

        public HeroSpiritContainer HeroSpiritContainer => this.Role.HeroSpiritContainer;

        public bool Initialized { get; set; }

        /// <summary>
        /// 审核隐藏: true on a review server (the channel option names a review channel), where units,
        /// unlocks and extra charge bonus meant to stay out of store review are hidden.
        /// </summary>
        public bool IsInReviewHide => VER.Channel == (int)GameChannel.Review || VER.Channel == (int)GameChannel.PatagoniaReview;

        /// <summary>
        /// When the last heartbeat came, in seconds (DateMgr.Game.Now).
        /// </summary>
        public int LastHeartBeatTime { get; set; }

        /// <summary>
        /// What the player's actions keep between requests while it is loaded (the battle now
        /// fought: its seed, teams, hook result; new units...). Not saved.
        /// </summary>
        public DData Other { get; } = new DData();

        /// <summary>
        /// The session of the player's client while it is logged in.
        /// </summary>
        public PlayerSession Session { get; set; }

        public bool IsConnected => this.Session?.Session != null;

        /// <summary>
        /// What runs at the start and at the end of every action on the player (a client command
        /// when isCmd), bound by the Hotfix's PlayerComponent.
        /// </summary>
        public static Action<Player, bool> BeginActionProxy;

        public static Func<Player, bool, ETTask> EndActionProxy;

        public void BeginAction(bool isCmd = false)
        {
            BeginActionProxy?.Invoke(this, isCmd);
        }

        public ETTask EndAction(bool isCmd = false)
        {
            return EndActionProxy?.Invoke(this, isCmd) ?? ETTask.CompletedTask;
        }

        private readonly List<DData> extraMessages = new List<DData>();

        /// <summary>
        /// Starts an action: the extra messages of the one before are dropped.
        /// </summary>
        public void BeginProcess()
        {
            this.extraMessages.Clear();
        }

        /// <summary>
        /// A message for the client sent with the result of the action now running (its "_extra").
        /// </summary>
        public void AddExtraMessage(int type, params object[] args)
        {
            // The keys of an extra message ("id", "args") are guessed.
            DData message = new DData(2);
            message.Set("id", type);
            message.Set("args", args);
            this.extraMessages.Add(message);
        }

        /// <summary>
        /// Ends the action: the extra messages it added, taken away.
        /// </summary>
        public DData[] EndProcess()
        {
            DData[] extra = this.extraMessages.ToArray();
            this.extraMessages.Clear();
            return extra;
        }

        private long lastCookie;
        private DData lastResponse;

        /// <summary>
        /// 1 when the client retries the command it sent last, whose response is then sent again;
        /// 0 for a command to run.
        /// </summary>
        public int HasRpcCommandProcessed(long cookie, bool retry)
        {
            return retry && cookie != 0 && cookie == this.lastCookie ? 1 : 0;
        }

        public void MarkCommandHasProcessed(long cookie, DData result)
        {
            this.lastCookie = cookie;
            this.lastResponse = result;
        }

        public DData GetLastCommandResponse()
        {
            return this.lastResponse;
        }

        public void SendMessage(ushort opcode, DData data)
        {
            this.Session?.SendMessage(opcode, data);
        }

        public void LogInfo(string message)
        {
            Log.Info($"[{this.Guid}] {message}");
        }

        public void LogWarning(string message)
        {
            Log.Warning($"[{this.Guid}] {message}");
        }

        public void LogError(string message)
        {
            Log.Error($"[{this.Guid}] {message}");
        }
    }
}
