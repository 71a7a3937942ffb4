/*
 * Keeps the zone-wide red packet list and serves the gateway's requests on it. Awake starts Init
 * without awaiting it. Init creates the ZoneRedPacket data and prunes packets whose shares are all
 * claimed, and MergeAsync folds other zones' stored data into it. Sending creates a packet and
 * broadcasts it to every dist. Claiming picks a free share, records it in PlayerData and returns
 * the packet with the figures of its sender and claimers, while listing filters what one player
 * can still claim. Removal by theme and the daily event prune the same PacketDatas collection.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneRedPacketComponentAwakeSystem : AwakeSystem<ZoneRedPacketComponent>
    {
        public override void Awake(ZoneRedPacketComponent self)
        {
            ZoneRedPacketComponentSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class ZoneRedPacketComponentLoadSystem : LoadSystem<ZoneRedPacketComponent>
    {
        public override void Load(ZoneRedPacketComponent self)
        {
            ZoneRedPacketComponentSystem.Load(self);
        }
    }

    public static class ZoneRedPacketComponentSystem
    {
        /// <summary>
        /// Command id used by AddPacket's broadcast to all dists.
        /// </summary>
        private const ushort CMD_CS2G_ZONE_RED_PACKET_ADD = 17001;

        public static void Awake(this ZoneRedPacketComponent self)
        {
            self.Load();
            // Init is started without awaiting it, so Awake returns before self.Data is assigned.
            self.Init().Coroutine();
        }

        public static void Load(this ZoneRedPacketComponent self)
        {
        }

        public static async ETTask Init(this ZoneRedPacketComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneRedPacket>();
            // Runs only once Data exists, dropping packets that were already fully claimed in the
            // stored data.
            await self.TryBalanceDaily();
        }

        public static async ETTask Unload(this ZoneRedPacketComponent self)
        {
        }

        public static async ETTask MergeAsync(this ZoneRedPacketComponent self, CrossServerConfig target, IList<CrossServerConfig> sources)
        {
            Log.EventBlue($"战区 [{target.Id}] 开始执行 [红包系统] 合并操作");
            foreach (var source in sources)
            {
                // Loads the source zone's stored ZoneRedPacket domain. A null result is logged and
                // skipped, so one failed source does not stop the rest from merging.
                var data = await GameplaySystem.GetDomainAsync(SingleComponent<GameplayComponent>.Instance, source, "ZoneRedPacket");
                if (data != null)
                {
                    self.Data.Refresh(data);
                }
                else
                {
                    Log.EventRed($"[红包系统] 从战区 [{source.Id}] 合并数据失败");
                }
            }
        }

        public static async ETTask MSG_G2CS_ZONE_RED_PACKET_SEND(this ZoneRedPacketComponent self, DData args)
        {
            var playerGuid = args.QueryString("player");
            var playerName = args.QueryString("name");
            var guid = args.QueryString("guid");
            // The numbered p1 to p6 fields map by position onto AddPacket's dist, themeId,
            // packetId, strId, rangeId and randomId.
            var dist = args.QueryInt("p1");
            var themeId = args.QueryInt("p2");
            var packetId = args.QueryInt("p3");
            var strId = args.QueryInt("p4");
            var rangeId = args.QueryInt("p5");
            var randomId = args.QueryInt("p6");
            var legionId = args.QueryString("legion");
            await self.AddPacket(playerGuid, playerName, guid, dist, themeId, packetId, strId, rangeId, randomId, legionId);
        }

        public static async ETTask AddPacket(this ZoneRedPacketComponent self, string playerGuid,string playerName, string guid, int dist, int themeId, int packetId, int strId, int rangeId, int randomId, string legionId)
        {
            // The packet is stamped with the current game time and stored before the broadcast
            // goes out.
            var packet = self.Data.PacketDatas.CreateNewPacket(guid, playerGuid,playerName, dist, themeId, packetId, strId, rangeId, randomId, DateMgr.Game.Now,legionId);
            var data = new DData("id", packetId,"data",packet.ExportMessage());
            await Api.Zone.SendDists(CMD_CS2G_ZONE_RED_PACKET_ADD, data);
        }

        public static async ETTask<DData> CMD_G2CS_ZONE_RED_PACKET_REWARD(this ZoneRedPacketComponent self, DData args)
        {
            var playerGuid = args.QueryString("player");
            var guid = args.QueryString("guid");
            return await self.TryRewardRedPacket(playerGuid, guid);
        }

        public static async ETTask<DData> TryRewardRedPacket(this ZoneRedPacketComponent self, string playerGuid, string guid)
        {
            // Checks run in order: a missing packet, a repeat claim by the same player, then a
            // missing config. Each returns an error before anything is changed.
            var packet = self.Data.PacketDatas.GetPacketData(guid);
            if (packet == null)
                return ResponseUtil.CommonError("Theme_RedPacket_OutTime");
            var received = packet.PlayerData;
            if (received.ContainsKey(playerGuid))
                return ResponseUtil.CommonError("Data_Error");
            var packetConfig = RedPacketConfigCategory.Instance.Get(packet.PacketId);
            if (packetConfig == null)
                return ResponseUtil.CommonError("Server_Dist_Version_Error");
            var item = new DData();
            // When all GetCount shares are taken, no item or num is added, but the packet state
            // and figures below are still returned.
            if (received.Count < packetConfig.GetCount)
            {
                var index = 0;
                // The config's RandomCount table, keyed by the packet's RandomId as a string,
                // holds one amount per share, and the chosen index picks the amount paid.
                var randomValues = packetConfig.RandomCount.QueryIntArray(packet.RandomId.ToString());
                // When the sender makes the first claim, the draw is bounded by the smaller of 5
                // and the share count. For example, with 8 amounts the bound passed is 5.
                if (playerGuid == packet.PlayerGuid && received.Count == 0)
                {
                    index = RandomX.I.Next(Math.Min(5, randomValues.Length));
                }
                else
                {
                    // Each share is 1 if free and 0 if a PlayerData value, which is a claimed
                    // share index, holds it. For example, 5 shares with 0 and 3 taken give
                    // [0,1,1,0,1], with 3 passed as the free count.
                    var avail = new int[randomValues.Length];
                    for (var i = 0; i < randomValues.Length; i++)
                        avail[i] = 1;
                    foreach (var key in received.Keys)
                        avail[received.QueryInt(key)] = 0;
                    index = RandomX.I.Select(avail, avail.Length - received.Count);
                }
                // Recording the index under the player's guid is what blocks a second claim and
                // removes that share from later draws.
                packet.PlayerData.Add(playerGuid, index);
                packet.PlayerData = packet.PlayerData;
                item.Add("item", packetConfig.ItemId);
                item.Add("num", randomValues[index]);
            }
            var result = packet.Export();
            // The sender's figure is attached as f, and its n field becomes the reply's name.
            var ownerFigure = await Api.Figure.GetAsync(packet.PlayerGuid);
            var name = ownerFigure.QueryString("n");
            result.SetData("f", ownerFigure);
            var keys = packet.PlayerData.Keys;
            var figures = new DData();
            // Resolves a friend figure for every claimer, including the one just added, keyed by
            // player guid and returned under fs.
            await Api.Figure.ResolveAsync(keys, (a, key, figure) => a.Set(key, figure.BuildFriendFigure()), figures);
            result.Add("fs", figures);
            item.Add("result", result);
            item.SetString("name", name);
            return item;
        }

        public static async ETTask<DData> CMD_G2CS_ZONE_RED_PACKET_GET_LIST(this ZoneRedPacketComponent self, DData args)
        {
            var playerGuid = args.QueryString("player");
            var legionId = args.QueryString("legion");
            var friends= args.QueryStringList("friends");
            return await self.TryGetPacketList(playerGuid,legionId,friends);
        }

        public static async ETTask<DData> TryGetPacketList(this ZoneRedPacketComponent self, string guid, string legionId, List<string> friends)
        {
            if (self.Data.PacketDatas.Count == 0)
                return new DData { };
            var result = new DData();
            foreach (var packet in self.Data.PacketDatas.Values)
            {
                // The cap is checked before the filters, so at most 20 packets are returned, taken
                // in the collection's enumeration order.
                if (result.Count >= 20)
                    break;
                // 范围不同，并且自己和发送者的军团不同，不显示
                if (packet.RangeId == 3 && !string.IsNullOrEmpty(packet.LegionId) && packet.LegionId != legionId)
                    continue;
                // 范围为好友，但发送者不是自己的好友，不显示
                if (packet.RangeId == 5 && (friends==null||!friends.Contains(packet.PlayerGuid)))
                {
                    continue;
                }
                // Packets this player has already claimed are hidden.
                if (packet.PlayerData.ContainsKey(guid))
                    continue;
                var packetConfig = RedPacketConfigCategory.Instance.Get(packet.PacketId);
                // Fully claimed packets are hidden as well. These are the same packets the daily
                // pass deletes.
                if (packet.PlayerData.Count >= packetConfig.GetCount)
                    continue;
                result.Add(packet.Guid,packet.ExportMessage());
            }
            return result;
        }

        private static async ETTask TryBalanceDaily(this ZoneRedPacketComponent self)
        {
            // Guids are collected first and removed after the loop, so PacketDatas is not changed
            // while its Values are being enumerated.
            var removedGuids = new List<string>();
            foreach (var packet in self.Data.PacketDatas.Values)
            {
                var packetConfig = RedPacketConfigCategory.Instance.Get(packet.PacketId);
                if (packet.PlayerData.Count >= packetConfig.GetCount)
                    removedGuids.Add(packet.Guid);
            }
            if (removedGuids.Count > 0)
            {
                for (var i = 0; i < removedGuids.Count; i++)
                    self.Data.PacketDatas.Remove(removedGuids[i]);
            }
        }

        public static void TryRemoveByTheme(this ZoneRedPacketComponent self, int themeId)
        {
            var removedGuids = new List<string>();
            foreach (var packet in self.Data.PacketDatas.Values)
            {
                if (packet.ThemeId == themeId)
                    removedGuids.Add(packet.Guid);
            }
            if (removedGuids.Count > 0)
            {
                for (var i = 0; i < removedGuids.Count; i++)
                    self.Data.PacketDatas.Remove(removedGuids[i]);
            }
        }

        private static void OnDailyEvent(this ZoneRedPacketComponent self)
        {
            // With a missing or empty list there is nothing to prune. Otherwise the prune starts
            // without being awaited.
            if (self.Data.PacketDatas == null || self.Data.PacketDatas.Count == 0)
                return;
            self.TryBalanceDaily().Coroutine();
        }

        public static async ETTask MSG_CS2G_ZONE_RED_PACKET_REMOVE(this ZoneRedPacketComponent self, DData args)
        {
            var themeId = args.QueryInt("id");
            // Removes every packet of the given theme from this zone's list. No broadcast is sent.
            self.TryRemoveByTheme(themeId);
        }

        [Event("Daily")]
        public class Event_ZoneRedPacket_Day : AEvent
        {
            public override void Run()
            {
                // Other app types return at once, and only the zone's singleton component is
                // pruned.
                if (!AppTypeHelper.Is(App.AppType, AppType.Zone))
                    return;
                ZoneRedPacketComponentSystem.OnDailyEvent(SingleComponent<ZoneRedPacketComponent>.Instance);
            }
        }
    }
}
