/*
 * Builds the per-battle record that battle checking verifies against. The Create factory picks a
 * subclass by battle type and Init stores the type, player and client argument bag.
 * GetBattleRecordDb then merges the client arguments, the player's stored team, seed, tactics and
 * enemy teams, and the subclass's FillData output into one DData. GetBattleCheckKind decides
 * whether a check is requested. Subclasses change behaviour only through NeedLog, OnInit,
 * PreCheck, GetCheckKind, GetMaxTime and FillData.
 */
using ETModel;

namespace ETHotfix
{
    public class BaseBattleArgs
    {
        protected BattleType battleType;
        protected Player player;
        protected DData args;

        public virtual bool NeedLog => true;

        /// <summary>
        /// The class is found by the name ETHotfix.BattleArgs_ plus the enum name, so
        /// BattleType.Arena yields BattleArgs_Arena. Type.GetType with no assembly qualifier
        /// searches only the calling assembly and the core library. When no type is found, the
        /// error is logged and the base class, with default hooks, is used.
        /// </summary>
        public static BaseBattleArgs Create(BattleType battleType, Player player, DData args)
        {
            string typeName = $"ETHotfix.BattleArgs_{battleType}";
            var type = System.Type.GetType(typeName);
            if (null == type)
                Log.Error("没有实现战斗参数类: " + typeName);
            var npc = type == null ? new BaseBattleArgs() : System.Activator.CreateInstance(type) as BaseBattleArgs;
            npc.Init(battleType, player, args);
            return npc;
        }

        public void Init(BattleType battleType, Player player, DData args)
        {
            this.battleType = battleType;
            this.player = player;
            this.args = args;
            OnInit();
        }

        public bool IsPure => args.QueryBoolean("isHook");

        protected virtual void OnInit() { }

        /// <summary>
        /// Order matters: a true PreCheck returns None even when Define.CheckBattle is set, and
        /// NoCheckBattle takes priority over CheckBattle. Only when neither switch is set does the
        /// subclass's GetCheckKind decide.
        /// </summary>
        public BattleCheckKind GetBattleCheckKind()
        {
            if (PreCheck())
                return BattleCheckKind.None;
            if (Define.NoCheckBattle)
                return BattleCheckKind.None;
            if (Define.CheckBattle)
                return BattleCheckKind.Direct;
            return GetCheckKind();
        }

        /// <summary>
        /// With isBattle true, the record gets this server's DistId and the player guid. With
        /// isBattle false, it gets the client's stat block instead, and the reported duration is
        /// compared with GetMaxTime.
        /// </summary>
        public DData GetBattleRecordDb(bool isBattle)
        {
            // checkbattle 据此检验战局
            DData db = new DData();
            db.SetInt("type", (int)battleType); // 单机的通过客户端传入

            bool isPure = IsPure;

            // 保存单机传入的team
            if (args.ContainsKey("team"))
                db.Set("team", args.QueryData("team"));
            else if (!isPure)
                db.Set("team", player?.GetBattleTeam(battleType));

            if (args.ContainsKey("seed"))
                db.SetLong("seed", args.QueryLong("seed"));
            else if (!isPure)
                db.SetLong("seed", player?.GetBattleSeed(battleType) ?? default);

            // 保存战术
            var tactics = args.QueryBooleanList("tacticList");
            // When the client sends no tacticList, a non-pure battle with a player first tries the
            // player's stored tactics for this battle type, then falls back to tactics derived
            // from the profile.
            if (tactics == null && player != null && !isPure)
            {
                tactics = player.GetBattleTactics(battleType);
                if(tactics == null)
                    tactics = BattleHelper.GetTacticsList(player.Profile);
            }

            var log = BattleHelper.GetTacticsLog(tactics);
            if (!string.IsNullOrEmpty(log))
                db.SetString("tactics", log);
            if(isPure)
                db.SetBoolean("isHook", true);
            var opts = args.QueryStringList("op");
            if (null != opts && opts.Count > 0)
                db.Set("opt", opts);
            CheckFillData(db);
            // 保存enemy
            DData fbDb = player?.GetBattleTeams(battleType);
            if (fbDb != null && fbDb.Count > 0)
                db.CopyDeeply(fbDb);
            db.SetLong("fseed", args.QueryLong("fseed")); // 关卡随机种子
            db.SetLong("cbv", args.QueryLong("cbv")); // 客户端当前战斗标识
            db.SetLong("sbv", BattleMgr.FVersion); // 服务器当前战斗ID
            db.SetBoolean("iswin", args.QueryBoolean("isWin"));

            if (!isBattle)
            {
                var frame = args.QueryInt("frame");
                float time = BattleHelper.Frame2Time(frame);
                var maxTime = GetMaxTime();
                var stat = args.QueryData("stat");
                db.Set("stat", stat);
                // The duration is the converted frame count. Exceeding the limit by more than 10
                // seconds, for example 191 seconds against 180, is only logged; the record is
                // still returned.
                if (time > maxTime + 10)
                {
                    int battleLevel = args.QueryInt("level");
                    Log.Error($"[{player.Name}-{player.Role.Guid}] 服务端-v{BattleMgr.FVersion} [{BattleHelper.GetBattleName(battleType)}-{battleLevel}]超时({time}|{maxTime}秒), {(args.QueryBoolean("isWin") ? "胜利" : "失败")}，疑似存在作弊情况，请检查\n{db}");
                }
            }
            else
            {
                db.SetInt("dist", App.DistId);
                if(null != player)
                    db.SetString("guid", player.Role.Guid);
            }

            return db;
        }

        /// <summary>
        /// Fill data is built from three sources in turn: the subclass's FillData, then the
        /// client's battlefills, then, for non-pure battles, the player's stored fills. A fill key
        /// is written only when at least one source produced data.
        /// </summary>
        void CheckFillData(DData battleDb)
        {
            bool isPure = IsPure;
            // 保存fill
            DData fillDb = FillData(battleDb);
            var fDb = args.QueryData("battlefills");
            if (fDb != null && fDb.Count > 0)
            {
                if (fillDb == null)
                    fillDb = new DData();
                fillDb.CopyDeeply(fDb);
            }
            if (!isPure)
            {
                fDb = player?.GetBattleFills(battleType);
                if (fDb != null && fDb.Count > 0)
                {
                    if (fillDb == null)
                        fillDb = new DData();
                    fillDb.CopyDeeply(fDb);
                }
            }
            if (null != fillDb)
                battleDb.SetData("fill", fillDb);
        }

        protected virtual bool PreCheck()
        {
            return false;
        }

        protected virtual BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.None;
        }

        protected virtual int GetMaxTime() { return 300; }
        protected virtual DData FillData(DData battleDb)
        {
            return null;
        }
    }
}
