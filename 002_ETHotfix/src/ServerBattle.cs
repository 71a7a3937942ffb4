/*
 * Holds the server side of a battle and the result records it reports. ServerBattleInfo does no
 * real preloading: PreloadBattle runs the preload callback and puts the field straight into
 * Fighting. OnStateChange starts the clock, timer, time scale and start messages once that state
 * is reached. BattleResult and BattleRoleInfo are binary-serialized records for attacker and
 * defender. BattleResult's static builders fill them from ladder, rally match, castle peak, zone
 * dan, area train, god region and god fall battles, and each ends in the private GetBattleResult.
 */
using System;
using ETModel;

namespace ETHotfix;

/// <summary>
/// 服务器战斗数据
/// </summary>
public class ServerBattleInfo : BattleInfo
{
    public override bool RecordLog => true;

    protected override void OnAwake() { base.OnAwake(); }

    protected override void OnDisposed() { base.OnDisposed(); }

    public override async ETTask AfterEnterBattle() { await base.AfterEnterBattle(); }

    public override async ETTask<bool> PreloadBattle(bool isMove = true)
    {
        // Invokes any registered PreloadAction, then sets Fighting and reports success without
        // awaiting anything; a battle field's LoadLevel awaiting this therefore goes on at once to
        // RefreshLoadState.
        PreloadAction?.Invoke();

        // 1. 默认加载为战斗中
        BattleField.SetBattleState(BattleState.Fighting);

        return true;
    }

    public override async ETVoid OnStateChange(BattleState oldState)
    {
        // The base handler is started but not awaited.
        base.OnStateChange(oldState).Coroutine();

        if (BattleField.State == BattleState.Fighting)
        {
            // Records the start time, starts the frame timer and sets a time scale of 1 before the
            // two start messages; OnStartBattle runs after both messages.
            BattleField.BeginTime = DateMgr.Game.Now;
            BattleField.FrameTimer.Start(1.0F);
            BattleField.RefreshTimeScale(1.0F, false);
            BattleField.MsgManager.Publish("StartBattle");
            BattleField.MsgManager.Publish("AfterStartBattle");
            BattleField.OnStartBattle();
        }
    }

    public override void OnOverBattle()  { base.OnOverBattle(); }
}

/// <summary>
/// 进程服务器端提交战报的结构
/// </summary>
[JsonBinary(102)]
public class BattleResult : AJsonBinary<BattleResult>
{
    /// <summary>
    /// 赢方积分
    /// </summary>
    public int WinScore;

    /// <summary>
    /// 输方积分
    /// </summary>
    public int LoseScore;

    /// <summary>
    /// 攻击发是否赢
    /// </summary>
    public bool IsWin;

    /// <summary>
    /// 攻击方积分减少相关
    /// </summary>
    public BattleRoleInfo Atker;

    /// <summary>
    /// 防守方积分减少相关
    /// </summary>
    public BattleRoleInfo Defer;

    public BattleResult() { }

    public BattleResult(
        int win,
        int lose,
        bool isWin,
        BattleRoleInfo atker,
        BattleRoleInfo defer)
    {
        WinScore = win;
        LoseScore = lose;
        IsWin = isWin;
        Atker = atker;
        Defer = defer;
    }

    public override void Deserialize(BufferReader reader)
    {
        // Reads in exactly the order Serialize writes: the two scores as variable-length ints, the
        // win flag, then attacker and defender, each into a new BattleRoleInfo.
        WinScore = reader.ReadVarLenInt32();
        LoseScore = reader.ReadVarLenInt32();
        IsWin = reader.ReadBool();
        Atker = new BattleRoleInfo();
        Atker.Deserialize(reader);
        Defer = new BattleRoleInfo();
        Defer.Deserialize(reader);
    }

    public override void Serialize(BufferWriter writer)
    {
        // Atker and Defer must both be set before serializing, because each is asked to serialize
        // itself.
        writer.WriteVarLenInt32(WinScore);
        writer.WriteVarLenInt32(LoseScore);
        writer.WriteBool(IsWin);
        Atker.Serialize(writer);
        Defer.Serialize(writer);
    }

    public static async ETTask<BattleResult> GetLadderBattleResult(
        LadderComponent self,
        LadderBattle ladderBattle,
        int defScore,
        int bRank,
        int rank,
        int win,
        int lose,
        bool isWin)
    {
        // The attacker's power and score come from its ladder team and its name is fetched
        // asynchronously; rank and before-rank come from the arguments.
        var atkTeam = self.GetTeam(ladderBattle.Attacker);
        var atker = new BattleRoleInfo
        {
            Name = await Api.Figure.GetNameAsync(ladderBattle.Attacker),
            Power = atkTeam.Power,
            Score = atkTeam.Score,
            ActorId = ladderBattle.Attacker,
            IsRobot = false,
            Rank = rank,
            BeforeRank = bRank
        };

        BattleRoleInfo defer = null;
        // A robot defender has no ladder team, so it uses the robot name, the passed defScore and
        // power 0; a real defender takes name, score and power from its own team.
        if (ladderBattle.IsRobot)
        {
            defer = new BattleRoleInfo
            {
                Name = BattleHelper.GetRobotName(ladderBattle.Defender),
                Score = defScore,
                Power = 0,
                ActorId = ladderBattle.Defender,
                IsRobot = true
            };
        }
        else
        {
            var enemyTeam = self.GetTeam(ladderBattle.Defender);
            defer = new BattleRoleInfo
            {
                Name = await Api.Figure.GetNameAsync(ladderBattle.Defender),
                Score = enemyTeam.Score,
                Power = enemyTeam.Power,
                ActorId = ladderBattle.Defender,
                IsRobot = false
            };
        }

        return GetBattleResult(atker, defer, win, lose, isWin);
    }

    public static async ETTask<BattleResult> GetRallyMatchBattleResult(
        string challenger,
        string defender,
        int round,
        int no,
        bool isWin)
    {
        // A rally match carries no score change: the round goes into the attacker's Rank and the
        // match number into Score, both win and lose scores are 0, and string ids are turned into
        // actor ids with RadixHelper.UID.
        var atker = new BattleRoleInfo
        {
            Name = await Api.Figure.GetNameAsync(challenger),
            ActorId = RadixHelper.UID(challenger),
            IsRobot = false,
            Rank = round,
            Score = no
        };

        var defer = new BattleRoleInfo
        {
            Name = await Api.Figure.GetNameAsync(defender),
            ActorId = RadixHelper.UID(defender),
            IsRobot = false
        };

        return GetBattleResult(atker, defer, 0, 0, isWin);
    }

    private static BattleResult GetBattleResult(
        BattleRoleInfo atker,
        BattleRoleInfo defer,
        int win,
        int lose,
        bool isWin)
    {
        // Every builder ends here; the arguments are copied into a new result.
        return new BattleResult
        {
            WinScore = win,
            LoseScore = lose,
            IsWin = isWin,
            Atker = atker,
            Defer = defer
        };
    }

    /// <summary>
    /// 获取王座之巅结果战报
    /// </summary>
    public static BattleResult GetCastlePeakBattleResult(CastlePeakBattle battle)
    {
        // For each side, CastlePeakConfig.BuildScore combines region and score into one value.
        var atkScore = CastlePeakConfig.BuildScore(battle.AtkRegion, battle.AtkScore);
        var defScore = CastlePeakConfig.BuildScore(battle.DefRegion, battle.DefScore);

        // On a win the two sides swap their built scores as Rank, e.g. attacker 120 and defender
        // 150 give attacker Rank 150 and defender Rank 120, while BeforeRank keeps each side's own
        // value; on a loss Rank equals BeforeRank.
        var atker = new BattleRoleInfo
        {
            Name = battle.AtkName,
            Power = battle.AtkPower,
            ActorId = battle.Attacker,
            IsRobot = false,
            Rank = battle.IsWin ? defScore : atkScore,
            BeforeRank = atkScore
        };

        var defer = new BattleRoleInfo
        {
            Name = battle.DefName,
            Power = battle.DefPower,
            ActorId = battle.Defender,
            IsRobot = battle.IsRobot,
            Rank = battle.IsWin ? atkScore : defScore,
            BeforeRank = defScore
        };

        // WinScore is the defender's built score and LoseScore is 0.
        return GetBattleResult(atker, defer, defScore, 0, battle.IsWin);
    }

    /// <summary>
    /// 获取禁闭岛结果战报
    /// </summary>
    public static BattleResult GetZoneDanBattleResult(
        ZoneDanBattle battle,
        long myPower,
        long enemyPower,
        int myScore,
        int enenyScore,
        int win,
        int lose,
        bool isWin,
        int myRank,
        int enemyRank)
    {
        // Every value comes from the arguments; IsRobot is not set, so it stays false for both
        // sides.
        BattleRoleInfo atker = new BattleRoleInfo
            {
                Name = battle.AtkName,
                Power = myPower,
                Score = myScore,
                ActorId = RadixHelper.UID(battle.Attacker),
                Rank = myRank
            },
            defer = new BattleRoleInfo
            {
                Name = battle.DefName,
                Score = enenyScore,
                Power = enemyPower,
                ActorId = RadixHelper.UID(battle.Defender),
                Rank = enemyRank
            };

        return GetBattleResult(atker, defer, win, lose, isWin);
    }

    public static BattleResult GetAreaTrainBattleResult(AreaTrainBattle battle, int fruit)
    {
        // On a win the attacker's Rank is +fruit and the defender's is -fruit, e.g. fruit 5 gives
        // 5 and -5; on a loss both are 0. WinScore is fruit either way.
        var atker = new BattleRoleInfo
        {
            Name = battle.AtkName,
            Power = battle.AtkPower,
            ActorId = RadixHelper.UID(battle.Attacker),
            IsRobot = false,
            Rank = battle.IsWin ? fruit : 0
        };

        var defer = new BattleRoleInfo
        {
            Name = battle.DefName,
            Power = battle.DefPower,
            ActorId = RadixHelper.UID(battle.Defender),
            IsRobot = false,
            Rank = battle.IsWin ? -fruit : 0
        };

        return GetBattleResult(atker, defer, fruit, 0, battle.IsWin);
    }

    public static BattleResult GetGodRegionBattleResult(ZoneGodRegionBattle battle, int delta)
    {
        // Ranks and the defender's robot flag come straight from the battle, and delta becomes
        // WinScore.
        var atker = new BattleRoleInfo
        {
            Name = battle.AtkName,
            Power = battle.AtkPower,
            ActorId = battle.Attacker,
            IsRobot = false,
            Rank = battle.AtkRank
        };

        var defer = new BattleRoleInfo
        {
            Name = battle.DefName,
            Power = battle.DefPower,
            ActorId = battle.Defender,
            IsRobot = battle.IsRobot,
            Rank = battle.DefRank
        };

        return GetBattleResult(atker, defer, delta, 0, battle.IsWin);
    }

    public static BattleResult GetGodFallBattleResult(AreaGodFallBattle battle, int fruit)
    {
        // As in the area train result, Rank is +fruit for the attacker and -fruit for the defender
        // only on a win, otherwise 0.
        var atker = new BattleRoleInfo
        {
            Name = battle.AtkName,
            Power = battle.AtkPower,
            ActorId = RadixHelper.UID(battle.Attacker),
            IsRobot = false,
            Rank = battle.IsWin ? fruit : 0
        };

        var defer = new BattleRoleInfo
        {
            Name = battle.DefName,
            Power = battle.DefPower,
            ActorId = RadixHelper.UID(battle.Defender),
            IsRobot = false,
            Rank = battle.IsWin ? -fruit : 0
        };

        return GetBattleResult(atker, defer, fruit, 0, battle.IsWin);
    }
}

/// <summary>
///     战斗角色（攻击方和防守方）
/// </summary>
[JsonBinary(103)]
public class BattleRoleInfo : AJsonBinary<BattleRoleInfo>
{
    /// <summary>
    /// 姓名
    /// </summary>
    public string Name;

    /// <summary>
    /// 防守方在本次战斗中最终获得的积分（以玉魄为例）
    /// </summary>
    public int Score;

    /// <summary>
    /// 头像
    /// </summary>
    public int Icon;

    /// <summary>
    /// Depending on the builder, ActorId is set directly or converted with RadixHelper.UID.
    /// </summary>
    public long Power;
    public long ActorId;
    public bool IsRobot;

    /// <summary>
    /// 战报：攻击方积分减少，大于0表示减少
    /// </summary>
    public int Rank;

    /// <summary>
    /// 战报：攻击方减少积分前的排名
    /// </summary>
    public int BeforeRank;

    /// <summary>
    /// BattleResult.Deserialize and the builders create instances with this constructor and then
    /// fill the fields.
    /// </summary>
    public BattleRoleInfo() { }

    /// <summary>
    /// Power comes before score in the parameters, unlike the field and wire order.
    /// </summary>
    public BattleRoleInfo(
        string name,
        long power,
        int score,
        int icon,
        long actorId,
        bool isRobot,
        int rank,
        int beforeRank)
    {
        Name = name;
        Score = score;
        Icon = icon;
        Power = power;
        ActorId = actorId;
        IsRobot = isRobot;
        Rank = rank;
        BeforeRank = beforeRank;
    }

    public override void Deserialize(BufferReader reader)
    {
        // Wire order is name, score, icon, power, actor id, robot flag, rank and before-rank;
        // Serialize writes the same order, and any change must be made in both.
        Name = reader.ReadString();
        Score = reader.ReadVarLenInt32();
        Icon = reader.ReadVarLenInt32();
        Power = reader.ReadVarLenInt64();
        ActorId = reader.ReadVarLenInt64();
        IsRobot = reader.ReadBool();
        Rank = reader.ReadVarLenInt32();
        BeforeRank = reader.ReadVarLenInt32();
    }

    public override void Serialize(BufferWriter writer)
    {
        // None of the builders sets Icon, so it goes out as 0 unless it is set elsewhere.
        writer.WriteString(Name);
        writer.WriteVarLenInt32(Score);
        writer.WriteVarLenInt32(Icon);
        writer.WriteVarLenInt64(Power);
        writer.WriteVarLenInt64(ActorId);
        writer.WriteBool(IsRobot);
        writer.WriteVarLenInt32(Rank);
        writer.WriteVarLenInt32(BeforeRank);
    }
}
