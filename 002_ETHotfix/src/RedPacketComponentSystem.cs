/*
 * Runs red packets on the Gate server. Packets created here are kept in a RedPacket gameplay
 * domain, while ranges 3, 4 and 5 are posted to the zone server, which then answers claims and
 * lists for them. On each packet, PlayerData maps a claimer's guid to the slot index they drew,
 * and that map drives the claimed, already-claimed and full checks. Awake starts Init without
 * awaiting it, so Data stays unset until the domain has loaded; after that, the daily event prunes
 * full packets.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class RedPacketComponentAwakeSystem : AwakeSystem<RedPacketComponent>
    {
        public override void Awake(RedPacketComponent self)
        {
            self.Awake();
            self.Init().Coroutine();
        }
    }

    [ObjectSystem]
    public class RedPacketComponentLoadSystem : LoadSystem<RedPacketComponent>
    {
        public override void Load(RedPacketComponent self)
        {
            self.Load();
        }
    }

    public static class RedPacketComponentSystem
    {
        [EventAttribute("Daily")]
        public class Event_RedPacket_Day : AEvent
        {
            public override void Run()
            {
                // The daily prune runs only on Gate app types.
                if (!App.AppType.Is(AppType.Gate)) return;
                SingleComponent<RedPacketComponent>.Instance.OnDailyEvent();
            }
        }

        public static void Awake(this RedPacketComponent self)
        {
            Load(self);
        }

        public static void Load(this RedPacketComponent self)
        {
        }

        public static async ETTask Init(this RedPacketComponent self)
        {
            self.Data = await GameplayDomain.Create<RedPacket>();
            await self.TryBalanceDaily();
        }

        public static async ETTask Unload(this RedPacketComponent self)
        {
        }

        public static string AddPacket(this RedPacketComponent self, string playerGuid, string playerName, int dist, int themeId, int packetId, int strId, int rangeId, int randomId, string legionId = null)
        {
            // The guid is made here in both branches and returned, so the caller gets an id even
            // when the zone creates the packet.
            var guid = RadixHelper.UID(IdGenerater.GenerateId());

            // Ranges 3, 4 and 5 go to the zone via message 17002, with the arguments sent as p1 to
            // p6, and nothing is stored in self.Data for them.
            if (rangeId == 4 || rangeId == 5 || rangeId == 3)
            {
                DData data = new DData(9);
                data.Set("player", playerGuid);
                data.Set("name", playerName);
                data.Set("guid", guid);
                data.Set("p1", dist);
                data.Set("p2", themeId);
                data.Set("p3", packetId);
                data.Set("p4", strId);
                data.Set("p5", rangeId);
                data.Set("p6", randomId);
                data.Set("legion", legionId);
                Api.Zone.PostDefaultZone(17002, data);
            }
            else
            {
                // All other ranges are stored locally, stamped with the game clock, and pushed out
                // through ServerRedPacket.
                var packet = self.Data.PacketDatas.CreateNewPacket(guid, playerGuid, playerName, dist, themeId, packetId, strId, rangeId, randomId, DateMgr.Game.Now, legionId);
                SingleComponent<PlayerComponent>.Instance.ServerRedPacket(packetId, packet.ExportMessage());
            }

            return guid;
        }

        public static async ETTask<DData> TryRewardRedPacket(this RedPacketComponent self, Role role, string guid, bool isZone, bool sendChat)
        {
            // The daily cap of 10 claims is checked before anything else, for zone and local
            // packets alike; the count only grows when a reward is actually given.
            if (role.Daily.RedPacketDailyTimes >= 10)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            //区域线处理
            if (isZone)
            {
                var zone = await Api.Zone.SendDefaultZone(17003, new DData("player", role.Guid, "guid", guid));
                // A zone error response is returned to the caller unchanged.
                if (!ErrType.IsSuccess(zone)) return zone;

                var itemId = zone.QueryInt("item");
                var num = zone.QueryInt("num");
                var zoneResult = zone.QueryData("result");
                var playerName = zone.QueryString("name");

                //给予奖励
                if (itemId != 0 && num != 0)
                {
                    // A zone reward is given only when both item and num are nonzero; otherwise
                    // the zone's result comes back with no bonus and no count.
                    role.GiveBonus(itemId, num, "领取红包");
                    zoneResult.Set("bonus", role.ExportBonus());
                    role.Daily.RedPacketDailyTimes += 1;
                }

                return zoneResult;
            }

            var packet = self.Data.PacketDatas.GetPacketData(guid);
            if (packet == null)
            {
                return ResponseUtil.CommonError("Theme_RedPacket_OutTime");
            }

            var playerData = packet.PlayerData;

            //判断是否已领取过
            if (playerData.ContainsKey(role.Guid))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var cfg = RedPacketConfigCategory.Instance.Get(packet.PacketId);

            //红包发送者信息
            var figure = await Api.Figure.GetAsync(packet.PlayerGuid);

            //判断红包是否已领完
            if (playerData.Count < cfg.GetCount)
            {
                // Reached only while fewer than GetCount claims exist; once the packet is full,
                // the method still returns its details but gives nothing.
                var point = 0;
                // max holds one reward amount per slot, chosen by the packet's RandomId, and a
                // slot index picks its amount from it.
                var max = cfg.RandomCount.QueryIntArray(packet.RandomId.ToString(), false);

                //红包发送者保底领到第一个红包
                if (role.Guid == packet.PlayerGuid && playerData.Count == 0)
                {
                    // A sender who is the first to claim skips the free-slot selection and draws
                    // from a range capped at 5.
                    point = RandomX.I.Next(System.Math.Min(5, max.Length));
                }
                else
                {
                    //随机领取数量
                    var list = new int[max.Length];
                    for (int j = 0; j < max.Length; j++)
                    {
                        list[j] = 1;
                    }

                    //排除已领取的数量
                    foreach (var key in playerData.Keys)
                    {
                        // Each claimer's stored slot index is cleared, e.g. 5 slots with slots 0
                        // and 3 taken give [0,1,1,0,1], and Select receives that array with 3 as
                        // the remaining count.
                        list[playerData.QueryInt(key)] = 0;
                    }

                    point = RandomX.I.Select(list, list.Length - playerData.Count);
                }

                packet.PlayerData.Add(role.Guid, point);
                // Assigning the property back runs its setter after the in-place Add.
                packet.PlayerData = packet.PlayerData;

                role.GiveBonus(cfg.ItemId, max[point], "领取红包");
                role.Daily.RedPacketDailyTimes += 1;
            }

            //详细信息
            var result = packet.Export();
            // The reply carries the sender's figure under f, each claimer's friend figure keyed by
            // guid under fs, and the role's exported bonus.
            result.SetData("f", figure);

            var keys = packet.PlayerData.Keys;
            var figures = new DData();

            await Api.Figure.ResolveAsync(keys, (a, key, figure) =>
            {
                a.Set(key, figure.BuildFriendFigure());
            }, figures);

            result.Add("fs", figures);

            result.SetData("bonus", role.ExportBonus());
            return result;
        }

        public static async ETTask TryGetPacketList(this RedPacketComponent self, Role role)
        {
            DData resultData = new DData();

            foreach (RedPacketData packet in self.Data.PacketDatas.Values)
            {
                // Local packets fill at most 20 entries; the zone adds more only when fewer were
                // found, and its answer may push the list past 20.
                if (resultData.Count >= 20) break;

                //判断是否军团红包
                if (packet.RangeId == 3 && !string.IsNullOrEmpty(packet.LegionId))
                {
                    // A range 3 packet with a legion id shows only to members of that legion; one
                    // with no legion id passes this check.
                    if (packet.LegionId != role.Legion?.Guid) continue;
                }

                //判断是否好友红包
                if (packet.RangeId == 2 && (role.Friends == null || role.Friends.Get(packet.PlayerGuid) == null))
                {
                    // Range 2 packets are listed only to the sender's friends.
                    continue;
                }

                //判断是否已领完
                if (packet.PlayerData.ContainsKey(role.Guid)) continue;

                var cfg = RedPacketConfigCategory.Instance.Get(packet.PacketId);
                // Full packets are left out, as are ones this role has already claimed.
                if (packet.PlayerData.Count >= cfg.GetCount) continue;

                resultData.Add(packet.Guid, packet.ExportMessage());
            }

            //跨服区获取
            if (resultData.Count < 20)
            {
                List<string> friends = new List<string>();
                if (role.Friends != null)
                {
                    foreach (var key in role.Friends.Keys)
                    {
                        friends.Add(key);
                    }
                }
                var args = new DData("player", role.Guid, "legion", role.Legion?.Guid, "friends", friends);
                var zone = await Api.Zone.SendDefaultZone(17004, args);
                if (ErrType.IsSuccess(zone))
                {
                    foreach (var kvp in zone)
                    {
                        // TryAdd keeps the local entry when the zone returns the same packet guid.
                        resultData.TryAdd(kvp.Key, kvp.Value);
                    }
                }
            }

            // No message is sent when no packet qualifies.
            if (resultData.Count == 0) return;

            role.SendMessage(1201, resultData);
        }

        /// <summary>平衡每日红包, 删除每日已被领完的红包</summary>
        private static async ETTask TryBalanceDaily(this RedPacketComponent self)
        {
            // Guids are gathered first and removed after the loop, because changing PacketDatas
            // while enumerating its Values would invalidate the enumerator.
            List<string> list = new List<string>();
            foreach (RedPacketData packet in self.Data.PacketDatas.Values)
            {
                var cfg = RedPacketConfigCategory.Instance.Get(packet.PacketId);
                // Only full packets are dropped; partly claimed ones carry over to the next day.
                if (packet.PlayerData.Count >= cfg.GetCount)
                {
                    list.Add(packet.Guid);
                }
            }

            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    self.Data.PacketDatas.Remove(list[i]);
                }
            }
        }

        public static void TryRemoveByTheme(this RedPacketComponent self, int themeId)
        {
            if (self.Data.PacketDatas.Count == 0) return;

            List<string> list = new List<string>();
            foreach (RedPacketData packet in self.Data.PacketDatas.Values)
            {
                // Every local packet of the theme is dropped, claimed or not; only self.Data is
                // changed.
                if (packet.ThemeId == themeId)
                {
                    list.Add(packet.Guid);
                }
            }

            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    self.Data.PacketDatas.Remove(list[i]);
                }
            }
        }

        private static void OnDailyEvent(this RedPacketComponent self)
        {
            if (self.Data.PacketDatas == null || self.Data.PacketDatas.Count == 0)
            {
                return;
            }

            self.TryBalanceDaily().Coroutine();
        }

        public static async ETTask MSG_CS2G_ZONE_RED_PACKET_SYNC(this RedPacketComponent self, DData args)
        {
            var id = args.QueryInt("id");
            var data = args.QueryData("data");
            // Zone sync pushes reuse the same broadcast path that AddPacket uses for local
            // packets.
            SingleComponent<PlayerComponent>.Instance.ServerRedPacket(id, data);
        }
    }
}
