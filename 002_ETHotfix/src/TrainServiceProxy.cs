/*
 * Gate-side handlers for the castle training camp play. Each command checks the role's local
 * CastleTrainCampInfo, sends a request to the area service with SendArea, and on success copies
 * the area's answer back into local state, bonuses, task records and theme progress. TryBonusTrain
 * and TryStartTrain are the shared steps that apply the area's "score"/"item" and training fields
 * to the role. A snatch battle takes two calls in order: CMD_AREA_TRAIN_LOAD_OPPONENT stores the
 * enemy team in the player's battle slot, and CMD_AREA_TRAIN_START_BATTLE uses it up, verifies the
 * fight locally and reports the outcome. The draw, box and buy commands work on local resources
 * without an area request, and TrainBalanceResult settles a pushed result by ending training and
 * mailing what was earned.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// One proxy class is registered on the gate for each of the ten ids 11 to 20 given to
    /// PlayServiceProxy.
    /// </summary>
    [PlayServiceProxy(AppType.Gate, 11)]
    [PlayServiceProxy(AppType.Gate, 12)]
    [PlayServiceProxy(AppType.Gate, 13)]
    [PlayServiceProxy(AppType.Gate, 14)]
    [PlayServiceProxy(AppType.Gate, 15)]
    [PlayServiceProxy(AppType.Gate, 16)]
    [PlayServiceProxy(AppType.Gate, 17)]
    [PlayServiceProxy(AppType.Gate, 18)]
    [PlayServiceProxy(AppType.Gate, 19)]
    [PlayServiceProxy(AppType.Gate, 20)]
    public class TrainServiceProxy : GamePlayServiceProxy
    {
        /// <summary>
        /// Binds a handler method to a message id inside the MSGID.CMD_AREA_TRAIN_SERVICE group, so
        /// each handler below only names its own id.
        /// </summary>
        protected class CommandAttribute : RoleCommandAttribute
        {
            public CommandAttribute(ushort msgId) : base(MSGID.CMD_AREA_TRAIN_SERVICE, msgId) { }
        }

        /// <summary>
        /// Joins the area's training camp once per role. While Service is still 0 it asks the area
        /// to place the role, then records this proxy's Service and the camp the area chose. A
        /// later call with a non-zero Service returns success without contacting the area.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_JOIN)]
        public async ETTask<DData> CMD_AREA_TRAIN_JOIN(Role role, DData args)
        {
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (train.Service == 0)
            {
                DData response = await SendArea(IMSGID.G2AS_AREA_TRAIN_JOIN, new DData("me", role.ActorId));
                // On an area error nothing is written locally, so Service stays 0 and a later call
                // tries the join again.
                if (!ErrType.IsSuccess(response)) { return response; }

                int camp = response.QueryInt(GameConst.Camp);
                train.Service = Service;
                train.Camp = camp;
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Shows a room and joins first when needed, so a client that has not joined can still open
        /// the view; a failed join is returned unchanged.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_VIEW_ROOM)]
        public async ETTask<DData> CMD_AREA_TRAIN_VIEW_ROOM(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                DData res = await CMD_AREA_TRAIN_JOIN(role, args);
                if (!ErrType.IsSuccess(res)) { return res; }
            }
            // The area identifies the caller by "me", which is set here from the role's ActorId.
            args.Set("me", role.ActorId);
            return await SendArea(IMSGID.G2AS_AREA_TRAIN_VIEW_ROOM, args);
        }

        /// <summary>
        /// Grants the positive "score" and "item" amounts found in an area response as score and
        /// item bonuses and adds the matching task records; zero, negative or missing values are
        /// skipped. silent is passed to GiveBonus as 1 or 0.
        /// </summary>
        private void TryBonusTrain(Role role, DData args, bool silent = false)
        {
            int s = silent ? 1 : 0;
            int score = args.QueryInt("score");
            if (score > 0) // 积分
            {
                role.GiveBonus(CommonConfig.CastleTrainCampScore, score, RoleBonusLogConsts.CastleTrainCamp, s);
                role.AddTaskRecord(GameConst.AddTrainCampIntegral, score);
            }
            int item = args.QueryInt("item");
            if (item > 0) // 材料
            {
                role.GiveBonus(CommonConfig.CastleTrainCampItem, item, RoleBonusLogConsts.CastleTrainCamp, s);
                role.AddTaskRecord(GameConst.CostTrainCampMaterials_H, item);
            }
        }

        /// <summary>
        /// Copies the training fields of an area response into the local record: "time" to Time,
        /// "slot" to Seat, "add" to Addition, "up" to IsDouble and "isVip" to IsVip.
        /// </summary>
        private void TryStartTrain(CastleTrainCampInfo train, DData data)
        {
            train.Time = data.QueryLong("time");
            train.Seat = data.QueryInt("slot");
            train.Addition = data.QueryFix64("add");
            train.IsDouble = data.QueryBoolean("up");
            train.IsVip = data.QueryBoolean("isVip");
        }

        /// <summary>
        /// Starts a senior training session after checking join state, the room number and the
        /// harvest config for "no". The area's answer is applied to local state and returned
        /// together with the granted bonus.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_START_SENIOR)]
        public async ETTask<DData> CMD_AREA_TRAIN_START_SENIOR(Role role, DData args)
        {
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }

            int room = args.QueryInt("room");
            // Rooms are numbered from 1: with an AreaTrainMaxRoom of 10, room 0 or 11 is refused
            // and rooms 1 through 10 pass.
            if (room <= 0 || room > CommonConfig.AreaTrainMaxRoom)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoRoom);
            }

            var no = args.QueryInt("no");
            // An unknown "no" is refused with CastleTrainCamp_NoConfig before the area is asked.
            var rvo = CastleTrainCampHarvestConfigCategory.Instance.Get(no);
            if (rvo == null)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoConfig);
            }

            args.Set("me", role.ActorId);
            // VIP addition, PvP power and fantasy card state come from the role's own state on the
            // gate.
            args.Set("add", train.GetVipAddition());
            args.Set("power", role.Figure.PvpPower);
            args.Set("isVip", role.IsInFantasyCard());
            // Lossless is a single-use flag. It can be claimed only while already training in a
            // senior session with an active fantasy card, and it is set locally before the area is
            // asked, so it stays set whatever the area answers.
            if (train.InTrain && train.IsSenior && role.IsInFantasyCard() && !train.Lossless)
            {
                train.Lossless = true;
                args.Set("lossless", true);
            }

            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_START_SENIOR, args);
            if (!ErrType.IsSuccess(response)) { return response; }

            // The bonus is granted before ExportBonus runs below, so the exported bonus can
            // include the score and item just given.
            TryBonusTrain(role, response);
            TryStartTrain(train, response);

            role.AddTaskRecord(GameConst.GoTrainHigh, 1);
            role.AddThemeProg(ThemeConsts.LimitTime, 1);

            // The role's exported bonus is attached to the area's response under "bonus" and goes
            // back to the client with it.
            DData bonus = role.ExportBonus();
            response.Set("bonus", bonus);

            return response;
        }

        /// <summary>
        /// Normal start uses the same join check and lossless rule as the senior start but has no
        /// room or config checks, and it returns only Success to the client.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_START_NORMAL)]
        public async ETTask<DData> CMD_AREA_TRAIN_START_NORMAL(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }

            args.Set("me", role.ActorId);
            args.Set("power", role.Figure.PvpPower);
            args.Set("add", train.GetVipAddition());
            args.Set("isVip", role.IsInFantasyCard());
            if (train.InTrain && train.IsSenior && role.IsInFantasyCard() && !train.Lossless)
            {
                train.Lossless = true;
                args.Set("lossless", true);
            }

            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_START_NORMAL, args);
            if (!ErrType.IsSuccess(response)) { return response; }

            TryBonusTrain(role, response);
            TryStartTrain(train, response);

            role.AddTaskRecord(GameConst.GoTrainHigh, 1);
            role.AddThemeProg(ThemeConsts.LimitTime, 1);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Stops training. The lossless claim uses the same four conditions as the start commands
        /// and is always sent as "lossless" true or false.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_STOP)]
        public async ETTask<DData> CMD_AREA_TRAIN_STOP(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }

            var lossless = false;
            if (train.InTrain && role.IsInFantasyCard() && !train.Lossless && train.IsSenior)
            {
                train.Lossless = true;
                lossless = true;
            }

            var args1 = new DData("me", role.ActorId, "lossless", lossless);
            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_STOP, args1);
            if (!ErrType.IsSuccess(response)) { return response; }

            // Local training state is cleared only after the area confirms the stop, and then any
            // score and item the area paid out are granted.
            train.StopTrain();
            TryBonusTrain(role, response);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Views one player in a room; the room and harvest config checks match the senior start,
        /// so invalid ids are refused before reaching the area.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_VIEW_PLAYER)]
        public async ETTask<DData> CMD_AREA_VIEW_PLAYER(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }

            var room = args.QueryInt("room");
            if (room <= 0 || room > CommonConfig.AreaTrainMaxRoom)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoRoom);
            }
            var no = args.QueryInt("no");
            var rvo = CastleTrainCampHarvestConfigCategory.Instance.Get(no);
            if (rvo == null)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoConfig);
            }
            args.Set("me", role.ActorId);
            return await SendArea(IMSGID.G2AS_AREA_TRAIN_VIEW_PLAYER, args);
        }

        /// <summary>
        /// First step of a snatch battle: checks the remaining snatch attempts, asks the area to
        /// load the opponent, fetches the target's camp team and keeps it in the player's battle
        /// slot for CMD_AREA_TRAIN_START_BATTLE. No snatch attempt is used up here.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_LOAD_OPPONENT)]
        public async ETTask<DData> CMD_AREA_TRAIN_LOAD_OPPONENT(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            var snatchUpperLimit = train.GetMaxSnatchTimes();
            // With a GetMaxSnatchTimes of 5, SnatchTimes 0 to 4 may go on; at 5 the call fails
            // with Battle_No_Times.
            if (train.SnatchTimes >= snatchUpperLimit)
            {
                return ResponseUtil.CommonError(ErrType.Battle_No_Times);
            }

            args.Set("me", role.ActorId);
            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_LOAD_OPPONENT, args);
            if (!ErrType.IsSuccess(response)) { return response; }

            // The team is loaded for the id in the client's "target"; any failure is reported as
            // Battle_Load_Enemy_Fail instead of the team lookup's own error.
            var tresponse = await GetTeamAsync(args.QueryLong("target"), TeamType.CastleTrainCamp);
            if (!ErrType.IsSuccess(tresponse))
            {
                return ResponseUtil.CommonError(ErrType.Battle_Load_Enemy_Fail);
            }

            // The client's "sign" choice is stored with the team, so the battle step knows whether
            // a win should start training.
            tresponse.Set("sign", args.QueryBoolean("sign"));
            // The new id keys the stored battle and is returned to the client as "seed".
            long battleId = IdGenerater.GenerateId();
            role.Player.AddBattle(BattleType.CastleTrainCamp, battleId, tresponse);

            DData result = new DData(2);
            result.Set("seed", battleId);
            result.Set("opponent", tresponse);
            return result;
        }

        /// <summary>
        /// Fights the opponent stored by CMD_AREA_TRAIN_LOAD_OPPONENT. It opens a battle on the
        /// area, verifies it locally with BattleHelper.QueryBattle, reports the result to the area,
        /// then counts the attempt and applies any rewards.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_START_BATTLE)]
        public async ETTask<DData> CMD_AREA_TRAIN_START_BATTLE(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }

            var snatchUpperLimit = train.GetMaxSnatchTimes();
            if (train.SnatchTimes >= snatchUpperLimit)
            {
                return ResponseUtil.CommonError(ErrType.Battle_No_Times);
            }

            var battleType = BattleType.CastleTrainCamp;
            var enemyTeam = role.Player.GetBattleEnemy(BattleType.CastleTrainCamp);
            // No stored opponent means LOAD_OPPONENT was not called or its entry was already
            // removed by an earlier battle.
            if (enemyTeam == null)
            {
                return ResponseUtil.CommonError(ErrType.Battle_Data_Expired);
            }
            long ractorId = enemyTeam.QueryLong(DataKey.ActorId);
            long rpower = enemyTeam.QueryData(DataKey.team).QueryLong(DataKey.Power);

            long lpower = role.Figure.PvpPower;
            // Builds the area's battle request from the ids, names and power of the caller and of
            // the stored opponent.
            var request = new DData(8);
            request.Set("lhs", role.ActorId);
            request.Set("lname", role.Name);
            request.Set("lpower", lpower);
            request.Set("rhs", ractorId);
            request.Set("rname", enemyTeam.Query(DataKey.Name));
            request.Set("rpower", rpower);
            request.Set("isVip", role.IsInFantasyCard());
            var sign = enemyTeam.QueryBoolean("sign");
            // Only a signed battle carries the caller's VIP addition, to go with the training
            // fields the area returns on a signed win.
            if (sign)
            {
                request.Set("sign", true);
                request.Set("add", train.GetVipAddition());
            }

            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_START_BATTLE, request);
            if (!ErrType.IsSuccess(response)) { return response; }

            // The area's battle id is needed both to cancel the battle and to finish it on the
            // area.
            long battleId = response.QueryLong("id");

            // The area's "d" value is passed on to local battle verification as defBuffLevel.
            int buffLevel = response.QueryInt("d");

            // The caller's own camp team and the buff level are added to the client args before
            // verification.
            var team = role.Player.GetTeamDb(TeamType.CastleTrainCamp);
            args.Set("team", team);
            args.Set("defBuffLevel", buffLevel);
            var bResponse = await BattleHelper.QueryBattle(battleType, role.Player, args, BattleCheckKind.Battle);
            // The stored opponent is removed whether verification succeeds or fails, so each
            // loaded opponent serves for one battle only.
            role.Player.RemoveBattle(battleType);

            if (!ErrType.IsSuccess(bResponse))
            {
                // On failed verification the area is told to drop the battle by id; PostArea is
                // not awaited and its outcome does not change the error returned.
                this.PostArea(IMSGID.G2AS_AREA_TRAIN_REMOVE_BATTLE, new DData("id", battleId));
                return bResponse;
            }

            // logDb holds the battle log with the win flag and is sent to the area; resultDb goes
            // back to the client unchanged.
            var logDb = bResponse.QueryData("logDb");
            var resultDb = bResponse.QueryData("resultDb");

            var iswin = logDb.QueryBoolean(DataKey.iswin);
            // The same request object is emptied and refilled for the battle-over report.
            request.Clear();
            request.Set("id", battleId);
            request.Set("win", iswin);
            request.Set("record", logDb);
            request.Set("licon", role.Figure.Icon);
            request.Set("lframe", role.Figure.Frame);
            request.Set("ricon", enemyTeam.QueryInt("Icon"));
            request.Set("rframe", enemyTeam.QueryInt("Frame"));
            response = await SendArea(IMSGID.G2AS_AREA_TRAIN_BATTLE_OVER, request);
            // If the area rejects the report, the attempt is not counted and no reward is given.
            if (!ErrType.IsSuccess(response)) { return response; }

            // A snatch attempt is used up only after the area accepts the result, whether the
            // battle was won or lost.
            train.SnatchTimes++;
            role.AddTaskRecord(GameConst.Train_Pk, 1);

            if (iswin)
            {
                // Win rewards are granted with silent set; on a signed win the area's answer also
                // starts training for the caller.
                TryBonusTrain(role, response, true);
                if (sign)
                {
                    TryStartTrain(train, response);
                    role.AddTaskRecord(GameConst.GoTrainHigh, 1);
                    role.AddThemeProg(ThemeConsts.LimitTime, 1);
                }
            }

            // p1 and p2 copy the area's "score" and "item" as returned, even when the battle was
            // lost.
            DData result = new DData(4);
            result.Set("resultDb", resultDb);
            result.Set("result", response.Query("result"));
            result.Set("p1", response.QueryInt("score"));
            result.Set("p2", response.QueryInt("item"));

            return result;
        }

        [CommandAttribute(MSGID.CMD_AREA_TRAIN_VIEW_CAMPS)]
        public async ETTask<DData> CMD_AREA_TRAIN_VIEW_CAMPS(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            return await SendArea(IMSGID.G2AS_AREA_TRAIN_VIEW_CAMPS, args);
        }

        /// <summary>
        /// Moves the role to another camp for a diamond fee, with at most GetMaxChangeCampNum
        /// moves.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_TRANSFER_CAMP)]
        public async ETTask<DData> CMD_AREA_TRAIN_TRANSFER_CAMP(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }

            int camp = args.QueryInt(GameConst.Camp);
            // Camp ids start at 1, and moving to the current camp is refused.
            if (camp <= 0 || camp == train.Camp)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            int times = train.CampTransferTimes;
            // With a GetMaxChangeCampNum of 2, CampTransferTimes 0 and 1 may move; the third
            // attempt fails with Tips_AreaTrain_1.
            if (times >= train.GetMaxChangeCampNum())
            {
                return ResponseUtil.CommonError(ErrType.Tips_AreaTrain_1);
            }

            // Diamonds are only checked here and are spent after the area accepts the move, so an
            // area error costs no diamonds.
            if (!role.CheckDiamond(CommonConfig.CastleTrainCampLocusDiamond))
            {
                return ResponseUtil.CommonError(ErrType.NotEnough_Diamond);
            }

            args.Set("me", role.ActorId);
            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_TRANSFER_CAMP, args);
            if (!ErrType.IsSuccess(response)) { return response; }

            role.UseDiamond(CommonConfig.CastleTrainCampLocusDiamond, RoleBonusLogConsts.CastleTrainCamp);

            // A move ends any current training and pays out whatever score and item the area
            // returned for it.
            train.Camp = camp;
            train.CampTransferTimes++;
            train.StopTrain();
            TryBonusTrain(role, response);

            return ResponseUtil.Success;
        }

        [CommandAttribute(MSGID.CMD_AREA_TRAIN_FIND_EMPTY)]
        public async ETTask<DData> CMD_AREA_TRAIN_FIND_EMPTY(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            // Only the caller's id is sent; the client args are not forwarded.
            return await SendArea(IMSGID.G2AS_AREA_TRAIN_FIND_EMPTY, new DData("me", role.ActorId));
        }

        [CommandAttribute(MSGID.CMD_AREA_TRAIN_FIND_ENEMY)]
        public async ETTask<DData> CMD_AREA_TRAIN_FIND_ENEMY(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            // As with the empty-seat search, only the caller's id goes to the area.
            return await SendArea(IMSGID.G2AS_AREA_TRAIN_FIND_ENEMY, new DData("me", role.ActorId));
        }

        /// <summary>
        /// Sends the caller's PvP power so the area can look for snatch targets; the client args
        /// are not forwarded.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_FIND_SNATCH)]
        public async ETTask<DData> CMD_AREA_TRAIN_FIND_SNATCH(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            DData request = new DData(2);
            request.Set("me", role.ActorId);
            request.Set("power", role.Figure.PvpPower);
            return await SendArea(IMSGID.G2AS_AREA_TRAIN_FIND_SNATCH, request);
        }

        /// <summary>
        /// Buys one extra snatch attempt with diamonds, up to GetBuyBattleNum purchases, on the
        /// gate alone without an area request.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_BUY_BATTLE_TIMES)]
        public async ETTask<DData> CMD_AREA_TRAIN_BUY_BATTLE_TIMES(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            var battleNum = train.GetBuyBattleNum();
            // With a GetBuyBattleNum of 3, ExtraSnatchTimes 0 to 2 may buy and the fourth purchase
            // is refused.
            if (train.ExtraSnatchTimes >= battleNum)
            {
                return ResponseUtil.CommonError(ErrType.Tips_AreaTrain_4);
            }
            var purchaseCost = train.GetBuyBattleDiamond();
            if (!role.CheckDiamond(purchaseCost))
            {
                return ResponseUtil.CommonError(ErrType.NotEnough_Diamond);
            }
            // Diamonds are spent and the count is raised together, after both checks pass.
            role.UseDiamond(purchaseCost, RoleBonusLogConsts.CastleTrainCamp);
            train.ExtraSnatchTimes++;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Low wheel draw: num must be GameConst.DrawOne or GameConst.DrawTen; any other value
        /// returns InvalidArgument before anything is spent.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_DRAW_LOW)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_LOW(Role role, DData args)
        {
            var num = args.QueryInt("num");
            switch (num)
            {
                case GameConst.DrawOne:
                case GameConst.DrawTen:
                    {
                        //扣掉装备
                        var cost = num * CatalogConsts.CastleTrainCampLow;
                        // Cost scales with num: for example, num 10 with a per-draw
                        // CastleTrainCampLow of 2 needs 20 of the score item. The whole cost is
                        // taken before any draw is made.
                        if (role.GetItemNum(CommonConfig.CastleTrainCampScore) < cost)
                        {
                            return ResponseUtil.CommonError(ErrType.NotEnough_Material);
                        }
                        role.CostItem(CommonConfig.CastleTrainCampScore, cost, RoleBonusLogConsts.CastleTrainCamp, true);
                        // LowScore rises by the number of draws and is what
                        // CMD_AREA_TRAIN_DRAW_LOW_BOX later compares with the box thresholds.
                        role.CastleTrainCampInfo.LowScore += num;

                        DrawInfo drawInfo = role.DrawInfo;
                        //读取奖励
                        var configs = CastleTrainCampDrawConfigCategory.Instance.GetConfig(true);

                        // prizeList is shared by all draws of this request and passed to each
                        // DrawHelper call.
                        List<int> prizeList = new List<int>(configs.Count);
                        var result = new int[num]; //连抽结果
                        for (int i = 0; i < num; ++i)
                        {
                            // Both counters go up before the index is chosen, so the first draw on
                            // a fresh record is made with total 1 and turn 1.
                            drawInfo.CastleTrainCampLowTotal++;
                            drawInfo.CastleTrainCampLowTurnDraw++;
                            //随机当前机率
                            var idx = DrawHelper.GetDynamicCastleTrainCampDrawIndex(configs, prizeList,
                            CastleTrainCampDrawConfigCategory.Instance.LowTotalWight,
                            drawInfo.CastleTrainCampLowTotal, drawInfo.CastleTrainCampLowPrizeNum, drawInfo.CastleTrainCampLowTurnDraw);

                            // A negative index is logged and skipped: the payment stays taken,
                            // that result slot keeps 0 and no bonus is given for that draw.
                            if (idx < 0)
                            {
                                role.LogError($"AreaTrain幸运转盘抽奖结果异常({drawInfo.CastleTrainCampLowTotal}/{drawInfo.CastleTrainCampLowPrizeNum}/{drawInfo.CastleTrainCampLowTurnDraw})");
                                continue;
                            }

                            result[i] = idx;

                            CastleTrainCampDrawConfig config = configs[idx];
                            BonusInfo bonus = config.GetFirstBonus();
                            role.GiveBonus(bonus, RoleBonusLogConsts.CastleTrainCamp, 1);

                            // A grand prize starts a new turn count. After the 21st grand prize
                            // the total and prize counters both return to 0, so between draws the
                            // prize count stays within 0 to 20.
                            if (config.IsGrandPrize)
                            {
                                drawInfo.CastleTrainCampLowTurnDraw = 0;
                                drawInfo.CastleTrainCampLowPrizeNum++;

                                if (drawInfo.CastleTrainCampLowPrizeNum > 20) //大奖
                                {
                                    drawInfo.CastleTrainCampLowTotal = 0;
                                    drawInfo.CastleTrainCampLowPrizeNum = 0;
                                }
                            }

                            if (config.IsBroadcast)
                            {
                                //发送喇叭，写入日志
                                string name = "[" + App.Name + "]" + role.Name; //为了显示服务器
                                // The horn carries the config Id and the bonus ClassId and Amount,
                                // and the log record sends the same values under "p14".
                                Api.Horn.SendArea(HornType.CastleTrainCampDrawLow, name, config.Id, bonus.ClassId, bonus.Amount);
                                Api.LogRecord.SendServer("p14", config.Id, name, bonus.ClassId, bonus.Amount);
                            }
                        }

                        // The client gets the config index of each draw, in draw order.
                        return new DData(DataKey.result, result);
                    }
            }
            return ResponseUtil.CommonError(ErrType.InvalidArgument);
        }

        /// <summary>
        /// High wheel draw: works like the low draw but spends CastleTrainCampItem at
        /// CatalogConsts.CastleTrainCampHight per draw, raises HightScore, uses the Hight counters
        /// and wheel, and logs broadcasts under "p15".
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_DRAW_HIGH)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_HIGH(Role role, DData args)
        {
            var num = args.QueryInt("num");
            switch (num)
            {
                case GameConst.DrawOne:
                case GameConst.DrawTen:
                    {
                        //扣掉装备
                        var cost = num * CatalogConsts.CastleTrainCampHight;
                        if (role.GetItemNum(CommonConfig.CastleTrainCampItem) < cost)
                        {
                            return ResponseUtil.CommonError(ErrType.NotEnough_Material);
                        }
                        role.CostItem(CommonConfig.CastleTrainCampItem, cost, RoleBonusLogConsts.CastleTrainCamp, true);
                        role.CastleTrainCampInfo.HightScore += num;

                        DrawInfo drawInfo = role.DrawInfo;
                        //读取奖励
                        var configs = CastleTrainCampDrawConfigCategory.Instance.GetConfig(false);

                        List<int> prizeList = new List<int>(configs.Count);
                        var result = new int[num]; //连抽结果
                        for (int i = 0; i < num; ++i)
                        {
                            drawInfo.CastleTrainCampHightTotal++;
                            drawInfo.CastleTrainCampHightTurnDraw++;
                            //随机当前机率
                            var idx = DrawHelper.GetDynamicCastleTrainCampDrawIndex(configs, prizeList,
                            CastleTrainCampDrawConfigCategory.Instance.HightTotalWight,
                            drawInfo.CastleTrainCampHightTotal, drawInfo.CastleTrainCampHightPrizeNum, drawInfo.CastleTrainCampHightTurnDraw);

                            if (idx < 0)
                            {
                                role.LogError($"AreaTrain超级转盘抽奖结果异常({drawInfo.CastleTrainCampHightTotal}/{drawInfo.CastleTrainCampHightPrizeNum}/{drawInfo.CastleTrainCampHightTurnDraw})");
                                continue;
                            }

                            result[i] = idx;

                            CastleTrainCampDrawConfig config = configs[idx];
                            BonusInfo bonus = config.GetFirstBonus();
                            role.GiveBonus(bonus, RoleBonusLogConsts.CastleTrainCamp, 1);

                            // Same reset rule as the low wheel: the 21st grand prize clears the
                            // Hight total and prize counters.
                            if (config.IsGrandPrize)
                            {
                                drawInfo.CastleTrainCampHightTurnDraw = 0;
                                drawInfo.CastleTrainCampHightPrizeNum++;

                                if (drawInfo.CastleTrainCampHightPrizeNum > 20) //大奖
                                {
                                    drawInfo.CastleTrainCampHightTotal = 0;
                                    drawInfo.CastleTrainCampHightPrizeNum = 0;
                                }
                            }

                            if (config.IsBroadcast)
                            {
                                //发送喇叭，写入日志
                                string name = "[" + App.Name + "]" + role.Name; //为了显示服务器
                                Api.Horn.SendArea(HornType.CastleTrainCampDrawHight, name, config.Id, bonus.ClassId, bonus.Amount);
                                Api.LogRecord.SendServer("p15", config.Id, name, bonus.ClassId, bonus.Amount);
                            }
                        }

                        return new DData(DataKey.result, result);
                    }
            }
            return ResponseUtil.CommonError(ErrType.InvalidArgument);
        }

        /// <summary>
        /// Claims each reached, unclaimed reward box of the current low storey. Claiming the
        /// storey's final box spends its score, moves to the next storey and clears the box flags.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_DRAW_LOW_BOX)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_LOW_BOX(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;

            var cost = 0;
            // The score is read once, so score spent on a finished storey does not change which
            // boxes are checked in this call.
            var ledgend = train.LowScore;
            var finish = false;
            // Configs for the current low storey; the true argument picks the low set here and
            // false picks the high set in the high box command.
            var configs = CastleTrainCampScoreConfigCategory.Instance.GetConfigs(train.LowStorey, true);
            foreach (var config in configs)
            {
                // Scanning stops at the first box whose Score is above the stored score, so boxes
                // listed after it are not looked at in this call.
                if (ledgend < config.Score)
                {
                    break;
                }
                // Flags keep a box from paying twice within one storey.
                if (!train.CheckLowBoxFlag(config.No))
                {
                    role.GiveBonus(config.GetFirstBonus(), RoleBonusLogConsts.CastleTrainCamp);
                    train.SetLowBoxFlag(config.No);
                    // Only a newly claimed final box ends the storey, and cost keeps that box's
                    // threshold.
                    if (config.IsFinal)
                    {
                        finish = true;
                        cost = config.Score;
                    }
                }
            }
            // Example: LowScore 160 with boxes at 50, 100 and a final at 150 pays all three,
            // leaves LowScore 10, raises LowStorey by one and clears the flags. With LowScore 120
            // only the 50 and 100 boxes pay, and the storey stays.
            if (finish)
            {
                train.LowScore -= cost;
                train.LowStorey += 1;
                train.ClearLowBoxFlag();
                var maxStorey = CastleTrainCampScoreConfigCategory.Instance.GetMaxStorey(true);
                // The storey is capped at GetMaxStorey; at the cap the same storey's boxes are
                // offered again once the flags are cleared.
                if (train.LowStorey > maxStorey)
                {
                    train.LowStorey = maxStorey;
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// High box claim follows the same rules as the low box, applied to HightScore, HightStorey
        /// and the high flags.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_DRAW_HIGH_BOX)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_HIGH_BOX(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;

            var cost = 0;
            var ledgend = train.HightScore;
            var finish = false;
            var configs = CastleTrainCampScoreConfigCategory.Instance.GetConfigs(train.HightStorey, false);
            foreach (var config in configs)
            {
                if (ledgend < config.Score)
                {
                    break;
                }
                if (!train.CheckHightBoxFlag(config.No))
                {
                    role.GiveBonus(config.GetFirstBonus(), RoleBonusLogConsts.CastleTrainCamp);
                    train.SetHightBoxFlag(config.No);
                    if (config.IsFinal)
                    {
                        finish = true;
                        cost = config.Score;
                    }
                }
            }
            if (finish)
            {
                train.HightScore -= cost;
                train.HightStorey += 1;
                train.ClearHightBoxFlag();
                var maxStorey = CastleTrainCampScoreConfigCategory.Instance.GetMaxStorey(false);
                if (train.HightStorey > maxStorey)
                {
                    train.HightStorey = maxStorey;
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Snatch attack on a robot target: the area settles it alone with no local battle check,
        /// and the attempt is counted and rewards applied once the area succeeds.
        /// </summary>
        [CommandAttribute(MSGID.CMD_AREA_TRAIN_ATK_ROBOT)]
        public async ETTask<DData> CMD_AREA_TRAIN_ATK_ROBOT(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError(ErrType.CastleTrainCamp_NoJoin);
            }
            var snatchUpperLimit = train.GetMaxSnatchTimes();
            if (train.SnatchTimes >= snatchUpperLimit)
            {
                return ResponseUtil.CommonError(ErrType.Battle_No_Times);
            }

            DData request = new DData(8);
            request.Set("target", args.QueryLong("target"));
            request.Set("room", args.QueryInt("room"));
            request.Set("no", args.QueryInt("no"));
            // The caller is sent as the UID of its ActorId under "guid", along with its name, VIP
            // state and power.
            request.Set("guid", role.ActorId.UID());
            request.Set("name", role.Name);
            request.Set("isVip", role.IsInFantasyCard());
            request.Set("power", role.Figure.PvpPower);
            var sing = args.QueryBoolean("sign");
            if (sing)
            {
                request.Set("sign", true);
                request.Set("add", train.GetVipAddition());
            }

            var response = await SendArea(IMSGID.G2AS_AREA_TRAIN_ATK_ROBOT, request);
            if (!ErrType.IsSuccess(response)) { return response; }

            train.SnatchTimes++;
            role.AddTaskRecord(GameConst.Train_Pk, 1);

            TryBonusTrain(role, response);

            // A signed attack that the area accepts also starts training from the area's response
            // fields.
            if (sing)
            {
                TryStartTrain(train, response);
                role.AddTaskRecord(GameConst.GoTrainHigh, 1);
            }

            // The client gets an empty result; rewards are applied on the gate only.
            DData result = new DData();

            return result;
        }
    }

    /// <summary>
    /// Push handler named "TrainBalanceResult" that settles a training session: it ends local
    /// training and mails the reported amounts as attachments.
    /// </summary>
    public class TrainBalanceResult : IPushHandler
    {
        public override string Name => "TrainBalanceResult";
        /// <summary>
        /// The mail title and both body texts are localized once, when the handler is created.
        /// </summary>
        private readonly string Mail_CastleTrainCampTitle = Mail.Localize("Mail_CastleTrainCampTitle");
        private readonly string Mail_CastleTrainCampSettleContent = Mail.Localize("Mail_CastleTrainCampSettleContent");
        private readonly string Mail_CastleTrainCampContent = Mail.Localize("Mail_CastleTrainCampContent");
        public override async ETTask Run(Role role, DData args)
        {
            // s is paid as CommonConfig.CastleTrainCampScore and f as
            // CommonConfig.CastleTrainCampItem, and each counts only when above 0.
            int s = args.QueryInt("s");
            int f = args.QueryInt("f");

            // Training is stopped even when nothing is paid out.
            role.CastleTrainCampInfo.StopTrain();

            DData[] bonus = null;
            // The attachment array holds only positive amounts: with s 30 and f 0 it has one score
            // entry, and with both positive it has two, score first.
            if (s > 0 && f > 0)
            {
                bonus = new DData[2];
                bonus[0] = BonusInfo.Export(CommonConfig.CastleTrainCampScore, s);
                bonus[1] = BonusInfo.Export(CommonConfig.CastleTrainCampItem, f);

                role.AddTaskRecord(GameConst.AddTrainCampIntegral, s);
                role.AddTaskRecord(GameConst.CostTrainCampMaterials_H, f);
            }
            else if (s > 0)
            {
                bonus = new DData[1];
                bonus[0] = BonusInfo.Export(CommonConfig.CastleTrainCampScore, s);

                role.AddTaskRecord(GameConst.AddTrainCampIntegral, s);
            }
            else if (f > 0)
            {
                bonus = new DData[1];
                bonus[0] = BonusInfo.Export(CommonConfig.CastleTrainCampItem, f);

                role.AddTaskRecord(GameConst.CostTrainCampMaterials_H, f);
            }

            // No mail is sent when both amounts are 0 or less. "b" true picks
            // Mail_CastleTrainCampContent, otherwise the settle text is used, and the mail takes
            // the pushed "time" as its send time.
            if (bonus != null)
            {
                string content = args.QueryBoolean("b") ? Mail_CastleTrainCampContent : Mail_CastleTrainCampSettleContent;
                MailComponentSystem.Post(Mail.Personal.Create(Mail_CastleTrainCampTitle, content).SetAttach(bonus, RoleBonusLogConsts.CastleTrainCamp)
                    .SetSendTime(args.QueryLong("time")), role.Guid);
            }
        }
    }
}
