/*
 * Keeps the set of loaded players in PlayerComponent.Players and runs work against them. Players
 * are loaded, then actions run inside Dispatch with begin and end hooks around them, and players
 * are recycled when they are disconnected and idle. Every recycle path that goes through Dispatch
 * uses only the actor id and looks the player up again inside the dispatched work. The actual
 * flush, removal and disposal happen in DoRecycle(Player, bool). The same class builds broadcast
 * and per-player messages and answers cross-server DData requests by unpacking their arguments
 * into these helpers. It also builds profile query results by type, and imports or exports role
 * data through local files or object storage over HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerComponentSystem
    {
        /// <summary>
        /// Shutdown step. It polls the UserData coroutine lock queue every 500 ms and starts the
        /// forced, flushing recycle of all players only once that queue is empty. This way saving
        /// does not begin while user work is still queued.
        /// </summary>
        public static async ETTask Unload(this PlayerComponent self)
        {
            Log.EventYellow($"等待用户队列全部处理完毕。");
            CoroutineLockQueueType queue = SingleEntity<CoroutineLockComponent>.Instance.Get(CoroutineLockType.UserData);
            // The wait has no upper bound. The method only moves on once Empty is true.
            while (!queue.Empty)
            {
                Log.EventYellow($"仍有{queue.Count}个用户队列等待处理。");
                await TimerComponent.Instance.WaitAsync(500);
            }
            Log.EventYellow($"用户队列已全部处理完毕。");
            await self.Recycle(true);
        }

        /// <summary>
        /// Looks the player up only after awaiting self.Task for this id's UID form. It returns
        /// null when Players has no entry after the wait.
        /// </summary>
        static async ETTask<Player> LoadPlayer(this PlayerComponent self, long actorId)
        {
            await self.Task.Wait(actorId.UID());
            if (self.Players.TryGetValue(actorId, out var exist))
            {
                return exist;
            }
            return null;
        }

        /// <summary>
        /// Loads role data from Database.Instance. The property pattern also matches null, so a
        /// missing role is logged and Players is left unchanged. Otherwise a Player is created with
        /// id guid.UID() and stored under its ActorId, overwriting any entry already there.
        /// </summary>
        static async ETTask LoadFromRedis(this PlayerComponent self, string guid)
        {
            if (await Database.Instance.LoadRoleDataAsync(guid) is not { } data)
            {
                Log.Warning($"角色{guid}数据不存在。");
                return;
            }
            Player player = ComponentFactory.CreateWithId<Player, DData>(guid.UID(), data);
            self.Players[player.ActorId] = player;
        }

        /// <summary>
        /// Begins the player's processing round before updating the role, so the role update runs
        /// after BeginProcess.
        /// </summary>
        static void OnBeginAction(Player player, bool isCmd)
        {
            player.BeginProcess();
            player.Role.Update();
        }

        /// <summary>
        /// Bag mail is flushed on both paths. For commands, FlushAsync exceptions reach the caller.
        /// For other actions, the role's end-of-process output is collected first, a flush failure
        /// is only logged, and the collected data is still sent.
        /// </summary>
        static async ETTask OnEndAction(Player player, bool isCmd)
        {
            Role role = player.Role;
            role.FlushBagMail();
            if (isCmd)
            {
                await role.FlushAsync();
            }
            else
            {
                // A fresh DData is passed to EndProcess, and that same object becomes the payload
                // sent after the flush.
                DData data = new DData();
                role.EndProcess(data);
                try
                {
                    await role.FlushAsync();
                }
                catch (Exception e)
                {
                    player.LogError($"FlushAsync fail when do action, with log: {e}");
                }
                // Runs even when the flush above threw, because the catch only logs.
                player.SendMessage(6, data);
            }
        }

        /// <summary>
        /// Gets or loads the player; returns false when none is found. The action then runs inside
        /// Dispatch between BeginAction and EndAction. A player who is not yet logged in first gets
        /// push processing and the EnterWorld event. The method returns true only if Dispatch
        /// completes without throwing. The outer finally always asks for a flushing recycle if the
        /// player is not connected.
        /// </summary>
        public static async ETTask<bool> LoginAndRun(this PlayerComponent self, long actorId, Func<Role, ETTask> action, string actionName)
        {
            Player player = await self.GetOrLoad(actorId);
            if (player == null)
            {
                return false;
            }
            try
            {
                await self.Dispatch(player, async (role) =>
                {
                    player.BeginAction();
                    try
                    {
                        // Pushes are processed before EnterWorld is published, and both happen
                        // before the caller's action, so the action sees a role that has entered
                        // the world.
                        if (!player.IsLogined)
                        {
                            await self.ProcessPush(role);
                            await AsyncEvent.EnterWorld.Publish(role);
                        }
                        await action(role);
                    }
                    finally
                    {
                        // EndAction is wrapped separately because an exception thrown from a
                        // finally block would replace the exception coming out of the action.
                        // Catching it here keeps the original error and only logs the end failure.
                        try
                        {
                            await player.EndAction();
                        }
                        catch (Exception e)
                        {
                            player.LogError($"LoginAndRun结束玩家操作失败，操作：{actionName}，异常：{e}");
                        }
                    }
                }, actionName);
                return true;
            }
            finally
            {
                // Runs on success and on failure alike. A player loaded only for this action, with
                // no connection, is scheduled for a flushing recycle.
                self.RecycleIfInactive(player, true);
            }
        }

        /// <summary>
        /// Converts the guid with UID() to the same actor id key the long overload uses.
        /// </summary>
        public static ETTask<bool> LoginAndRun(this PlayerComponent self, string guid, Func<Role, ETTask> action, string actionName)
        {
            return self.LoginAndRun(guid.UID(), action, actionName);
        }

        /// <summary>
        /// Casts the enum to int and forwards to the int-based ServerHorn overload.
        /// </summary>
        public static void ServerHorn(this PlayerComponent self, HornType type, Func<Player, bool> matchFunc, params object[] args)
        {
            self.ServerHorn((int)type, matchFunc, args);
        }

        public static void Confirm(this PlayerComponent self, int id, DData args, String content, params Object[] msgArgs)
        {
            // Confirm and Option build the same four fields and differ only in the message id
            // passed to Broadcast. No filter is given, so the message is not limited to matching
            // players.
            DData message = new DData(4);
            message.Set("id", id);
            message.Set("data", args);
            message.Set("content", content);
            message.Set("args", msgArgs);
            self.Broadcast(501, message);
        }

        public static void Option(this PlayerComponent self, int id, DData args, String content, params Object[] msgArgs)
        {
            DData message = new DData(4);
            message.Set("id", id);
            message.Set("data", args);
            message.Set("content", content);
            message.Set("args", msgArgs);
            self.Broadcast(502, message);
        }

        public static void Notice(this PlayerComponent self, String content, params Object[] msgArgs)
        {
            // Notice carries only the text and its format arguments.
            DData message = new DData(2);
            message.Set("content", content);
            message.Set("args", msgArgs);
            self.Broadcast(503, message);
        }

        /// <summary>
        /// Checks the connection now, then queues the recycle through Dispatch without awaiting it.
        /// Only the actor id is captured, so the queued work looks the player up again.
        /// </summary>
        internal static void RecycleIfInactive(this PlayerComponent self, Player player, bool flush)
        {
            if (!player.IsConnected)
            {
                long actorId = player.ActorId;
                self.Dispatch(actorId, () => DoRecycleInactive(self, actorId, flush), "RecycleIfInactive").Coroutine();
            }
        }

        /// <summary>
        /// Between scheduling and execution, the player may have been removed or may have
        /// reconnected. Both cases are checked again here, and either one leaves the player alone.
        /// </summary>
        static async ETTask DoRecycleInactive(this PlayerComponent self, long actorId, bool flush)
        {
            Player player = self.Get(actorId);
            if (player == null)
            {
                return;
            }
            if (!player.IsConnected)
            {
                await self.DoRecycle(player, flush);
            }
        }

        /// <summary>
        /// Recycles the player under this actor id through Dispatch, whatever its connection state.
        /// A missing player is a no-op.
        /// </summary>
        public static ETTask Recycle(this PlayerComponent self, long actorId, bool flush = true)
        {
            return self.Dispatch(actorId, () => DoRecycle(self, actorId, flush), "Recycle");
        }

        static async ETTask DoRecycle(this PlayerComponent self, long actorId, bool flush)
        {
            Player player = self.Get(actorId);
            if (player == null)
            {
                return;
            }
            await self.DoRecycle(player, flush);
        }

        /// <summary>
        /// Runs DoRecycle directly on the given player instead of queueing it through Dispatch.
        /// </summary>
        public static ETTask Recycle(this PlayerComponent self, Player player, bool flush = true)
        {
            return self.DoRecycle(player, flush);
        }

        /// <summary>
        /// A non-forced recycle pass started without awaiting. Only disconnected players whose
        /// heartbeat is older than RecyclePeriod are selected.
        /// </summary>
        static void Scan(this PlayerComponent self)
        {
            self.DoRecycle(false).Coroutine();
        }

        /// <summary>
        /// Repeats recycle passes until Players is empty. With force set, every player is selected
        /// in each pass.
        /// </summary>
        public static async ETTask Recycle(this PlayerComponent self, bool force)
        {
            Log.EventYellow("等待用户数据全部保存。");
            while (self.Players.Count > 0)
            {
                await self.DoRecycle(force);
            }
            Log.EventYellow("用户数据已全部保存完毕。");
        }

        /// <summary>
        /// GetAll gives a snapshot array, so removals made by the dispatched work do not disturb
        /// this loop. The time is read once, so every check in the pass uses the same now. Each
        /// selected player gets its own Dispatch task, and the pass awaits all of them together
        /// through MultiTask.
        /// </summary>
        static async ETTask DoRecycle(this PlayerComponent self, bool force)
        {
            Player[] players = self.GetAll();
            int now = DateMgr.Game.Now;
            using MultiTask task = MultiTask.Create();
            foreach (Player player in players)
            {
                if (self.CheckRecycle(player, now, force))
                {
                    long actorId = player.ActorId;
                    task.Add(self.Dispatch(actorId, () => self.DoRecycle(actorId, now, force), "DoRecycle"));
                }
            }
            await task.Run();
        }

        /// <summary>
        /// Force selects everyone. Otherwise connected players are kept, and a disconnected player
        /// is selected once LastHeartBeatTime + RecyclePeriod &lt;= now. For example, with a
        /// heartbeat at 1000 and a period of 300, now = 1299 keeps the player and now = 1300
        /// selects it.
        /// </summary>
        static bool CheckRecycle(this PlayerComponent self, Player player, long now, bool force)
        {
            if (force)
            {
                return true;
            }
            if (player.IsConnected)
            {
                return false;
            }
            if (player.LastHeartBeatTime + self.RecyclePeriod > now)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The check is repeated inside the dispatched work with the pass's original now, because
        /// the player may have reconnected or been removed since the scan. Data is always flushed
        /// on this path, including scan-triggered passes.
        /// </summary>
        static async ETTask DoRecycle(this PlayerComponent self, long actorId, long now, bool force)
        {
            Player player = self.Get(actorId);
            if (player == null)
            {
                return;
            }
            if (!self.CheckRecycle(player, now, force))
            {
                return;
            }
            await self.DoRecycle(player, true);
        }

        /// <summary>
        /// The flush comes before removal. If FlushAsync throws, Remove and Dispose are skipped and
        /// the player stays in Players.
        /// </summary>
        static async ETTask DoRecycle(this PlayerComponent self, Player player, bool flush)
        {
            if (flush)
            {
                await player.Role.FlushAsync();
            }
            self.Remove(player);
            player.Dispose();
        }

        /// <summary>
        /// May load the player. It returns null when the player cannot be found, otherwise the
        /// team's DB form.
        /// </summary>
        public static async ETTask<DData> GetPlayerTeam(this PlayerComponent self, long actorId, TeamType teamType)
        {
            if (await self.GetOrLoad(actorId) is not { } player)
            {
                return null;
            }
            return player.GetTeamDb(teamType);
        }

        /// <summary>
        /// Returns 0 when the player is missing or has no team of that type.
        /// </summary>
        public static async ETTask<long> GetPlayerTeamPower(this PlayerComponent self, long actorId, TeamType teamType)
        {
            if (await self.GetOrLoad(actorId) is not { } player)
            {
                return 0;
            }
            return player.GetTeam(teamType)?.Power ?? 0;
        }

        /// <summary>
        /// Same lookup as GetPlayerTeam, but returns the simplified team form.
        /// </summary>
        public static async ETTask<DData> GetPlayerSimpleTeam(this PlayerComponent self, long actorId, TeamType teamType)
        {
            if (await self.GetOrLoad(actorId) is not { } player)
            {
                return null;
            }
            return player.GetSimpleTeamDb(teamType);
        }

        /// <summary>
        /// Answers with the shared Data_Error response when the player cannot be loaded. Otherwise
        /// type selects which sections are written into result, and only type 0 awaits. A type
        /// outside 0 to 9 returns an empty DData.
        /// </summary>
        public static async ETTask<DData> QueryPlayerInfo(this PlayerComponent self, long actorId, int type)
        {
            if (await self.GetOrLoad(actorId) is not { } player)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            Role role = player.Role;
            DData result = new DData();
            switch (type)
            {
                case 0: await QueryProfile(role, result); break;
                case 1: QueryTeam(role, result); break;
                case 2: QueryCollection(role, result); break;
                case 3: QueryShape(role, result); break;
                case 4: QueryMainShape(role, result); break;
                case 5: QueryRelic(role, result); break;
                case 6: QueryZodiac(role, result); break;
                case 7: QueryLegion(role, result); break;
                case 8: QueryTeamPVP(role, result); break;
                case 9: QueryCompareTeam(role, result); break;
            }
            return result;
        }

        /// <summary>
        /// Reads Power rank records whose scores lie between start and end. A result that is not a
        /// non-empty RankRecord array gives an empty list. Records whose Guid equals exceptGuid are
        /// dropped. When count is positive, a random subset is picked by index; a count of zero or
        /// less returns every remaining record. For example, 10 records, 1 excluded and count 3
        /// asks SelectNFromM for 3 indexes out of 9.
        /// </summary>
        public static async ETTask<List<RankRecord>> QueryZonePlayersByPower(this PlayerComponent self, long start, long end, string exceptGuid = null, int count = 0)
        {
            var range = await Api.Rank.QueryByScoreAsync((int)RankType.Power, start, end);
            var records = new List<RankRecord>();
            if (range is RankRecord[] ens && ens.Length > 0)
            {
                foreach (RankRecord record in ens)
                {
                    if (record.Guid == exceptGuid)
                    {
                        continue;
                    }
                    records.Add(record);
                }
                if (count > 0 && records.Count > 0)
                {
                    // 随机
                    var result = new List<RankRecord>();
                    int min = Math.Min(records.Count, count);
                    var indexes = RandomX.I.SelectNFromM(records.Count, min);
                    for (int i = 0; i < indexes.Length; i++)
                    {
                        // Indexes outside the list and null entries are skipped, so the result can
                        // hold fewer than min records.
                        if (records.Count <= indexes[i])
                        {
                            continue;
                        }
                        var ju = records[indexes[i]];
                        if (ju == null)
                        {
                            continue;
                        }
                        result.Add(ju);
                    }
                    records = result;
                }
            }
            return records;
        }

        /// <summary>
        /// Requests at most one random record through the shared PlayerComponent instance, then
        /// picks randomly among whatever came back. It returns null when nothing matched.
        /// </summary>
        public static async ETTask<RankRecord> QueryZonePlayerByPower(this PlayerComponent self, long start, long end, string exceptGuid = null)
        {
            RankRecord playRecord = null;
            List<RankRecord> records = await QueryZonePlayersByPower(SingleComponent<PlayerComponent>.Instance, start, end, exceptGuid, 1);
            if (records.Count > 0)
            {
                int ind = RandomX.I.Next(records.Count);
                playRecord = records[ind];
            }
            return playRecord;
        }

        /// <summary>
        /// Fills the Basic section. Flag values and the retained figure fields go in first. The
        /// legion name and icon are added only when the role has a legion guid and the zone lookup
        /// returns a Legion. The tower level, ladder rank index, team and duel state follow.
        /// </summary>
        static async ETTask QueryProfile(Role role, DData result)
        {
            PlayerProfile profile = role.Profile;
            DData profileData = new DData();
            PlayerProfile.UnlockFlagValue.Dump(profile, 174, profileData);
            profileData.Set("figure", RetainFigureFromFigure(role.Figure.GetReadOnlyData()));
            if (!string.IsNullOrEmpty(role.Legion.Guid))
            {
                if (await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, role.Legion.Guid) is Legion legion)
                {
                    profileData.Set("legion", new DData("name", legion.Name, "icon", legion.Icon));
                }
            }
            profileData.Set("tower", profile.TowerLevel);
            profileData.Set("ladder", await Api.Rank.QueryIndexAsync((int)RankType.Ladder, role.Guid));
            DData profileTeam = new DData();
            // The slot flag values and the default team's show export are written into the same
            // DData, which is stored under team.
            PlayerProfile.SlotFlagValue.Dump(role.Profile, 10000, profileTeam);
            role.GetTeam(TeamType.Default).ExportForShow(profileTeam);
            profileData.Set("team", profileTeam);
            profileData.Set("state", profile.DuelState);
            result.Set("Basic", profileData);
        }

        static void QueryTeam(Role role, DData result)
        {
            // The team DB form is returned under Team, with the role name added.
            DData data = role.Player.GetTeamDb(TeamType.Default);
            data.Set("Name", role.Name);
            result.Set("Team", data);
        }

        static void QueryTeamPVP(Role role, DData result)
        {
            // The BowTournament team, plus a show block built the same way as the profile team.
            DData data = role.Player.GetTeamDb(TeamType.BowTournament);
            data.Set("Name", role.Name);
            DData show = new DData();
            PlayerProfile.SlotFlagValue.Dump(role.Profile, 10000, show);
            role.GetTeam(TeamType.BowTournament).ExportForShow(show);
            data.Set("show", show);
            result.Set("Team", data);
        }

        static void QueryCompareTeam(Role role, DData result)
        {
            // The compare form of the default team, named with the role name.
            DData data = role.Player.GetCompareTeamDb(TeamType.Default);
            data.Set("Name", role.Name);
            result.Set("Team", data);
        }

        /// <summary>
        /// Same shape as QueryTeam for any team type.
        /// </summary>
        static void QueryTeamByType(Role role, DData result, TeamType type)
        {
            DData data = role.Player.GetTeamDb(type);
            data.Set("Name", role.Name);
            result.Set("Team", data);
        }

        /// <summary>
        /// Only active collection entries are included, keyed by their Index. They sit alongside
        /// the collect value and the dumped global attribute records.
        /// </summary>
        static void QueryCollection(Role role, DData result)
        {
            DData data = new DData();
            foreach (CollectionEns ens in role.Collections.Values)
            {
                if (ens.IsActive)
                {
                    data.Set(ens.Index, ens.GetReadOnlyData());
                }
            }
            DData items = new DData();
            items.Set("collect", role.Profile.CollectValue);
            items.Set("datas", data);
            items.Set("attribs", role.DumpRecord(RecordType.GlobalAttr, 74, 1));
            result.Set("items", items);
        }

        /// <summary>
        /// Shape skills are listed only when the player's level for that skill is an int greater
        /// than zero. The skill id's UID form is used as the key.
        /// </summary>
        static void QueryShape(Role role, DData result)
        {
            DData shape = new DData();
            shape.Set("level", role.Level);
            shape.Set("aLevel", role.Profile.ArtisanLevel);
            shape.Set("shape", role.Figure.Shape);
            shape.Set("datas", role.ShapeContainer.GetReadOnlyData());
            DData skillLevel = new DData();
            foreach (int skillId in ShapesConfigCategory.Instance.Skills)
            {
                if (role.Player.GetShapeSkillLevel(skillId) is int skLevel && skLevel > 0)
                {
                    skillLevel.Add(skillId.UID(), skLevel);
                }
            }
            shape.Set("skills", skillLevel);
            result.Set("Shape", shape);
        }

        /// <summary>
        /// A figure shape of 0 falls back to id 100. The id is always reported. The data block
        /// appears only when the shape container holds that id.
        /// </summary>
        static void QueryMainShape(Role role, DData result)
        {
            DData main = new DData();
            int id = role.Figure.Shape;
            if (id == 0)
            {
                id = 100;
            }
            ShapeEns ens = role.ShapeContainer.Get(id);
            main.Set("id", id);
            if (ens != null)
            {
                DData data = new DData(ens.GetDData());
                // Skill levels come from skill slot 0, and non-positive skill ids in the slot list
                // are skipped.
                if (role.Player.GetSkillSlots(0) is List<int> sklist)
                {
                    DData skl = new DData();
                    foreach (int skill in sklist)
                    {
                        if (skill > 0)
                        {
                            skl.Set(skill.UID(), role.Player.GetShapeSkillLevel(skill));
                        }
                    }
                    data.Set("sklv", skl);
                }
                main.Set("data", data);
            }
            result.Set("MainShape", main);
        }

        static void QueryRelic(Role role, DData result)
        {
            DData relic = new DData();
            relic.Set("datas", role.Relics.GetReadOnlyData());
            result.Set("Relic", relic);
        }

        static void QueryZodiac(Role role, DData result)
        {
            // Writes the Zodiac read-only data as it is.
            result.Set("Zodiac", role.Zodiac.GetReadOnlyData());
        }

        /// <summary>
        /// Adds a legion block with the guid only when the role belongs to one. Otherwise result
        /// gets no legion key.
        /// </summary>
        static void QueryLegion(Role role, DData result)
        {
            if (!string.IsNullOrEmpty(role.Legion.Guid))
            {
                result.Set("legion", new DData("guid", role.Legion.Guid));
            }
        }

        /// <summary>
        /// These Send helpers reach only players already present in Players. They never load a
        /// player, and a missing player is silently skipped.
        /// </summary>
        public static void SendNotice(this PlayerComponent self, long actorId, String content, params Object[] msgArgs)
        {
            if (self.Players.TryGetValue(actorId, out Player player))
            {
                player.Notice(content, msgArgs);
            }
        }

        public static void SendConfirm(this PlayerComponent self, long actorId, String content, params Object[] msgArgs)
        {
            if (self.Players.TryGetValue(actorId, out Player player))
            {
                player.Confirm(content, msgArgs);
            }
        }

        public static void SendConfirm(this PlayerComponent self, long actorId, int id, DData args, String content, params Object[] msgArgs)
        {
            if (self.Players.TryGetValue(actorId, out Player player))
            {
                player.Confirm(id, args, content, msgArgs);
            }
        }

        public static void SendOption(this PlayerComponent self, long actorId, int id, DData args, String content, params Object[] msgArgs)
        {
            if (self.Players.TryGetValue(actorId, out Player player))
            {
                player.Option(id, args, content, msgArgs);
            }
        }

        /// <summary>
        /// The attribute key is checked against config before any load, so an unknown key returns 0
        /// without touching player data. A player who cannot be loaded also gives 0.
        /// </summary>
        public static async ETTask<int> GetPlayerAttrAsync(this PlayerComponent self, long actorId, int attrKey)
        {
            if (PlayerAttrConfigCategory.Instance.Get(attrKey) == null)
            {
                return 0;
            }
            if (await self.GetOrLoad(actorId) is not { } player)
            {
                return 0;
            }
            return player.ProfitData.GetValueAsInt(attrKey);
        }

        #region 跨域消息请求

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<DData> CMD_PLAYER_QUERY_INFO(this PlayerComponent self, Role role, DData args)
        {
            // Reads actorId and type from args and forwards them to Api.Player.GetRoleInfoAsync.
            return Api.Player.GetRoleInfoAsync(args.QueryLong("actorId"), args.QueryInt("type"));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<DData> CMD_G2G_QUERY_PALYER(this PlayerComponent self, DData args)
        {
            // The actor id arrives under the role key.
            return self.QueryPlayerInfo(args.QueryLong("role"), args.QueryInt("type"));
        }

        /// <summary>
        /// These MSG handlers do synchronous work and await a completed task only so that they fit
        /// the async handler signature.
        /// </summary>
        public static async ETTask MSG_G2G_PLAYER_PUSH(this PlayerComponent self, DData args)
        {
            self.Push(args.QueryString("role"), args.QueryString("type"), args.QueryData("args"));
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_ROLE_MESSAGE(this PlayerComponent self, DData args)
        {
            self.Send(args.QueryLong("role"), args.QueryUShort("id"), args.QueryData("data"));
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_ROLE_NOTICE(this PlayerComponent self, DData args)
        {
            self.SendNotice(args.QueryLong("role"), args.QueryString("content"), args.QueryArray<object>("list"));
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_ROLE_CONFIRM(this PlayerComponent self, DData args)
        {
            // An id of zero or less picks the plain confirm. A positive id sends the id and its
            // data as well.
            int id = args.QueryInt("id");
            if (id <= 0)
            {
                self.SendConfirm(args.QueryLong("role"), args.QueryString("content"), args.QueryArray<object>("list"));
            }
            else
            {
                self.SendConfirm(args.QueryLong("role"), id, args.QueryData("data"), args.QueryString("content"), args.QueryArray<object>("list"));
            }
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_ROLE_OPTION(this PlayerComponent self, DData args)
        {
            self.SendOption(args.QueryLong("role"), args.QueryInt("id"), args.QueryData("data"), args.QueryString("content"), args.QueryArray<object>("list"));
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_HORN_ROLE(this PlayerComponent self, DData args)
        {
            // The player is looked up without loading, and a missing player is ignored through the
            // null-conditional call.
            self.Get(args.QueryLong("role"))?.Horn(args.QueryInt("type"), args.QueryArray<object>("list"));
            await ETTask.CompletedTask;
        }

        public static async ETTask MSG_G2G_HORN_SERVER(this PlayerComponent self, DData args)
        {
            HornHelper.ServerHorn(args.QueryEnum<HornType>("type"), args.QueryArray<object>("list"));
            await ETTask.CompletedTask;
        }

        public static async ETTask<DData> CMD_G2G_ROLE_TEAM(this PlayerComponent self, DData args)
        {
            // The team can be null, and it is then wrapped as a null data value.
            var team = await self.GetPlayerTeam(args.QueryLong("role"), args.QueryEnum<TeamType>("type"));
            return new DData("data", team);
        }

        public static async ETTask<DData> CMD_G2G_ROLE_TEAM_POWER(this PlayerComponent self, DData args)
        {
            // Wraps GetPlayerTeamPower's value, which is 0 when the player or team is missing.
            var power = await self.GetPlayerTeamPower(args.QueryLong("role"), args.QueryEnum<TeamType>("type"));
            return new DData("power", power);
        }

        public static async ETTask<DData> CMD_G2G_ROLE_ATTRIB(this PlayerComponent self, DData args)
        {
            // Wraps the attribute value, which is 0 for an unknown key or a missing player.
            var value = await self.GetPlayerAttrAsync(args.QueryLong("role"), args.QueryInt("key"));
            return new DData("value", value);
        }

        #endregion

        #region 红包

        /// <summary>
        /// Each call stamps a freshly generated id and the current game time. The packet goes to
        /// Broadcast with a null filter.
        /// </summary>
        public static void ServerRedPacket(this PlayerComponent self, int type, DData args)
        {
            DData message = new DData(4);
            message.Set("type", type);
            message.Set("data", args);
            message.Set("id", IdGenerater.GenerateId());
            message.Set("time", DateMgr.Game.Now);
            self.ServerRedPacket(message, null);
        }

        /// <summary>
        /// Same packet layout, but matchFunc is passed on as the Broadcast filter.
        /// </summary>
        public static void ServerRedPacket(this PlayerComponent self, int type, Func<Player, bool> matchFunc, DData args)
        {
            DData message = new DData(4);
            message.Set("type", type);
            message.Set("data", args);
            message.Set("id", IdGenerater.GenerateId());
            message.Set("time", DateMgr.Game.Now);
            self.ServerRedPacket(message, matchFunc);
        }

        public static void ServerRedPacket(this PlayerComponent self, DData data, Func<Player, bool> matchFunc = null)
        {
            self.Broadcast(1200, data, matchFunc);
        }

        #endregion

        #region 养成

        /// <summary>
        /// 导入角色
        /// </summary>
        /// <param name="fileName">文件名</param>
        public static async ETTask<string> ImportRole(this PlayerComponent self, string guid, string fileName)
        {
            // Failures come back as message strings rather than exceptions. The target role is
            // kicked out, and that kickout is awaited before RoleSystem.ImportRole runs. A
            // non-null result from ImportRole is treated as the error text.
            var file = App.Options.GetRoleFile(fileName);
            if (!File.Exists(file))
            {
                return "Can't find local export file " + file;
            }
            Log.Info($"[ImportRole] 导入来源：本地文件({file})，目标角色({guid})");
            var text = await File.ReadAllTextAsync(file);
            var data = DData.RestoreJson(text);
            await LoginComponentSystem.Kickout(SingleComponent<LoginComponent>.Instance, guid.UID(), null, true);
            if (await RoleSystem.ImportRole(guid, data) is { } err)
            {
                return $"Fail import role data from LOCAL({file}) to role({guid}): {err}";
            }
            return $"Success import role data from LOCAL({file}) to role({guid})";
        }

        /// <summary>
        /// 导出角色
        /// </summary>
        public static async ETTask<string> ExportRole(this PlayerComponent self, string guid)
        {
            // The file name is the guid. Calling ImportRole with that guid as fileName passes the
            // same name to GetRoleFile.
            var data = await Database.Instance.LoadRoleDataAsync(guid);
            var file = App.Options.GetRoleFile(guid);
            await File.WriteAllTextAsync(file, Serializer.JsonText.SerializeWithSuffix(data));
            return "Success export role(" + guid + ") data to " + file;
        }

        public static async ETTask<string> ImportRoleCos(this PlayerComponent self, string guid, string fromGuid, string prompt = null)
        {
            // Allowed only in test mode. The source object is fromGuid plus .txt in the configured
            // folder, which is the naming ExportRoleCos uses. Exporting role A and then importing
            // with fromGuid A copies A's data into guid.
            if (!App.Options.IsTestMode)
            {
                return "This command is only allowed in test mode";
            }
            var fixedConfig = TencentCosHelper.GetRoleCosConfig();
            var folder = TencentCosHelper.ResolveFolderUrl(fixedConfig);
            if (string.IsNullOrWhiteSpace(folder))
            {
                return "cosFolder is empty and fixed COS config folder is not available";
            }
            var objectName = fromGuid + ".txt";
            var objectUrl = TencentCosHelper.BuildObjectUrl(folder, objectName);
            Log.Info($"[ImportRoleCos] 导入来源：COS({objectUrl})，目标角色({guid})");
            // The signature lifetime falls back to 600 seconds when the config or its
            // SignExpireSeconds is null.
            var authorization = TencentCosHelper.BuildAuthorization(
                HttpMethod.Get.Method,
                objectUrl,
                fixedConfig?.SecretId,
                fixedConfig?.SecretKey,
                fixedConfig?.SignExpireSeconds ?? 600);
            string text;
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, objectUrl);
                if (!string.IsNullOrWhiteSpace(authorization))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                }
                if (!string.IsNullOrWhiteSpace(fixedConfig?.SessionToken))
                {
                    request.Headers.TryAddWithoutValidation("x-cos-security-token", fixedConfig.SessionToken);
                }
                using HttpResponseMessage response = await HttpH.Client.SendAsync(request);
                // A non-success status returns the status code, reason and response body. Any
                // exception during the request returns its message instead of propagating.
                if (!response.IsSuccessStatusCode)
                {
                    var error = await response.Content.ReadAsStringAsync();
                    return $"Fail download role data from COS: {(int)response.StatusCode} {response.ReasonPhrase} {error}";
                }
                text = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                return "Fail download role data from COS: " + ex.Message;
            }
            // Empty bodies and JSON that fails to parse are both rejected before any kickout, so
            // the live role is only disturbed once usable data is in hand.
            if (string.IsNullOrWhiteSpace(text))
            {
                return "COS object is empty: " + objectUrl;
            }
            var data = DData.RestoreJson(text);
            if (data == null)
            {
                return "Fail parse role data json from COS object: " + objectUrl;
            }
            await LoginComponentSystem.Kickout(SingleComponent<LoginComponent>.Instance, guid.UID(), prompt, true);
            if (await RoleSystem.ImportRole(guid, data) is { } err)
            {
                return $"Fail import role data from COS({objectUrl}) to role({guid}): {err}";
            }
            return $"Success import role data from COS({objectUrl}) to role({guid})";
        }

        /// <summary>
        /// Unlike the import, no test-mode check is made here. Missing role data is reported before
        /// any request is built.
        /// </summary>
        public static async ETTask<string> ExportRoleCos(this PlayerComponent self, string guid)
        {
            var fixedConfig = TencentCosHelper.GetRoleCosConfig();
            var targetFolder = TencentCosHelper.ResolveFolderUrl(fixedConfig);
            if (string.IsNullOrWhiteSpace(targetFolder))
            {
                return "cosFolder is empty and fixed COS config folder is not available";
            }
            var data = await Database.Instance.LoadRoleDataAsync(guid);
            if (data == null)
            {
                return "Can't find role data of " + guid;
            }
            var objectName = guid + ".txt";
            // Leading slashes are stripped so the object name joins the folder URL as a single
            // path segment.
            var normalizedObjectName = objectName.TrimStart('/');
            var objectUrl = TencentCosHelper.BuildObjectUrl(targetFolder, normalizedObjectName);
            var content = Serializer.JsonText.SerializeWithSuffix(data);
            var authorization = TencentCosHelper.BuildAuthorizationDebug(
                HttpMethod.Put.Method,
                objectUrl,
                fixedConfig?.SecretId,
                fixedConfig?.SecretKey,
                fixedConfig?.SignExpireSeconds ?? 600,
                out string authDebugHttpTime,
                out string authDebugString,
                out string authDebugSignTime,
                out string authDebugSignature);
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, objectUrl)
                {
                    Content = new StringContent(content, Encoding.UTF8, "application/json"),
                };
                if (!string.IsNullOrWhiteSpace(authorization))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                }
                if (!string.IsNullOrWhiteSpace(fixedConfig?.SessionToken))
                {
                    request.Headers.TryAddWithoutValidation("x-cos-security-token", fixedConfig.SessionToken);
                }
                using HttpResponseMessage response = await HttpH.Client.SendAsync(request);
                // The PUT sends the serialized role as UTF-8 JSON. A non-success status or an
                // exception returns a failure message instead of throwing.
                if (!response.IsSuccessStatusCode)
                {
                    var error = await response.Content.ReadAsStringAsync();
                    return $"Fail export role({guid}) to COS: {(int)response.StatusCode} {response.ReasonPhrase} {error}";
                }
                return "Success export role(" + guid + ") data to COS: " + objectUrl;
            }
            catch (Exception ex)
            {
                return "Fail export role(" + guid + ") to COS: " + ex.Message;
            }
        }

        #endregion

        /// <summary>
        /// Copies a fixed list of figure keys into a new DData, so the profile carries those fields
        /// instead of the whole figure.
        /// </summary>
        internal static DData RetainFigureFromFigure(DData figure)
        {
            DData retain = new DData(9);
            retain.Set("n", figure.Query("n"));
            retain.Set("lv", figure.Query("lv"));
            retain.Set("mpw", figure.Query("mpw"));
            retain.Set("ic", figure.Query("ic"));
            retain.Set("hf", figure.Query("hf"));
            retain.Set("lont", figure.Query("lont"));
            retain.Set("loft", figure.Query("loft"));
            retain.Set("dist", figure.Query("dist"));
            retain.Set("tl", figure.Query("tl"));
            retain.Set("tlv", figure.Query("tlv"));
            return retain;
        }
    }
}
