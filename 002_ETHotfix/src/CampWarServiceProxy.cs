/*
 * Forwards the role-facing commands of the camp war play to a remote area service and handles that
 * service's server pushes on this gateway. Nearly every command first checks its arguments and the
 * role's local state, then sends through SendCampWar, which adds the role's actor id. On success
 * it applies local side effects such as diamonds, items, honor, counters or subscriptions.
 * Diamonds and quick-march items are taken before the remote call and given back when the call
 * reports failure. The shared CampWarService in self holds the timed map and auction subscriber
 * lists that the push handlers read. Server pushes turn into mails, chat-box messages or client
 * pushes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.AreaSB, PlayServiceType.CAMPWAR)]
    public class CampWarServiceProxy : GamePlayServiceProxy
    {
        /// <summary>
        /// Command attribute for this proxy. It passes the fixed value 9720 with each message id to
        /// the base role-command attribute.
        /// </summary>
        protected class CommandAttribute : APlayServiceProxy.RoleCommandAttribute
        {
            public CommandAttribute(ushort msgId) : base(9720, msgId)
            {
            }
        }
        /// <summary>
        /// Seconds passed as the timeout each time a role is registered as an auction subscriber.
        /// </summary>
        private const int AuctionSubscriberTimeoutSeconds = 15;

        /// <summary>
        /// Each mail title is localized once, when the type is initialized. The matching const
        /// holds the key, and nameof makes that key equal to the const's own name.
        /// </summary>
        private static readonly string AuctionWinMailTitle = Mail.Localize(nameof(Mail_CampWarAuctionWinTitle));
        private const string Mail_CampWarAuctionWinTitle = nameof(Mail_CampWarAuctionWinTitle);
        /// <summary>
        /// Content keys are passed to Mail.Localize together with format arguments each time a mail
        /// is built.
        /// </summary>
        private const string Mail_CampWarAuctionWinContent = nameof(Mail_CampWarAuctionWinContent);
        private static readonly string AuctionRefundMailTitle = Mail.Localize(nameof(Mail_CampWarAuctionRefundTitle));
        private const string Mail_CampWarAuctionRefundTitle = nameof(Mail_CampWarAuctionRefundTitle);
        private const string Mail_CampWarAuctionRefundContent = nameof(Mail_CampWarAuctionRefundContent);
        private static readonly string AuctionDividendMailTitle = Mail.Localize(nameof(Mail_CampWarAuctionDividendTitle));
        private const string Mail_CampWarAuctionDividendTitle = nameof(Mail_CampWarAuctionDividendTitle);
        private const string Mail_CampWarAuctionDividendContent = nameof(Mail_CampWarAuctionDividendContent);
        /// <summary>
        /// Passed as a format argument to the win-mail content: the faction key when AuctionType is
        /// 1, otherwise the world key.
        /// </summary>
        private const string Auction_FactionName = nameof(Auction_FactionName);
        private const string Auction_WorldName = nameof(Auction_WorldName);

        private static readonly string FactionRankRewardMailTitle = Mail.Localize(nameof(Mail_CampWarFactionRankRewardTitle));
        private const string Mail_CampWarFactionRankRewardTitle = nameof(Mail_CampWarFactionRankRewardTitle);
        private const string Mail_CampWarFactionRankRewardContent = nameof(Mail_CampWarFactionRankRewardContent);
        private static readonly string PostRankRewardMailTitle = Mail.Localize(nameof(Mail_CampWarPostRankRewardTitle));
        private const string Mail_CampWarPostRankRewardTitle = nameof(Mail_CampWarPostRankRewardTitle);
        private const string Mail_CampWarLeaderRankRewardContent = nameof(Mail_CampWarLeaderRankRewardContent);
        private const string Mail_CampWarDeputyRankRewardContent = nameof(Mail_CampWarDeputyRankRewardContent);

        /// <summary>
        /// Seconds passed as the timeout when RegisterMapSubscriber refreshes a role's map
        /// subscription.
        /// </summary>
        private const int MapSubscriberTimeoutSeconds = 30;

        /// <summary>
        /// Static delegates, so each Broadcast call reuses the same selector instance. The int or
        /// long argument of Broadcast is handed on to the selector.
        /// </summary>
        private static readonly Func<Player, int, bool> FactionPushSelector = MatchFactionPushTarget;
        private static readonly Func<Player, long, bool> EntryNoticePushSelector = MatchEntryNoticePushTarget;

        /// <summary>
        /// Shared service state for this proxy's Id. It is created or fetched in OnInitialized and
        /// must be set before any command or push runs.
        /// </summary>
        protected CampWarService self;
        #region 拍卖

        /// <summary>
        /// Returns the remote auction view. Only when that succeeds is the role registered, or its
        /// registration renewed, as an auction subscriber, so failed queries do not start pushes.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_AUCTION)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_AUCTION(Role role, DData args)
        {
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_AUCTION, args);
            if (ErrType.IsSuccess(response))
            {
                self.RegisterAuctionSubscriber(role.Guid, DateMgr.Game.Now, AuctionSubscriberTimeoutSeconds);
            }
            return response;
        }

        /// <summary>
        /// Renews the role's auction subscription without a remote call and always succeeds.
        /// Clients call it to stay inside the timeout window.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_SUBSCRIBE_AUCTION)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SUBSCRIBE_AUCTION(Role role, DData args)
        {
            self.RegisterAuctionSubscriber(role.Guid, DateMgr.Game.Now, AuctionSubscriberTimeoutSeconds);
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Places a bid. The full amount is taken locally before the remote commit and returned
        /// only on a clear failure.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_AUCTION_BID)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_AUCTION_BID(Role role, DData args)
        {
            var lot = args.QueryInt("lot", 0);
            var version = args.QueryInt("version", 0);
            var amount = args.QueryInt("amount", 0);
            // A missing lot, version or amount reads as 0, so any absent or non-positive field is
            // rejected here before any diamonds move.
            if (lot <= 0 || version <= 0 || amount <= 0)
            {
                return ResponseUtil.CommonError("CampWar_AuctionLotInvalid");
            }

            if (!role.CheckDiamond(amount))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }

            // 先确定性扣款，避免微服务抢拍后本服才发现钻石不足。
            // 本服必须先确认玩家钻石足够（上面 CheckDiamond 已校验），否则本地扣款会把钻石扣成负数。
            role.UseDiamond(amount, "纷争拍卖竞价");
            // 微服务不感知玩家显示名，出价记录里的昵称由网关注入。
            args.Set("name", role.Name);
            // The args already hold lot, version, amount and the injected name. SendCampWar adds
            // "me" before it forwards them.
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_AUCTION_COMMIT_BID, args);
            // 竞价失败时返还扣款；Server_Error 结果未知，不自动返还，避免重复返还
            if (!ErrType.IsSuccess(response) && ErrType.GetErrorDesc(response) != "Server_Error")
            {
                // For example, with a 500 bid that the service rejects, 500 is added back. If the
                // reply is Server_Error, nothing is added back.
                role.AddDiamond(amount, "纷争拍卖竞价返还");
            }
            return response;
        }

        /// <summary>
        /// Passed straight through to the service. Watch state is kept remotely, not on the role.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_SET_AUCTION_WATCH)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SET_AUCTION_WATCH(Role role, DData args)
        {
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_SET_AUCTION_WATCH, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_AUCTION_RECORDS)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_AUCTION_RECORDS(Role role, DData args)
        {
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_AUCTION_RECORDS, args);
            return response;
        }

        /// <summary>
        /// The service decides the refund. The amount in its reply, 0 if absent, is then credited
        /// as diamonds on success only.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_CLAIM_AUCTION_REFUND)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_CLAIM_AUCTION_REFUND(Role role, DData args)
        {
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_CLAIM_AUCTION_REFUND, args);
            if (ErrType.IsSuccess(response))
            {
                role.AddDiamond(response.QueryLong("amount", 0L), "纷争拍卖退款领取");
            }
            return response;
        }

        /// <summary>
        /// Pays the auction dividend at most once per role. A local flag blocks repeat requests
        /// before any remote call is made.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_CLAIM_AUCTION_DIVIDEND)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_CLAIM_AUCTION_DIVIDEND(Role role, DData args)
        {
            if (role.CampWarInfo.AuctionDividendClaimed)
            {
                return ResponseUtil.CommonError("CampWar_AuctionNoDividend");
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_CLAIM_AUCTION_DIVIDEND, args);
            if (ErrType.IsSuccess(response))
            {
                role.AddDiamond(response.QueryLong("amount", 0L), "纷争拍卖分红");
                // The flag is set only after a successful reply, so a failed claim can be retried.
                role.CampWarInfo.AuctionDividendClaimed = true;
            }
            return response;
        }

        /// <summary>
        /// Receives settled auction assets from the service. Each list entry becomes one personal
        /// mail, and dividend entries also push a notice carrying the version.
        /// </summary>
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_AUCTION_DELIVERY)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_AUCTION_DELIVERY(DData args)
        {
            await ETTask.CompletedTask;
            var version = args.QueryLong("version", 0L);
            // An empty or missing list sends nothing and still answers success.
            foreach (var data in args.QueryList<CampWarAuctionDeliveryData>("list", false))
            {
                SendAuctionDeliveryMail(data, version);
                if (data.Type == (int)CampWarAuctionAssetType.Dividend)
                {
                    SingleComponent<PlayerComponent>.Instance.Push(data.Guid, "CampWarAuctionDividend", new DData("version", version));
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Builds and posts one mail by asset type. A won lot attaches its item and count. Refunds
        /// and dividends attach diamonds through SetDiamondAttachments. Each mail takes its send
        /// time from the delivery entry, and an unknown type is only logged.
        /// </summary>
        private static void SendAuctionDeliveryMail(CampWarAuctionDeliveryData data, long version)
        {
            switch ((CampWarAuctionAssetType)data.Type)
            {
                case CampWarAuctionAssetType.Lot:
                    var lotAreaName = data.AuctionType == 1 ? Auction_FactionName : Auction_WorldName;
                    MailComponentSystem.Post(
                        Mail.Personal.Create(AuctionWinMailTitle, Mail.Localize(Mail_CampWarAuctionWinContent, lotAreaName, data.Price))
                            .SetAttach(BonusInfo.Build(data.ItemId, data.ItemNum), "纷争拍卖成交", true)
                            .SetSendTime(data.Time), data.Guid);
                    break;
                case CampWarAuctionAssetType.Refund:
                    MailComponentSystem.Post(
                        SetDiamondAttachments(
                            Mail.Personal.Create(AuctionRefundMailTitle, Mail.Localize(Mail_CampWarAuctionRefundContent, data.Amount)),
                            data.Amount, "纷争拍卖补偿").SetSendTime(data.Time), data.Guid);
                    break;
                case CampWarAuctionAssetType.Dividend:
                    MailComponentSystem.Post(
                        SetDiamondAttachments(
                            Mail.Personal.Create(AuctionDividendMailTitle, Mail.Localize(Mail_CampWarAuctionDividendContent, data.Amount)),
                            data.Amount, "纷争拍卖分红").SetSendTime(data.Time), data.Guid);
                    break;
                default:
                    Log.Error($"余烬纷争拍卖交付类型非法，玩家:{data.Guid}，type:{data.Type}，season:{version}");
                    break;
            }
        }

        /// <summary>
        /// Attaches amount as item 1002. A single attachment is used when the amount fits in int;
        /// otherwise it is split into int-sized parts. For example, 5,000,000,000 becomes
        /// 2,147,483,647 + 2,147,483,647 + 705,032,706.
        /// </summary>
        private static Mail.Personal SetDiamondAttachments(Mail.Personal mail, long amount, string logFrom)
        {
            // This branch also covers zero and negative amounts, which are attached as a single
            // cast value.
            if (amount <= int.MaxValue)
            {
                return mail.SetAttach(BonusInfo.Build(1002, (int)amount), logFrom, true);
            }
            var attachments = new List<BonusInfo>();
            // Each pass takes at most int.MaxValue, so the loop ends once amount has been reduced
            // to 0.
            while (amount > 0L)
            {
                var part = (int)Math.Min(amount, int.MaxValue);
                attachments.Add(BonusInfo.Build(1002, part));
                amount -= part;
            }
            return mail.SetAttach(attachments, logFrom, true);
        }

        /// <summary>
        /// Routes auction pushes. A price notice goes to one player by guid. Any other type is
        /// packed once and sent to each active auction subscriber who is online.
        /// </summary>
        private void HandleAuctionPush(DData args)
        {
            var type = args.QueryInt("type", 0);
            var now = DateMgr.Game.Now;
            if (type == (int)CampWarLogicStatus.PriceNotify)
            {
                var guid = args.QueryString("guid", null);
                // The guid is only routing data, so it is stripped before the args are forwarded
                // to the client.
                args.Remove("guid");
                SingleComponent<PlayerComponent>.Instance.Send(guid, MSGID.MSG_PUSH_AREA_CAMPWAR_CHANGED, args);
                return;
            }
            var subscribers = self.GetActiveAuctionSubscribers(now);
            if (subscribers.Count == 0)
            {
                return;
            }
            var dispatch = args.Query<CampWarAuctionLotDispatchData>("payload");
            // The packet is serialized once, outside the loop, and the same bytes are reused for
            // every recipient.
            var packed = new DData("type", type, "payload", dispatch.Lot).ToProtoBytes();
            var playerComponent = SingleComponent<PlayerComponent>.Instance;
            var factionId = dispatch.FactionId;
            foreach (var guid in subscribers)
            {
                var player = playerComponent.Get(guid);
                if (player == null)
                {
                    continue;
                }
                // A factionId of 0 or below means no filter. A positive id limits the lot push to
                // subscribers of that faction.
                if (factionId > 0 && player.Role.CampWarInfo.FactionId != factionId)
                {
                    continue;
                }
                player.Role.SendMessage(MSGID.MSG_PUSH_AREA_CAMPWAR_CHANGED, packed);
            }
        }
        #endregion
        /// <summary>
        /// Exposes the shared service as the play-service provider.
        /// </summary>
        public override IPlayService Provider => self;

        /// <summary>
        /// Binds self to the service registered under this proxy's Id, creating it if needed.
        /// </summary>
        protected override void OnInitialized()
        {
            self = PlayServiceSystem.GetOrNewService<CampWarService>(SingleComponent<PlayServiceComponent>.Instance, Id);
        }

        /// <summary>
        /// Unload and reset both drop the in-memory map and auction subscriber state. Nothing is
        /// sent to the remote service.
        /// </summary>
        public override async ETTask UnloadAsync()
        {
            self.ClearMapRuntime();
            self.ClearAuctionRuntime();
            await ETTask.CompletedTask;
        }

        public override async ETTask ResetAsync()
        {
            self.ClearMapRuntime();
            self.ClearAuctionRuntime();
            await ETTask.CompletedTask;
        }
        /// <summary>
        /// Writes the role's actor id into args as "me" and returns the same object. The caller's
        /// args are changed in place.
        /// </summary>
        private DData BuildRoleArgs(Role role, DData args)
        {
            args.Set("me", role.ActorId);
            return args;
        }

        /// <summary>
        /// Adds the role's display profile and the distribution id to the join request. The remote
        /// service gets these fields only through this request.
        /// </summary>
        private DData BuildJoinArgs(Role role, DData args)
        {
            var request = BuildRoleArgs(role, args);
            request.Set("dist", App.DistId);
            request.Set("name", role.Name);
            request.Set("level", role.Level);
            request.Set("icon", role.Icon);
            request.Set("frame", role.Frame);
            request.Set("power", role.MaxPower);
            return request;
        }

        /// <summary>
        /// Ignores zero or negative honor. Otherwise it grants the honor item and adds the same
        /// amount to the season HonorGained counter. magicType defaults to 1, and income claims
        /// pass 0.
        /// </summary>
        private void AddRoleHonor(Role role, int honor, int magicType = 1)
        {
            if (honor <= 0)
            {
                return;
            }
            role.AddItem((int)AreaCampWarClass.Honor, honor, "余烬纷争", magicType: magicType);
            role.CampWarInfo.HonorGained += honor;
        }

        /// <summary>
        /// Returns null on a failed reply. On success it reads the "stat" result and updates the
        /// token, attack, occupation and honor counters from it.
        /// </summary>
        private CampWarAttackResultData ApplyAttackResult(Role role, DData response)
        {
            if (!ErrType.IsSuccess(response))
            {
                return null;
            }
            var result = response.Query<CampWarAttackResultData>("stat");
            role.CampWarInfo.AttackTokenUsed += result.AttackTokenCost;
            role.CampWarInfo.AttackTimes++;
            role.CampWarInfo.OccupyCityCount += result.IsOccupied ? 1 : 0;
            AddRoleHonor(role, result.Honor);
            return result;
        }

        /// <summary>
        /// The single path for role-scoped requests, so each one carries "me".
        /// </summary>
        private async ETTask<DData> SendCampWar(Role role, ushort msgId, DData args)
        {
            return await SendArea(msgId, BuildRoleArgs(role, args));
        }

        /// <summary>
        /// Sends the chat to the service without waiting for a reply. The service's answer comes
        /// back through AS2G_AREA_CAMPWAR_CHAT.
        /// </summary>
        public void PostFactionChat(int factionId, Chat chat)
        {
            PostArea(IMSGID.G2AS_AREA_CAMPWAR_CHAT, new DData("faction", factionId, "c", chat));
        }

        /// <summary>
        /// Accepts only positive amounts of the two action-token classes. It grants the reward
        /// locally first, then tells the service in the background.
        /// </summary>
        public void AddToken(Role role, int classId, int amount, string logFrom, int magicType)
        {
            if (amount <= 0 || classId != (int)AreaCampWarClass.ActionTokenNormal && classId != (int)AreaCampWarClass.ActionTokenMagic)
            {
                return;
            }

            role.AddReward(classId, amount, magicType: magicType);
            // Coroutine() runs the call without awaiting it, so the caller never sees the remote
            // result. A failure there is only logged.
            AddTokenAsync(role.ActorId, role.Guid, classId, amount, logFrom).Coroutine();
        }

        private async ETVoid AddTokenAsync(long actorId, string guid, int classId, int amount, string logFrom)
        {
            var response = await SendArea(IMSGID.G2AS_AREA_CAMPWAR_ADD_TOKEN, new DData("me", actorId, "item", classId, "amount", amount));
            if (!ErrType.IsSuccess(response))
            {
                Log.Error($"余烬纷争购买行动资源发放失败，玩家:{guid}，item:{classId}，amount:{amount}，from:{logFrom}，result:{response}");
            }
        }
        #region Entry
        /// <summary>
        /// Passed straight through. There is no assignment check, so roles that have not joined can
        /// query the entry.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_ENTRY)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_ENTRY(Role role, DData args)
        {
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_ENTRY, args);
            return response;
        }
        #endregion

        /// <summary>
        /// Adds the role to the map subscriber list, or renews it, for MapSubscriberTimeoutSeconds
        /// from now. Map and tick pushes go only to these roles.
        /// </summary>
        private void RefreshMapSubscription(Role role)
        {
            self.RegisterMapSubscriber(role.Guid, DateMgr.Game.Now, MapSubscriberTimeoutSeconds);
        }

        private static bool MatchFactionPushTarget(Player player, int factionId)
        {
            return player.Role.CampWarInfo.FactionId == factionId;
        }

        /// <summary>
        /// A version of 0 matches any player who has a camp war theme. Any other version matches
        /// only when the theme's StartTime equals it and the theme is opening.
        /// </summary>
        private static bool MatchEntryNoticePushTarget(Player player, long version)
        {
            var theme = player.Role.GetThemeCampWar();
            return theme != null
                && (version == 0 || theme.StartTime == version && theme.IsOpening());
        }

        /// <summary>
        /// Sends the args unchanged to players whose CampWarInfo.FactionId equals the pushed
        /// "factionId". A missing id reads as 0.
        /// </summary>
        private static void SendFactionPush(DData args)
        {
            var factionId = args.QueryInt("factionId", 0);
            SingleComponent<PlayerComponent>.Instance.Broadcast(MSGID.MSG_PUSH_AREA_CAMPWAR_CHANGED, args, factionId, FactionPushSelector);
        }
        #region Camp

        /// <summary>
        /// The client join path always enforces the recent-activity requirement.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_JOIN)]
        public ETTask<DData> CMD_AREA_CAMPWAR_JOIN(Role role, DData args)
        {
            return JoinAsync(role, args, true);
        }

        /// <summary>
        /// Joins the current season. checkActive false skips the 7-day activity check. Local season
        /// data is replaced only after the service returns a positive version.
        /// </summary>
        internal async ETTask<DData> JoinAsync(Role role, DData args, bool checkActive)
        {
            if (role.CampWarInfo.IsJoin())
            {
                return ResponseUtil.CommonError("CampWar_AlreadyJoined");
            }
            var requiredActive = AreaCampWarConfig.JoinRecentActiveMin;
            if (checkActive && role.Profile.GetRecent7DaysActive() < requiredActive)
            {
                return ResponseUtil.CommonError("CampWar_JoinActiveInsufficient", requiredActive.ToString());
            }

            var response = await SendArea(IMSGID.G2AS_AREA_CAMPWAR_JOIN, BuildJoinArgs(role, args));
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }
            var version = response.QueryLong("version", 0L);
            // A success reply without a positive version is still treated as not open, and role
            // state is left unchanged.
            if (version <= 0L)
            {
                return ResponseUtil.CommonError("CampWar_NotOpen");
            }
            // Season data is reset first and the new version written after it. Then the camp war
            // unlock is applied.
            role.CampWarInfo.ClearSeasonData();
            role.CampWarInfo.Version = version;
            role.DoUnlock(UnlockType.CampWar);
            return response;
        }
        #endregion

        #region Election

        /// <summary>
        /// Returns an error response when the role has no assignment and null when it may go on.
        /// Callers chain it with ?? so the first non-null error is returned.
        /// </summary>
        private static DData CheckAssigned(Role role)
        {
            if (!role.CampWarInfo.IsAssigned())
            {
                return ResponseUtil.CommonError("CampWar_NotAssigned");
            }
            return null;
        }

        /// <summary>
        /// CalcTextLength decides what counts toward the 60 limit. An empty string passes.
        /// </summary>
        private static bool CheckCandidateTextFormat(string text)
        {
            // 余烬纷争候选人文字按60字上限校验。
            return SingleComponent<PlayerHelper>.Instance.CalcTextLength(text) <= 60;
        }

        /// <summary>
        /// Returns an error key or null. Text is trimmed, then length-checked. Empty text is
        /// allowed and its key removed from args. Other text must pass both word filters and is
        /// written back trimmed.
        /// </summary>
        private static async ETTask<string> CheckCandidateTextAsync(Role role, DData args)
        {
            var text = args.QueryString("text", string.Empty).Trim();
            if (!CheckCandidateTextFormat(text))
            {
                return "CampWar_CandidateTextInvalid";
            }
            if (string.IsNullOrEmpty(text))
            {
                args.Remove("text");
                return null;
            }
            var desc = await WordFilterSystem.CheckMessage(SingleComponent<WordFilterComponent>.Instance, role.Player, text);
            if (desc != null || !WordFilter.I.CheckWord(text))
            {
                return "CampWar_CandidateTextInvalid";
            }
            args.Set("text", text);
            return null;
        }

        /// <summary>
        /// Like the candidate check, but empty text is rejected and the limit is 100. Trimmed text
        /// is written back on success.
        /// </summary>
        private static async ETTask<string> CheckFactionOrderTextAsync(Role role, DData args)
        {
            var text = args.QueryString("text", string.Empty).Trim();
            if (string.IsNullOrEmpty(text) || SingleComponent<PlayerHelper>.Instance.CalcTextLength(text) > 100)
            {
                return "CampWar_OrderInvalid";
            }
            var desc = await WordFilterSystem.CheckMessage(SingleComponent<WordFilterComponent>.Instance, role.Player, text);
            if (desc != null || !WordFilter.I.CheckWord(text))
            {
                return "CampWar_OrderInvalid";
            }
            args.Set("text", text);
            return null;
        }

        /// <summary>
        /// Same rules as faction orders with a 120 limit, under the announcement error key.
        /// </summary>
        private static async ETTask<string> CheckFactionAnnouncementTextAsync(Role role, DData args)
        {
            var text = args.QueryString("text", string.Empty).Trim();
            if (string.IsNullOrEmpty(text) || SingleComponent<PlayerHelper>.Instance.CalcTextLength(text) > 120)
            {
                return "CampWar_AnnouncementInvalid";
            }
            var desc = await WordFilterSystem.CheckMessage(SingleComponent<WordFilterComponent>.Instance, role.Player, text);
            if (desc != null || !WordFilter.I.CheckWord(text))
            {
                return "CampWar_AnnouncementInvalid";
            }
            args.Set("text", text);
            return null;
        }

        /// <summary>
        /// A missing or non-positive "city" is rejected before any remote call.
        /// </summary>
        private static DData CheckCityArg(DData args)
        {
            if (args.QueryInt("city", 0) <= 0)
            {
                return ResponseUtil.CommonError("CampWar_CityInvalid");
            }
            return null;
        }
        #endregion

        #region Election Command

        /// <summary>
        /// Order of steps: assignment, diamond balance, text check, then deduction. A rejected text
        /// never costs diamonds. Any failed reply returns the full cost.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_ELECTION_APPLY)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_ELECTION_APPLY(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            // The cost is read once from config into a local, so the deducted and refunded amounts
            // are always equal.
            int safeDiamondCost = AreaCampWarConfig.ElectionApplyDiamondCost;
            if (!role.CheckDiamond(safeDiamondCost))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            var checkError = await CheckCandidateTextAsync(role, args);
            if (checkError != null)
            {
                return ResponseUtil.CommonError(checkError);
            }

            // 先校验文本再扣钻石，避免候选申请因敏感词失败后仍发生扣款。
            role.UseDiamond(safeDiamondCost, "纷争竞选");
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_ELECTION_APPLY, args);
            if (!ErrType.IsSuccess(response))
            {
                role.AddDiamond(safeDiamondCost, "纷争退还", 1);
            }
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_SET_CANDIDATE_TEXT)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SET_CANDIDATE_TEXT(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var checkError = await CheckCandidateTextAsync(role, args);
            if (checkError != null)
            {
                return ResponseUtil.CommonError(checkError);
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_SET_CANDIDATE_TEXT, args);
            return response;
        }

        /// <summary>
        /// Also syncs the role's local VoteNo from the reply and removes "vote" from what the
        /// client receives.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_CANDIDATES)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_CANDIDATES(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_CANDIDATES, args);
            ApplyVoteNo(role, response);
            return response;
        }

        /// <summary>
        /// A non-positive "no" is rejected locally. firstVote is taken before the call, because
        /// ApplyVoteResult overwrites VoteNo.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_VOTE)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_VOTE(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var no = args.QueryInt("no", 0);
            if (no <= 0)
            {
                return ResponseUtil.CommonError("CampWar_CandidateExpired");
            }

            var firstVote = role.CampWarInfo.VoteNo == 0;
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_VOTE, args);
            ApplyVoteResult(role, response, firstVote);
            return response;
        }
        #region Vote

        /// <summary>
        /// The first-vote bonus is paid when VoteNo was 0 before the call and the reply's vote is
        /// positive. For example, VoteNo 0 with reply vote 3 pays once and stores 3. A later vote
        /// then sees 3 and pays nothing.
        /// </summary>
        private static void ApplyVoteResult(Role role, DData response, bool firstVote)
        {
            if (!ErrType.IsSuccess(response))
            {
                return;
            }
            var vote = response.QueryInt("vote", 0);
            if (firstVote && vote > 0)
            {
                role.AddDiamond(AreaCampWarConfig.FirstVoteDiamond, "纷争首投");
            }
            ApplyVoteNo(role, response);
        }

        /// <summary>
        /// On success it stores the reply's vote, 0 if absent, as VoteNo and removes that key from
        /// the response sent to the client.
        /// </summary>
        private static void ApplyVoteNo(Role role, DData response)
        {
            if (!ErrType.IsSuccess(response))
            {
                return;
            }
            role.CampWarInfo.VoteNo = response.QueryInt("vote", 0);
            response.Remove("vote");
        }
        #endregion
        #endregion

        #region Map

        /// <summary>
        /// A successful map query also starts or renews the role's map subscription, which controls
        /// who receives map and tick pushes.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_MAP)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_MAP(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_MAP, args);
            if (ErrType.IsSuccess(response))
            {
                RefreshMapSubscription(role);
            }
            return response;
        }

        /// <summary>
        /// Renews the subscription without a remote call. It refuses during truce time, so no new
        /// subscriptions start then.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_SUBSCRIBE_MAP)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SUBSCRIBE_MAP(Role role, DData args)
        {
            if (AreaCampWarConfig.IsTruceTime(DateMgr.Game.Now))
            {
                return ResponseUtil.CommonError("");// 休战维护时间点不显示错误信息
            }
            RefreshMapSubscription(role);
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_CITY)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_CITY(Role role, DData args)
        {
            var error = CheckAssigned(role) ?? CheckCityArg(args);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_CITY, args);
            return response;
        }

        /// <summary>
        /// Plain attacks go straight through. A quick attack spends one quick-march item first and
        /// gives it back unless the service reports it was used.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_ATTACK)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_ATTACK(Role role, DData args)
        {
            var error = CheckAssigned(role) ?? CheckCityArg(args);
            if (error != null)
            {
                return error;
            }
            if (!args.QueryBoolean("quick", false))
            {
                var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_ATTACK, args);
                ApplyAttackResult(role, response);
                return response;
            }

            var costClassId = (int)AreaCampWarClass.QuickMarch;
            if (!role.CheckCost(costClassId, 1))
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }

            // 先扣急行军令，进攻未实际消耗时再返还。
            role.CostItem(costClassId, 1, "纷争急行军");

            // The refund flag is cleared only when the result shows QuickMarchCost above 0. The
            // finally block returns the item on failure, on zero cost, and also when the call
            // throws.
            var needRefund = true;
            try
            {
                var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_ATTACK, args);
                var result = ApplyAttackResult(role, response);
                if (result != null && result.QuickMarchCost > 0)
                {
                    needRefund = false;
                    // Theme progress is recorded only when the item was really used.
                    role.AddThemeProg(AuctionSubscriberTimeoutSeconds, 1, costClassId);
                }
                return response;
            }
            finally
            {
                if (needRefund)
                {
                    // 未实际消耗急行军令时返还。
                    role.AddItem(costClassId, 1, "纷争急行军返还", magicType: 1);
                }
            }
        }

        /// <summary>
        /// On success the reply's "cost" is added to MoveTokenUsed. It reads as 0 when absent.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_MOVE_OR_GARRISON)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_MOVE_OR_GARRISON(Role role, DData args)
        {
            var error = CheckAssigned(role) ?? CheckCityArg(args);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON, args);
            if (ErrType.IsSuccess(response))
            {
                role.CampWarInfo.MoveTokenUsed += response.QueryInt("cost", 0);
            }
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_FACTION_HALL)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_FACTION_HALL(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_FACTION_HALL, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_SET_DISPATCH_OPTIONS)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SET_DISPATCH_OPTIONS(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_SET_DISPATCH_OPTIONS, args);
            return response;
        }

        /// <summary>
        /// Needs both a positive "city" and a positive "startCity".
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_DISPATCH_LIST)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_DISPATCH_LIST(Role role, DData args)
        {
            var error = CheckAssigned(role) ?? CheckCityArg(args);
            if (error != null)
            {
                return error;
            }
            if (args.QueryInt("startCity", 0) <= 0)
            {
                return ResponseUtil.CommonError("CampWar_CityInvalid");
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_DISPATCH_LIST, args);
            return response;
        }

        /// <summary>
        /// Checks city, then target, then startCity, and returns the first failure's error.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_DISPATCH)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_DISPATCH(Role role, DData args)
        {
            var error = CheckAssigned(role) ?? CheckCityArg(args);
            if (error != null)
            {
                return error;
            }
            if (args.QueryLong("target", 0L) <= 0L)
            {
                return ResponseUtil.CommonError("CampWar_TargetInvalid");
            }
            if (args.QueryInt("startCity", 0) <= 0)
            {
                return ResponseUtil.CommonError("CampWar_CityInvalid");
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_DISPATCH, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_INCOME)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_INCOME(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_INCOME, args);
            return response;
        }

        /// <summary>
        /// Claimed income is granted as honor with magicType 0, and "claim" is removed from the
        /// reply before it reaches the client.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_CLAIM_INCOME)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_CLAIM_INCOME(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_CLAIM_INCOME, args);
            if (ErrType.IsSuccess(response))
            {
                AddRoleHonor(role, response.QueryInt("claim", 0), 0);
                response.Remove("claim");
            }
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_SET_FOCUS_TARGETS)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SET_FOCUS_TARGETS(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_SET_FOCUS_TARGETS, args);
            return response;
        }

        /// <summary>
        /// A missing or non-positive target is rejected. Post rules are enforced remotely.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_SET_MEMBER_POST)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SET_MEMBER_POST(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            if (args.QueryLong("target", 0L) <= 0L)
            {
                return ResponseUtil.CommonError("CampWar_TargetInvalid");
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_SET_MEMBER_POST, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_IMPEACH)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_IMPEACH(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_IMPEACH, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_FACTION_NEWS)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_FACTION_NEWS(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_FACTION_NEWS, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_FACTION_ORDERS)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_FACTION_ORDERS(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_FACTION_ORDERS, args);
            return response;
        }

        /// <summary>
        /// The order text is validated and trimmed before forwarding, so the service gets only
        /// filtered text.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_PUBLISH_FACTION_ORDER)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_PUBLISH_FACTION_ORDER(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var checkError = await CheckFactionOrderTextAsync(role, args);
            if (checkError != null)
            {
                return ResponseUtil.CommonError(checkError);
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_PUBLISH_FACTION_ORDER, args);
            return response;
        }

        [Command(MSGID.CMD_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT(Role role, DData args)
        {
            var error = CheckAssigned(role);
            if (error != null)
            {
                return error;
            }
            var checkError = await CheckFactionAnnouncementTextAsync(role, args);
            if (checkError != null)
            {
                return ResponseUtil.CommonError(checkError);
            }
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_SET_FACTION_ANNOUNCEMENT, args);
            return response;
        }

        /// <summary>
        /// Passed straight through, without the assignment check.
        /// </summary>
        [Command(MSGID.CMD_AREA_CAMPWAR_QUERY_PUBLICITY)]
        public async ETTask<DData> CMD_AREA_CAMPWAR_QUERY_PUBLICITY(Role role, DData args)
        {
            var response = await SendCampWar(role, IMSGID.G2AS_AREA_CAMPWAR_QUERY_PUBLICITY, args);
            return response;
        }
        #endregion

        #region ServerPush

        /// <summary>
        /// Pushes the service's "data" payload to each guid in "list" as a faction-assigned notice.
        /// </summary>
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_FACTION_ASSIGNED)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_FACTION_ASSIGNED(DData args)
        {
            SingleComponent<PlayerComponent>.Instance.PushBatch(args.QueryStringList("list", false), "CampWarFactionAssigned", args.QueryData("data"));
            await ETTask.CompletedTask;
            return Success;
        }
        #region Chat
        /// <summary>
        /// Places a faction chat message from the service into the camp war chat box named after
        /// that faction.
        /// </summary>
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_CHAT)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_CHAT(DData args)
        {
            await ETTask.CompletedTask;
            var faction = args.QueryInt("faction", 0);
            var chat = args.Query<Chat>("c");
            ChatComponentSystem.SendToBox(SingleComponent<ChatComponent>.Instance, ChatChannel.CampWar, ChatCampWar.GetBoxName(faction), chat);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Clears the whole camp war channel, not just one faction's box.
        /// </summary>
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_CLEAR_CHAT)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_CLEAR_CHAT(DData args)
        {
            await ETTask.CompletedTask;
            ChatComponentSystem.Clear(SingleComponent<ChatComponent>.Instance, ChatChannel.CampWar);
            return ResponseUtil.Success;
        }
        #endregion

        #region PuchMsg

        // 微服务的战备倒计时/推图时间推给 30s 地图订阅窗口内的玩家；其它纷争事件按类型分发。
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_PUSH)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_PUSH(DData args)
        {
            await ETTask.CompletedTask;
            var type = args.QueryInt("type", 0);
            switch (type)
            {
                // 战备倒计时(1)/推图时间(2)：落在地图订阅窗口内的全员推送
                case (int)CampWarLogicStatus.PrepareCountdown:
                case (int)CampWarLogicStatus.TickTimeUpdate:
                    // Only roles that queried or subscribed to the map within their timeout window
                    // receive these pushes.
                    var subscribers = self.GetActiveMapSubscribers(DateMgr.Game.Now);
                    if (subscribers.Count > 0)
                    {
                        SingleComponent<PlayerComponent>.Instance.Send(subscribers, MSGID.MSG_PUSH_AREA_CAMPWAR_CHANGED, args);
                    }
                    break;
                // 选票动态(3)/诏令(4)/出征(5)/阵营转制(7)/官员更换(8)：同阵营推送
                case (int)CampWarLogicStatus.VoteNews:
                case (int)CampWarLogicStatus.WorldMassage:
                case (int)CampWarLogicStatus.DispatchNews:
                case (int)CampWarLogicStatus.FactionSwitch:
                case (int)CampWarLogicStatus.OfficeChange:
                    SendFactionPush(args);
                    break;
                // 拍卖上架(9)：推给拍卖订阅者，可按阵营过滤；竞价通知(10)：按 guid 点对点发放
                case (int)CampWarLogicStatus.GoodsNotify:
                case (int)CampWarLogicStatus.PriceNotify:
                    HandleAuctionPush(args);
                    break;
                // 赛季入口通知(11)：按赛季版本推送给活动开启中的玩家
                case (int)CampWarLogicStatus.Diplomacy:
                    // The payload's Version is passed to Broadcast and then to
                    // EntryNoticePushSelector for each player. A Version of 0 reaches everyone
                    // with the theme.
                    var diplomacyPush = args.Query<CampWarEntryNoticeData>("payload");
                    SingleComponent<PlayerComponent>.Instance.Broadcast(MSGID.MSG_PUSH_AREA_CAMPWAR_CHANGED, args, diplomacyPush.Version, EntryNoticePushSelector);
                    break;
                default:
                    Log.Error($"余烬纷争收到未知统一推送类型，service:{Id}，type:{type}，args:{args}");
                    return ResponseUtil.CommonError("");
            }
            return ResponseUtil.Success;
        }
        #endregion

        #region MemberActionResult

        /// <summary>
        /// Splits one member result into two client messages for the guid. If "version" is present,
        /// the remaining args are pushed. A non-null selfPatch is sent as a changed-message. A
        /// message can produce both, either or neither.
        /// </summary>
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_MEMBER_ACTION_RESULT)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_MEMBER_ACTION_RESULT(DData args)
        {
            var guid = args.QueryString("guid", null);
            if (string.IsNullOrEmpty(guid))
            {
                return ResponseUtil.CommonError("CampWar_TargetInvalid");
            }

            // selfPatch is read before its key is removed, so that it stays out of the pushed
            // args.
            var selfPatch = args.Query<CampWarMemberSelfPatchData>("selfPatch");
            args.Remove("guid");
            args.Remove("selfPatch");

            if (args.ContainsKey("version"))
            {
                // 成员操作结果带版本时推送给本人。
                SingleComponent<PlayerComponent>.Instance.Push(guid, "CampWarMemberActionResult", args);
            }
            if (selfPatch != null)
            {
                // 本人数据变化直接推给客户端。
                SingleComponent<PlayerComponent>.Instance.Send(guid, MSGID.MSG_PUSH_AREA_CAMPWAR_CHANGED,
                    new DData("type", (int)CampWarLogicStatus.CancelVote, "payload", selfPatch));
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }
        #endregion
        #region AS2G_RankReward

        // 发放阵营排行榜奖励：名次奖励，以及首领、副手的职阶奖励
        [ServerCommand(IMSGID.AS2G_AREA_CAMPWAR_FACTION_RANK_REWARD)]
        public async ETTask<DData> AS2G_AREA_CAMPWAR_FACTION_RANK_REWARD(DData args)
        {
            // If either config category is missing, no mails are sent for the whole list.
            var factionRule = CampWarFactionRankRewardConfigCategory.Instance;
            var postRule = CampWarPostRankRewardConfigCategory.Instance;
            if (factionRule == null || postRule == null)
            {
                return ResponseUtil.CommonError("CampWar_ConfigError");
            }
            var time = args.QueryLong("time", 0L);
            foreach (var data in args.QueryList<CampWarFactionRankRewardData>("list", false))
            {
                // The faction-rank mail is sent, when a bonus exists for the rank, before the post
                // is looked at. So a None or invalid post still gets it.
                var factionReward = factionRule.GetRankBonus(data.Rank);
                if (factionReward != null)
                {
                    MailComponentSystem.Post(
                        Mail.Personal.Create(FactionRankRewardMailTitle, Mail.Localize(Mail_CampWarFactionRankRewardContent, data.Rank))
                            .SetAttach(factionReward.GetBonusList(), "纷争排行", true)
                            .SetSendTime(time), data.Guid);
                }

                string postMailContent;
                switch (data.Post)
                {
                    case (int)CampWarPost.Deputy:
                        postMailContent = Mail_CampWarDeputyRankRewardContent;
                        break;
                    case (int)CampWarPost.None:
                        // continue here goes on to the next list entry, so roles without a post
                        // get only the faction-rank mail.
                        continue;
                    case (int)CampWarPost.Leader:
                        postMailContent = Mail_CampWarLeaderRankRewardContent;
                        break;
                    default:
                        Log.Error($"余烬纷争职阶排行奖励职位无效，玩家:{data.Guid}，阵营:{data.FactionId}，名次:{data.Rank}，职位:{data.Post}");
                        continue;
                }
                // The post reward is looked up by both post and rank. When none exists, only a log
                // entry is written and no post mail is sent.
                var postReward = postRule.GetRankBonus(data.Post, data.Rank);
                if (postReward == null)
                {
                    Log.Error($"余烬纷争职阶排行奖励配置缺失，玩家:{data.Guid}，阵营:{data.FactionId}，名次:{data.Rank}，职位:{data.Post}");
                    continue;
                }
                MailComponentSystem.Post(
                    Mail.Personal.Create(PostRankRewardMailTitle, Mail.Localize(postMailContent, data.Rank))
                        .SetAttach(postReward.GetBonusList(), "纷争职阶", true)
                        .SetSendTime(time), data.Guid);
            }
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }
        #endregion
        #endregion
    }
}
