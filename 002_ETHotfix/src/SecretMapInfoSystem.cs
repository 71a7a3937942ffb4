/*
 * Extension methods that keep the per-player node records of a secret-map grid, stored in the
 * Domain's SecretMapNodeContainer and keyed by chapter, map and a packed position.
 * SecretMapLvInfo.Vec2Int and Int2Vec convert between that packed int and a Vector2Int. InitMap
 * seeds obstacle rings and toggle layers from the level data. DoSecretMapCheck validates a
 * triggered event before calling a handler, and the move and start methods then rewrite node
 * config, prefab, state and done flags. Rewards raise a chapter's FinishValue, which drives
 * TryUnlockMap and IsUnlock for the next chapter.
 */
using ETModel;
using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
    public static class SecretMapInfoSystem
    {
        /// <summary>
        /// Builds the initial node records of one map. pos 0 means "find the birth node", and -1
        /// skips the already-initialised check. It only handles Special/Resist and Toggle/Switch
        /// event nodes; every other node type is left untouched.
        /// </summary>
        public static void InitMap(this SecretMapInfo self, int chapter, int map, int pos) {
            var lvInfo = SecretMapHelper.Instance.GetMapInfo(chapter, map);
            if (lvInfo == null) {
                return;
            }
            int birthPos = pos;
            // The first Birth node found in the order Nodes enumerates is used.
            if (birthPos == 0) {
                // 找出生坐标
                foreach (var kv in lvInfo.Nodes) {
                    var nodeInfo = kv.Value;
                    var nType = (SecretMapNodeType)nodeInfo.Type;
                    if (nType == SecretMapNodeType.Birth) {
                        birthPos = nodeInfo.Node();
                        break;
                    }
                }
            }
            // Still 0 means the level has no Birth node, so nothing is seeded.
            if (birthPos == 0) {
                // 出生点不合理
                Log.Error($"[{chapter}-{map}] 不存在出生点！");
                return;
            }
            // A record already stored at the birth position means this map was seeded before.
            // Returning here keeps the obstacle ring from being added twice.
            if (birthPos != -1) {
                var ens = self.Domain.SecretMapNodeContainer.GetNode(chapter, map, birthPos);
                if (ens != null) {
                    // 已经处理过,跳过
                    return;
                }
            }
            var pathComp = SecretMapHelper.Instance.GetPathComponent(chapter, map);
            if (pathComp == null || pathComp.IsDisposed) {
                return;
            }
            // One scratch dictionary is shared by all resist nodes; it is cleared before each
            // GetNearDict call so earlier neighbours don't leak in.
            var cache = new Dictionary<Vector2Int, bool>();
            foreach (var kv in lvInfo.Nodes) {
                var nodeInfo = kv.Value;
                var coordinate = nodeInfo.Coordinate();
                var nType = (SecretMapNodeType)nodeInfo.Type;
                if (nType != SecretMapNodeType.Event) {
                    continue;
                }
                var config = SecretMapConfigCategory.Instance.Get(nodeInfo.Config);
                // Events with no SubPoint are skipped, because both branches below read
                // SubPoint[0].
                if (config == null || config.SubPoint.Length == 0) {
                    continue;
                }
                var eventType = (SecretMapEventType)config.Type;
                switch (eventType) {
                case SecretMapEventType.Special:
                    var sType = (SecretMapSpecialType)config.SubType;
                    switch (sType) {
                    case SecretMapSpecialType.Resist:
                        // A record holding config id 20 at the resist node reverses the ring. Each
                        // neighbour within SubAround whose config equals SubPoint[0] is reset to
                        // config 0 with no prefab.
                        var origin = self.Domain.SecretMapNodeContainer.GetNode(chapter, map, SecretMapLvInfo.Vec2Int(coordinate));
                        if (origin != null && origin.Config == 20) {
                            // 删除原来的，生成新的
                            if (config.SubAround <= 0 || config.SubPoint.Length == 0) {
                                continue;
                            }
                            var cache1 = new Dictionary<Vector2Int, bool>();
                            pathComp.GetNearDict(coordinate, cache1, config.SubAround);
                            foreach (var p in cache1.Keys) {
                                // GetNearDict can include the centre itself, which must keep its
                                // own config.
                                if (p == coordinate) {
                                    continue;
                                }
                                var ens = self.Domain.SecretMapNodeContainer.GetNode(chapter, map, SecretMapLvInfo.Vec2Int(p));
                                if (ens != null && ens.Config == config.SubPoint[0]) {
                                    ens.Config = 0;
                                    SetPrefab(ens, string.Empty);
                                }
                            }
                        } else {
                            // 周围点按照子坐标设置障碍
                            if (config.SubAround <= 0) {
                                continue;
                            }
                            cache.Clear();
                            pathComp.GetNearDict(coordinate, cache, config.SubAround);
                            foreach (var p in cache.Keys) {
                                if (p == coordinate) {
                                    continue;
                                }
                                // AddSubNodeData returns null for event nodes that must keep their
                                // own config, so those cells are left as they are.
                                var ens = AddSubNodeData(self, chapter, map, SecretMapLvInfo.Vec2Int(p));
                                if (ens != null) {
                                    ens.Config = config.SubPoint[0];
                                }
                            }
                        }
                        break;
                    default:
                        break;
                    }
                    break;
                case SecretMapEventType.Toggle:
                    var tType = (SecretMapToggleType)config.SubType;
                    // A switch puts its target config's group on layer 1 and its own group on
                    // layer 0, both with cool time 0. Position 0 is only used when the config has
                    // no group.
                    if (tType == SecretMapToggleType.Switch && config.SubPoint.Length > 0) {
                        var targetConfig = SecretMapConfigCategory.Instance.Get(config.SubPoint[0]);
                        if (targetConfig != null) {
                            StartRecord(self, 0, targetConfig, 1, 0);
                        }
                        StartRecord(self, 0, config, 0, 0);
                    }
                    break;
                default:
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the checks shared by every event trigger and then calls func with the node record,
        /// path component and resolved config. Every failed check returns
        /// CommonError("Data_Error"). The map id comes from the "Map" key of the current chapter
        /// data.
        /// </summary>
        public static DData DoSecretMapCheck(this SecretMapInfo mapInfo, DData args, SecretMapEventType eventType,
            System.Func<SecretMapNodeEns, AStarPathComponent, SecretMapConfig, DData> func) {
            var role = mapInfo.Domain.Player;
            var triggerPos = args.QueryInt("TriggerPos", 0);
            var coordinate = SecretMapLvInfo.Int2Vec(triggerPos);
            var chapterData = mapInfo.ChapterData;
            var mapId = chapterData.QueryInt("Map", 0);
            var node = role.Role.SecretMapNodeContainer.GetNode(mapInfo.Chapter, mapId, triggerPos);
            // A node already marked done cannot be triggered again.
            if (node != null && node.IsDone) {
                return ResponseUtil.CommonError("Data_Error");
            }

            var lvInfo = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, mapId);
            var nodeInfo = lvInfo.GetNode(coordinate);
            // A stored override wins unless it is 0. For example, a record with Config 0, or no
            // record at all, falls back to the level's base config for that cell.
            var configId = node == null || node.Config == 0 ? nodeInfo.Config : node.Config;
            var config = Game.Scene.GetComponent<ConfigComponent>().Get<SecretMapConfig>(configId);
            // The resolved config must be of the event type the caller handles, so a request
            // cannot run one event type's handler on another type's node.
            if (config == null || config.Type != (int)eventType) {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (!config.CheckPrePoint(role, mapInfo.Chapter, mapId)) {
                return ResponseUtil.CommonError("Data_Error");
            }
            var pathComp = SecretMapHelper.Instance.GetPathComponent(mapInfo.Chapter, mapId);
            if (pathComp == null || pathComp.IsDisposed) {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The player's current coordinate must be next to the triggered one, according to the
            // path component.
            if (!pathComp.CheckIsNear(mapInfo.Coordinate, coordinate)) {
                return ResponseUtil.CommonError("Data_Error");
            }
            // node can still be null here when the cell has no stored record, so each func must
            // accept a null node.
            return func(node, pathComp, config);
        }
        /// <summary>
        /// Picks the first move in config.SubPoint whose source cell still holds a live config,
        /// then performs it. Any SubPoint entry that is not a Move config with at least two
        /// FromPoints aborts the whole call with Data_Error.
        /// </summary>
        public static DData DoSecretMapMoveByConfig(this SecretMapInfo mapInfo, SecretMapConfig config) {
            if (config.SubPoint.Length == 0) {
                return ResponseUtil.CommonError("Data_Error");
            }
            int triggerPos = 0;
            SecretMapConfig moveConfig = null;
            for (int i = 0; i < config.SubPoint.Length; i++) {
                var subId = config.SubPoint[i];
                moveConfig = SecretMapConfigCategory.Instance.Get(subId);
                if (moveConfig == null || moveConfig.Type != (int)SecretMapEventType.Move || moveConfig.FromPoints.Length < 2) {
                    return ResponseUtil.CommonError("Data_Error");
                }
                var fromPos = new Vector2Int(moveConfig.FromPoints[0], moveConfig.FromPoints[1]);
                var lvInfo = SecretMapHelper.Instance.GetMapInfo(mapInfo.Chapter, mapInfo.Map);
                var nodeInfo = lvInfo.GetNode(fromPos);
                triggerPos = SecretMapLvInfo.Vec2Int(fromPos);
                var node = mapInfo.Domain.SecretMapNodeContainer.GetNode(mapInfo.Chapter, mapInfo.Map, triggerPos);
                // This uses the same override rule as DoSecretMapCheck: the stored Config is used
                // unless it is 0 or there is no record.
                var configId = node == null || node.Config == 0 ? nodeInfo.Config : node.Config;
                var config1 = SecretMapConfigCategory.Instance.Get(configId);
                // A source whose config is missing or is id 20 counts as already moved, and the
                // loop tries the next entry. Example: SubPoint [a, b], where a's source holds 20
                // and b's source holds another config, so b is chosen.
                bool ok = config1 == null || config1.Id == 20;
                if (!ok) {
                    break;
                }
                // When every entry's source was already moved, the call reports
                // SecretMap_Toggle_Moved instead of moving.
                if (i == config.SubPoint.Length - 1) {
                    return ResponseUtil.CommonError("SecretMap_Toggle_Moved");
                }
            }
            var res = mapInfo.DoSecretMapMove(triggerPos, moveConfig);
            return res;
        }
        /// <summary>
        /// SubType picks the kind of move. None moves From to To and saves the destination. Self
        /// moves From onto the player's Pos without saving. Teleport puts the player at To and
        /// records that cell as a move. The trigger node is then started unless it was the moved
        /// source.
        /// </summary>
        public static DData DoSecretMapMove(this SecretMapInfo mapInfo, int triggerPos, SecretMapConfig config) {
            var coordinate = SecretMapLvInfo.Int2Vec(triggerPos);
            var type = (SecretMapMoveType)config.SubType;
            var from = Vector2Int.zero;
            switch (type) {
            case SecretMapMoveType.None:
                if (config.FromPoints.Length < 2 || config.ToPoints.Length < 2) {
                    return ResponseUtil.CommonError("Data_Error");
                }
                from = new Vector2Int(config.FromPoints[0], config.FromPoints[1]);
                var to = new Vector2Int(config.ToPoints[0], config.ToPoints[1]);
                MoveNode(mapInfo, mapInfo.Map, SecretMapLvInfo.Vec2Int(from), SecretMapLvInfo.Vec2Int(to), true, config);
                break;
            case SecretMapMoveType.Self:
                if (config.FromPoints.Length < 2) {
                    return ResponseUtil.CommonError("Data_Error");
                }
                from = new Vector2Int(config.FromPoints[0], config.FromPoints[1]);
                // When the player's Pos equals From, MoveNode sees fromPos == toPos and treats it
                // as an in-place change.
                MoveNode(mapInfo, mapInfo.Map, SecretMapLvInfo.Vec2Int(from), mapInfo.Pos, false, config);
                break;
            case SecretMapMoveType.Teleport:
                if (config.ToPoints.Length < 2) {
                    return ResponseUtil.CommonError("Data_Error");
                }
                from = coordinate;
                var toCoor = new Vector2Int(config.ToPoints[0], config.ToPoints[1]);
                mapInfo.Pos = SecretMapLvInfo.Vec2Int(toCoor);
                // isMove true leaves a new record's state unset and revives an expired, not-done
                // one to state 0.
                AddNodeData(mapInfo, mapInfo.Chapter, mapInfo.Map, mapInfo.Pos, true);
                break;
            default:
                break;
            }
            // MoveNode already starts the source cell when it differs from the target, so starting
            // the trigger again is skipped when the trigger was that source. For Teleport, from is
            // the trigger itself, so nothing is started. For an unknown SubType, from stays (0,0).
            if (coordinate != from) {
                StartNode(mapInfo, triggerPos, config);
            }
            return ResponseUtil.Success;
        }
        
        /// <summary>
        /// The next chapter is taken as one past the number of entries in Datas. Example: two
        /// chapters stored and SecretMapMaxNum 5, so chapter 3 is checked and flagged once IsUnlock
        /// allows it.
        /// </summary>
        public static void TryUnlockMap(this SecretMapInfo self) {
            if (!self.Domain.IsUnlock((int)FuncOpenLimit.SecretMap)) {
                return;
            }

            int num = self.Datas?.Count ?? 0;
            if (self.CheckUnlockChapterFlag(num + 1)) {
                return;
            }
            if (num >= CommonConfig.SecretMapMaxNum) {
                return;
            }
            if (self.IsUnlock(num + 1)) {
                self.SetUnlockChapterFlag(num + 1);
            }            
        }
        /// <summary>
        /// type 1, 2 and 3 count a normal battle, a title battle and a box in the chapter data. Any
        /// other type only grants the rewards.
        /// </summary>
        public static void RecRewards(this SecretMapInfo self, int chapter, SecretMapConfig config, int type = 0) {
            var chapterData = self.GetChapter(chapter);
            if (chapterData != null) {
                // 通关节点
                switch (type) {
                    case 1:
                        chapterData.AddInt("bNum", 1); // 普通战斗
                        break;
                    case 2:
                        chapterData.AddInt("eNum", 1); // title战斗
                        break;
                    case 3:
                        chapterData.AddInt("box", 1); // 宝箱
                        break;
                }
            }
            self.RecRewards(chapter, config.Rewards, config.FinishValue);
        }
        /// <summary>
        /// array is read as id/amount pairs. For example, [1001, 5, 1002, 3] gives two GiveBonus
        /// calls.
        /// </summary>
        public static void RecRewards(this SecretMapInfo self, int chapter, int[] array, int finishValue)
        {
            var role = self.Domain;
            for (int i = 0; i < array.Length; i+=2)
            {
                role.GiveBonus(array[i], array[i + 1], "秘境战斗");
            }
            self.AddFinishValue(chapter, finishValue);
        }
        /// <summary>
        /// Adds to a chapter's FinishValue and re-checks unlocking. A zero value, or a chapter with
        /// no data, changes nothing.
        /// </summary>
        public static void AddFinishValue(this SecretMapInfo self, int chapter, int value) {
            if (value == 0) {
                return;
            }
            if (!self.ExistChapterData(chapter)) {
                return;
            }
            var chapterData = self.GetChapter(chapter);
            var oValue = chapterData.QueryInt("FinishValue", 0);
            // Only values below 100 accept more, so the last addition can pass 100. Example: 95 +
            // 10 stores 105, and later calls add nothing.
            if (oValue < 100) {
                chapterData.AddInt("FinishValue", value);
                // Datas is assigned to itself so its setter runs for the changed chapter data.
                self.Datas = self.Datas;
                self.Domain.RefreshTaskProg((int)TaskRequire.PassSecretMap);
                
                DA.LogSecretMapValue(self.Domain.Player, chapter, oValue, oValue + value, chapterData.QueryInt("bNum", 0), chapterData.QueryInt("eNum", 0),
                    chapterData.QueryInt("box", 0));
            }
            // 全局计数
            if (oValue + value >= 100) {
                self.Domain.Player.AddGlobalAttrRecord(GlobalAttrRequire.PassSecretMap, 1);
            }
            // IsUnlock for the next chapter reads this chapter's FinishValue, so unlocking is
            // re-checked after every change.
            self.TryUnlockMap();
        }
        /// <summary>
        /// Applies config to its group's positions, or to triggerPos when the config has no group.
        /// When a non-local start has a LocalId, the node at the player's position is then
        /// restarted with that config as a local step. The recursive call passes isLocal true, so
        /// it runs at most one level deep.
        /// </summary>
        public static void StartNode(this SecretMapInfo self, int triggerPos, SecretMapConfig config, int state = 0, bool isLocal = false) {
            var chapterData = self.ChapterData;
            var mapId = chapterData.QueryInt("Map", 0);
            var group = SecretMapHelper.Instance.GetGroup(self.Chapter, mapId, config.Id);
            if (group != null) {
                for (int i = 0; i < group.Count; i++) {
                    StartNodeEx(self, mapId, group[i], config, state, isLocal);
                }
            } else {
                StartNodeEx(self, mapId, triggerPos, config, state, isLocal);
            }
            if (!isLocal && config.LocalId > 0) {
                var pos = self.Pos;
                // A config with both NextId and LocalId triggered on the player's own cell is
                // logged as a configuration error, and the local step is skipped.
                if (config.NextId > 0 && triggerPos == pos) {
                    Log.Error($"秘境[{triggerPos}]配置了错误的原地配置[{config.Id}]： {config.NextId}  {config.LocalId}");
                    return;
                }
                var localCfg = SecretMapConfigCategory.Instance.Get(config.LocalId);
                var ens = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, mapId, pos);
                if (ens != null && ens.IsDone) {
                    // The player's node must be reopened first; SetState and the rest of StartNode
                    // assume a node that is not done.
                    ens.SetDone(false);
                }
                StartNode(self, pos, localCfg, state, true);
            }
        }
        /// <summary>
        /// AddNodeData creates the record when it is missing, so the GetNode that follows always
        /// finds one.
        /// </summary>
        private static void StartNodeEx(this SecretMapInfo self, int map, int triggerPos, SecretMapConfig config, int state, bool isLocal) {
            self.AddNodeData(self.Chapter, map, triggerPos);
            var ens = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, map, triggerPos);
            StartNode(ens, config, state, triggerPos, isLocal);
        }
        /// <summary>
        /// State 1 or 2 only sets that state. Any other state runs the full start: it fixes the
        /// prefab, advances Config to NextId (or sets it to the config's own id when local), or
        /// marks the node done.
        /// </summary>
        private static void StartNode(SecretMapNodeEns ens, SecretMapConfig config, int state, int triggerPos, bool isLocal = false) {
            if (state == 1 || state == 2) {
                SetState(ens, state);
            } else {
                // With KeepPrefab, the config's prefab wins. Otherwise an existing prefab is kept,
                // and only an empty one is filled from the level node.
                if (config.KeepPrefab) {
                    if (!string.IsNullOrEmpty(config.Prefab)) {
                        SetPrefab(ens, config.Prefab);
                    } else if (string.IsNullOrEmpty(ens.Prefab)) {
                        var lvInfo = SecretMapHelper.Instance.GetMapInfo(ens.Chapter, ens.Map);
                        var nodeInfo = lvInfo.GetNode(SecretMapLvInfo.Int2Vec(triggerPos));
                        var prefab = nodeInfo?.GetPrefab();
                        if (!string.IsNullOrEmpty(prefab)) {
                            SetPrefab(ens, prefab);
                        } else {
                            Log.Error($"{triggerPos}-{config.Id} 配置了空的保存预制对象，请检查！");
                        }
                    }
                } else {
                    SetPrefab(ens, string.Empty);
                }
                if (isLocal) {
                    ens.Config = config.Id;
                } else {
                    if (config.NextId > 0) {
                        ens.Config = config.NextId;
                    } else {
                        ens.SetDone(true);
                    }
                }
                
                // A done node with no prefab has nothing left to show, so its effect is cleared.
                if (ens.IsDone && string.IsNullOrEmpty(ens.Prefab)) {
                    ens.SetEffect(null);
                }
                // SetState ignores done nodes, so this reset to 0 only affects nodes that stay
                // open.
                if (ens.State == 1 || ens.State == 2) {
                    SetState(ens, 0);
                }
                if (ens.CoolTime > 0) {
                    // Starting a node drops any stored cool time ("ct").
                    ens.Remove("ct");
                }
            }
        }
        /// <summary>
        /// Uses the same group expansion as StartNode, but only sets layer and cool time.
        /// </summary>
        public static void StartRecord(this SecretMapInfo self, int triggerPos, SecretMapConfig config, int layer, int time = 0) {
            var chapterData = self.ChapterData;
            var mapId = chapterData.QueryInt("Map", 0);
            var group = SecretMapHelper.Instance.GetGroup(self.Chapter, mapId, config.Id);
            if (group != null) {
                for (int i = 0; i < group.Count; i++) {
                    StartRecordEx(self, mapId, group[i], layer, time);
                }
            } else {
                StartRecordEx(self, mapId, triggerPos, layer, time);
            }
        }
        private static void StartRecordEx(this SecretMapInfo self, int map, int triggerPos, int layer, int time) {
            self.AddNodeData(self.Chapter, map, triggerPos);
            var ens = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, map, triggerPos);
            // A negative layer leaves the layer as it is, and done nodes keep their cool time.
            if (layer >= 0) {
                ens.Layer = layer;
            }
            if (!ens.IsDone) {
                ens.CoolTime = time;
            }
        }
        /// <summary>
        /// Moves an event from fromPos to toPos on one map. It clears the obstacle ring around the
        /// source, starts the source and marks it with config 20, then optionally writes the
        /// destination and rebuilds the ring there. fromPos == toPos is the in-place case, where
        /// the source is neither started nor rewritten.
        /// </summary>
        public static void MoveNode(this SecretMapInfo self, int map, int fromPos, int toPos, bool saveTo, SecretMapConfig moveConfig = null) {
            // 当前坐标的障碍清除
            bool isSelf = fromPos == toPos; 
            var pathComp = SecretMapHelper.Instance.GetPathComponent(self.Chapter, map);
            var from = SecretMapLvInfo.Int2Vec(fromPos);
            var to = SecretMapLvInfo.Int2Vec(toPos);
            var fromNode = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, map, fromPos);
            var lvInfo = SecretMapHelper.Instance.GetMapInfo(self.Chapter, map);
            var nodeInfo = lvInfo.GetNode(from);
            // The source config uses the stored override unless it is 0 or absent, falling back to
            // the level node's config, or 0 when the level node is missing.
            var config = SecretMapConfigCategory.Instance.Get(fromNode == null || fromNode.Config == 0 ? nodeInfo?.Config ?? 0 : fromNode.Config);
            if (config == null) {
                Log.Error($"尝试变化非事件坐标：{fromPos} -> {toPos}");
                return;
            }
            // Neighbours carrying SubPoint[0] are the source's obstacle ring, so they are reset to
            // config 0 with no prefab before the event leaves.
            if (config.SubAround > 0 && config.SubPoint.Length > 0) {
                var cache = new Dictionary<Vector2Int, bool>();
                pathComp.GetNearDict(from, cache, config.SubAround);
                foreach (var p in cache.Keys) {
                    if (p == from) {
                        continue;
                    }
                    var ens = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, map, SecretMapLvInfo.Vec2Int(p));
                    if (ens != null && ens.Config == config.SubPoint[0]) {
                        ens.Config = 0;
                        SetPrefab(ens, string.Empty);
                    }
                }
            }
            // The prefab is captured before StartNode and SetPrefab below can clear it, so the
            // destination can inherit it.
            var prefab = fromNode?.Prefab;
            if (!isSelf) {
                self.StartNode(fromPos, config);
                // 当前坐标变为原地
                fromNode = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, map, fromPos);
                fromNode.Config = 20;
                SetPrefab(fromNode, string.Empty);
            }
            if (saveTo) {
                // 目的坐标记录变化
                int cfg = config.Id;
                var chaConfig = config;
                if (moveConfig != null) {
                    if (isSelf) {
                        cfg = moveConfig.Id;
                        chaConfig = moveConfig;
                    } else if (moveConfig.SubPoint.Length > 0) {
                        cfg = moveConfig.SubPoint[0];
                        chaConfig = SecretMapConfigCategory.Instance.Get(cfg);
                    }
                }
                // This is read before AddNodeData, which would create the record and change the
                // answer.
                bool exist = self.IsPassNode(toPos);
                self.AddNodeData(self.Chapter, map, toPos);
                var ens = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, map, toPos);
                ens.Config = cfg;
                // Prefab priority: the chosen config's prefab, then none for id 20, then the
                // source's captured prefab, then the level node's original prefab.
                if (!string.IsNullOrEmpty(chaConfig.Prefab)) {
                    SetPrefab(ens, chaConfig.Prefab);
                } else if (chaConfig.Id == 20) {
                    SetPrefab(ens, string.Empty);
                } else if (!string.IsNullOrEmpty(prefab)) {
                    SetPrefab(ens, prefab);
                } else {
                    var old = nodeInfo?.GetPrefab();
                    SetPrefab(ens, old);
                }
                // A destination that was not passable before gets state 6.
                if (!exist) {
                    SetState(ens, 6);
                }
                ens.SetDone(false);
                // The ring is rebuilt around the destination using the source config's SubAround
                // and SubPoint[0]. Those cells are reopened and have their prefab cleared.
                if (config.SubAround > 0 && config.SubPoint.Length > 0) {
                    var cache = new Dictionary<Vector2Int, bool>();
                    pathComp.GetNearDict(to, cache, config.SubAround);
                    foreach (var p in cache.Keys) {
                        if (p == to) {
                            continue;
                        }
                        var ens1 = self.AddSubNodeData(self.Chapter, map, SecretMapLvInfo.Vec2Int(p));
                        if (ens1 != null) {
                            ens1.Config = config.SubPoint[0];
                            if (ens1.IsDone) {
                                ens1.SetDone(false);
                            }
                            if (!string.IsNullOrEmpty(ens1.Prefab)) {
                                SetPrefab(ens1, string.Empty);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Re-applies the assigned node's config with the given state through the private
        /// StartNode, always as a non-local start. It does nothing when the node record or the
        /// config is missing.
        /// </summary>
        public static void RefreshNodeState(this SecretMapAssignEns self, int state) {
            var node = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, self.Map, self.Node);
            if (node != null) {
                var config = Game.Scene.GetComponent<ConfigComponent>().Get<SecretMapConfig>(self.Config);
                if (config != null) {
                    StartNode(node, config, state, self.Node);
                }
            }
        }
        /// <summary>
        /// SubType 1 releases the listed artifacts and SubType 2 the listed units, both through
        /// calls with false. Other SubTypes leave the list alone.
        /// </summary>
        public static void ClearAssignList(this SecretMapAssignEns self) {
            var config = Game.Scene.GetComponent<ConfigComponent>().Get<SecretMapConfig>(self.Config);
            if (config.SubType == 1) {
                self.Domain.AssignArtifacts(self.List, false);
            } else if (config.SubType == 2) {
                self.Domain.AssignUnits(self.List, false);
            }
        }
        
        /// <summary>
        /// A chapter counts as existing when its chapter data has at least one entry.
        /// </summary>
        public static bool ExistChapterData(this SecretMapInfo self, int chapter) {
            return self.GetChapter(chapter).Count > 0;
        }
        /// <summary>
        /// Returns true only when a new record was created. A new record takes an explicit state
        /// when state &gt;= 0, otherwise state 6 unless isMove. An existing record that is not done
        /// with state &gt;= 6 is revived to 0 by a move, or set to an explicit state.
        /// </summary>
        public static bool AddNodeData(this SecretMapInfo self, int chapter, int map, int node,
            bool isMove = false, int state = -1) {
            var role = self.Domain;
            var ens = role.SecretMapNodeContainer.GetNode(chapter, map, node);
            var flag = ens == null;
            if (flag) {
                var iid = SecretMapNodeEns.GetIID(chapter, map, node);
                ens = role.SecretMapNodeContainer.New(iid.UID(), new DData()) as SecretMapNodeEns;
                if (state >= 0) {
                    SetState(ens, state);
                } else if (!isMove) {
                    SetState(ens, 6);
                }
            } else if (ens.State >= 6 && !ens.IsDone) {
                // 已经失效过后，则恢复显示
                if (isMove) {
                    SetState(ens, 0);
                } else if (state >= 0) {
                    SetState(ens, state);
                }
            }
            return flag;
        }
        /// <summary>
        /// Done nodes keep their state. State 0 is stored by removing the "st" key.
        /// </summary>
        public static void SetState(this SecretMapNodeEns ens, int state) {
            if (ens.IsDone) {
                return;
            }
            if (ens.State != state) {
                ens.State = state;
                if (ens.State == 0) {
                    ens.Remove("st");
                }
            }
        }
        /// <summary>
        /// An empty prefab is stored by removing "p", so null and empty behave the same.
        /// </summary>
        public static void SetPrefab(this SecretMapNodeEns ens, string prefab) {
            if (ens.Prefab != prefab) {
                ens.Prefab = prefab;
                if (string.IsNullOrEmpty(ens.Prefab)) {
                    ens.Remove("p");
                }
            }
        }
        /// <summary>
        /// Returns the record that may carry an obstacle sub-config, or null when the cell must
        /// keep its own. A missing level node gives null. Plain cells (Type 0) are created with
        /// state 6 when missing and always returned.
        /// </summary>
        public static SecretMapNodeEns AddSubNodeData(this SecretMapInfo self, int chapter, int map, int node) {
            var role = self.Domain;
            var lvInfo = SecretMapHelper.Instance.GetMapInfo(chapter, map);
            var nodeInfo = lvInfo.GetNode(SecretMapLvInfo.Int2Vec(node));
            if (nodeInfo == null) {
                return null;
            }
            var oldEns = role.SecretMapNodeContainer.GetNode(chapter, map, node);
            // A typed cell is returned only if it holds config 20, or if it is done and its
            // effective config is missing or not an obstacle.
            if (nodeInfo.Type != 0) {
                if (oldEns != null && oldEns.Config == 20) {
                    // 出生只加对应障碍
                    return oldEns;
                }
                if (oldEns != null) {
                    if (oldEns.Config == 20) {
                        return oldEns;
                    }
                
                    if (oldEns.IsDone) {
                        var tmpCfg = oldEns.Config == 0 ? nodeInfo.Config : oldEns.Config;
                        var config = SecretMapConfigCategory.Instance.Get(tmpCfg);
                        if (config == null || !config.IsObstacle) {
                            return oldEns;
                        }
                    }
                }
                return null;
            }
            
            var flag = oldEns == null;
            if (flag) {
                var iid = SecretMapNodeEns.GetIID(chapter, map, node);
                oldEns = role.SecretMapNodeContainer.New(iid.UID(), new DData()) as SecretMapNodeEns;
                SetState(oldEns, 6);
            }
            return oldEns;
        }
        /// <summary>
        /// Reads FinishValue, 0 when unset. IsUnlock compares it with the unlock threshold.
        /// </summary>
        public static int GetFinishValue(this SecretMapInfo self, int chapter) {
            var chapterData = self.GetChapter(chapter);
            return chapterData.QueryInt("FinishValue", 0);
        }
        public static List<int> GetBuffList(this SecretMapInfo self, int chapter) {
            var chapterData = self.GetChapter(chapter);
            return chapterData.QueryIntList("BuffList");
        }
        /// <summary>
        /// As in the other setters, Datas is reassigned to itself after the chapter data changes.
        /// </summary>
        public static void SaveBuffList(this SecretMapInfo self, int chapter, List<int> list) {
            var chapterData = self.GetChapter(chapter);
            chapterData.Set("BuffList", list);
            self.Datas = self.Datas;
        }
        public static List<long> GetHeroList(this SecretMapInfo self, int chapter) {
            var chapterData = self.GetChapter(chapter);
            return chapterData.QueryLongList("HeroList");
        }
        public static void SaveHeroList(this SecretMapInfo self, int chapter, List<long> list) {
            var chapterData = self.GetChapter(chapter);
            chapterData.Set("HeroList", list);
            self.Datas = self.Datas;
        }
        /// <summary>
        /// chapter &lt;= 0 means the current chapter. Each stored hero unit is removed before the
        /// list key itself is dropped.
        /// </summary>
        public static void ClearHeroList(this SecretMapInfo self, int chapter, string logFrom) {
            var chapterData = chapter > 0 ? self.GetChapter(chapter) : self.ChapterData;
            var list = chapterData.QueryLongList("HeroList");
            if (list == null || list.Count == 0) {
                return;
            }
            for (int i = 0; i < list.Count; i++) {
                var unitId = list[i];
                self.Domain.RemoveSpecialUnit(unitId, logFrom);
            }
            chapterData.Remove("HeroList");
        }
        /// <summary>
        /// Chapter 1 and below, or UnlockAll, are always open. Otherwise the player's
        /// TotalPassLevel must reach SecretMapUnlockLv[chapter-1], and the previous chapter's
        /// FinishValue must reach a threshold.
        /// </summary>
        public static bool IsUnlock(this SecretMapInfo self, int chapter) {
            if (chapter <= 1 || self.UnlockAll) {
                return true;
            }
            if (CommonConfig.SecretMapUnlockLv.Length < chapter) {
                Log.Error($"秘境解锁条件未设置[SecretMapUnlockLv]: {chapter}");
                return false;
            }
            var role = self.Domain.Player;
            var arr = CommonConfig.SecretMapUnlock;
            // When SecretMapUnlock is shorter than the chapter, its last entry is used. Example:
            // chapter 3 with [0, 60] uses 60, so a previous chapter at 70 passes.
            int spark = arr.Length >= chapter ? arr[chapter - 1] : arr[arr.Length - 1];
            return role.TotalPassLevel >= CommonConfig.SecretMapUnlockLv[chapter - 1] && !(self.GetFinishValue(chapter - 1) < spark);
        }
        /// <summary>
        /// Archieves is keyed by the id as a string, and a null Archieves means nothing has been
        /// received.
        /// </summary>
        public static bool IsRecArchieve(this SecretMapInfo self, int id) {
            var archieves = self.Archieves;
            if (archieves != null && archieves.ContainsKey(id.ToString())) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Resolves the level node at the coordinate and logs an error when the level has none
        /// there.
        /// </summary>
        public static void DoEvent(this SecretMapInfo self, Vector2Int coordinate) {
            var lvInfo = SecretMapHelper.Instance.GetMapInfo(self.Chapter, self.Map);
            var nodeInfo = lvInfo.GetNode(coordinate);
            if (nodeInfo == null) {
                Log.Error($"[{lvInfo.Chapter}-{lvInfo.Map}]获取不到节点配置:  {coordinate}");
                return;
            }
            var type = (SecretMapNodeType)nodeInfo.Type;
            switch (type) {
            case SecretMapNodeType.TransmitEnter:
                break;
            default:
                break;
            }
        }
        
        /// <summary>
        /// Checks the current map only, since it looks up self.Map, and a missing record counts as
        /// not passed.
        /// </summary>
        public static bool IsPassNode(this SecretMapInfo self, int node) {
            var e = self.Domain.SecretMapNodeContainer.GetNode(self.Chapter, self.Map, node);
            return e != null && e.IsPass();
        }
        /// <summary>
        /// A node is passable when it is done or its state is 0, and IsNoPass is the exact
        /// negation.
        /// </summary>
        public static bool IsPass(this SecretMapNodeEns self) {
            return self.IsDone || self.State == 0;
        }
        public static bool IsNoPass(this SecretMapNodeEns self) {
            return !self.IsDone && self.State != 0;
        }
    }
}
