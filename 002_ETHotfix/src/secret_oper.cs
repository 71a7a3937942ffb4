/*
 * Handles GM commands for the secret map, switching on the "type" argument to finish an event
 * node, clear node cooldowns, record a move, reset progress, or set UnlockAll. Finishing a node
 * passes a chain of guards before it dispatches on the config's SubType to a handler that records
 * rewards through SecretMapInfoSystem.RecRewards and then restarts the node. Reset clears the
 * chapter position, assigned artifacts and units, hero lists, stored data, nodes and secret-map
 * material items, either for one chapter or for all of them. Handle returns the success response
 * whether or not a handler acted.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public partial class secret_oper: IGMCommand
    {
        /// <summary>
        /// Unknown type values fall through the switch. Handlers that reject their input simply
        /// return, so the caller gets success either way.
        /// </summary>
        public override ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");

            switch (type)
            {
                case "secretmap_finish":
                     // TriggerPos is an int-encoded grid position. SecretmapFinish decodes it with
                     // Int2Vec, and StartNode later reads it again from the same args.
                     int triggerPos = args.QueryInt("TriggerPos");
                     SecretmapFinish(player, triggerPos, args);
                     break;
                case "secretmap_map":
                    int map = args.QueryInt("Map");
                    SecretmapMap(player, map);
                    break;
                case "secretmap_option":
                    SecretmapOption(player);
                    break;
                case "secretmap_move":
                    SecretmapMove(player, args);
                    break;
                case "secretmap_reset":
                    SecretmapReset(player,args);
                    break;
                case "secretmap_unlock":
                    // Sets the flag directly on the role's secret-map info, with no checks.
                    player.Role.SecretMapInfo.UnlockAll = true;
                    break;
            }
            return ResponseUtil.SuccessTask();
        }

        private void SecretmapFinish(Player player, int triggerPos, DData args)
        {
            // The encoded int is the key for the node container lookup. The decoded Vector2Int is
            // used for the adjacency check and the layout lookup.
            Vector2Int vec = SecretMapLvInfo.Int2Vec(triggerPos);
            var info = player.Role.SecretMapInfo;
            var chapterData = info.ChapterData;
            // The map comes from the chapter data, not from info.Map, which SecretmapOption uses
            // instead.
            var map = chapterData.QueryInt("Map");
           
            var node = player.Role.SecretMapNodeContainer.GetNode(info.Chapter, map, triggerPos);
            // A node already marked done is not processed again, so repeating the command changes
            // nothing. A null node passes and falls back to the layout config below.
            if (node != null && node.IsDone)
            {
                return;
            }
            var pathComponent = SecretMapHelper.Instance.GetPathComponent(info.Chapter, map);
            if (pathComponent == null || pathComponent.IsDisposed)
            {
                return;
            }
            // Only positions that CheckIsNear reports as near the player's current Coordinate can
            // be triggered.
            if (!pathComponent.CheckIsNear(info.Coordinate, vec))
            {
                return;
            }

            SecretMapLvInfo mapLvInfo = SecretMapHelper.Instance.GetMapInfo(info.Chapter, map);
            var nodeInfo = mapLvInfo.GetNode(vec);
            SecretMapNodeType nodeType = (SecretMapNodeType)nodeInfo.Type;
            // Non-Event layout nodes return without any change.
            if (nodeType != SecretMapNodeType.Event)
            {
                return;
            }
            // A per-node config override wins when it is set. A missing node or Config 0 falls
            // back to the layout default: for example, node.Config 0 with nodeInfo.Config 5 looks
            // up config 5.
            var nodeConfig = node == null || node.Config == 0 ? nodeInfo.Config : node.Config;
            var config = Game.Scene.GetComponent<ConfigComponent>().Get<SecretMapConfig>(nodeConfig);
            // Only configs of Type 1 continue. A missing config or any other type returns
            // silently.
            if (config == null || config.Type != 1)
            {
                return;
            }
            // Sub types outside these four cases are ignored. The bonus data the handlers return
            // is not used by this caller.
            switch ((SecretMapAssignType)config.SubType)
            {
                case SecretMapAssignType.Artifact: // 神器采集
                    OnCollection(player, args, config);
                    break;
                case SecretMapAssignType.Unit: // 兵种
                    OnUnit(player, args, config);
                    break;
                case SecretMapAssignType.Mat: // 材料
                    OnMat(player, args, config);
                    break;
                case SecretMapAssignType.Res: // 资源
                    OnRes(player, args, config);
                    break;
            }
        }

        /// <summary>
        /// Takes the trigger position from args rather than from a parameter, so args must still
        /// hold TriggerPos. The final false is passed unchanged to SecretMapInfoSystem.StartNode.
        /// </summary>
        private void StartNode(Player player, DData args, SecretMapConfig config, int state)
        {
            int triggerPos = args.QueryInt("TriggerPos");
       
            var info = player.Role.SecretMapInfo;
            SecretMapInfoSystem.StartNode(info, triggerPos, config, state, false);
        }
        
        /// <summary>
        /// Artifact, Unit and Res nodes all share OnRecRewards, so they behave identically here.
        /// </summary>
        private DData OnCollection(Player player, DData args, SecretMapConfig config)
        {
            return OnRecRewards(player, args, config);
        }

  
        private DData OnUnit(Player player, DData args, SecretMapConfig config)
        {
           return OnRecRewards(player, args, config);
        }

        /// <summary>
        /// Material nodes pass 2 to RecRewards instead of 3. They return the ExportBonus result
        /// directly rather than wrapping it under "bonus".
        /// </summary>
        private DData OnMat(Player player, DData args, SecretMapConfig config)
        {
            var info = player.Role.SecretMapInfo;
            SecretMapInfoSystem.RecRewards(info, info.Chapter, config, 2);
            StartNode(player, args, config, 0);
            return player.Role.ExportBonus();
        }

        private DData OnRes(Player player, DData args, SecretMapConfig config)
        {
            return OnRecRewards(player, args, config);
        }

        /// <summary>
        /// The order is RecRewards, then StartNode with state 0, then ExportBonus, whose result is
        /// wrapped under the key "bonus".
        /// </summary>
        private DData OnRecRewards(Player player, DData args, SecretMapConfig config)
        {
            var info = player.Role.SecretMapInfo;
            SecretMapInfoSystem.RecRewards(info, info.Chapter, config, 3);
            StartNode(player, args, config, 0);
            return new DData("bonus", player.Role.ExportBonus());
        }



        /// <summary>
        /// Zeroes CoolTime on every node of the current chapter and info.Map. It skips ids with no
        /// node and nodes already at zero or below.
        /// </summary>
        private void SecretmapOption(Player player)
        {
            var info = player.Role.SecretMapInfo;
            var nodes = player.Role.SecretMapNodeContainer.GetNodesByChapterMap(info.Chapter,info.Map);
            for (int i = 0; i < nodes.Count; i++)
            {
                var id = nodes[i];
                var node = player.Role.SecretMapNodeContainer.GetNodeByIID(id);
                if (node != null && node.CoolTime > 0)
                {
                    node.CoolTime = 0;
                }
            }
        }

        private void SecretmapMove(Player player, DData args)
        {
            int chapter = args.QueryInt("Chapter");
            int pos = args.QueryInt("Pos");
            var nodes = args.QueryIntList("Nodes");
         
            var info = player.Role.SecretMapInfo;
            // Rejects a move for any chapter other than the current one, and rejects a request
            // without Nodes. An empty list still reaches the Pos update.
            if (info.Chapter != chapter || nodes == null)
            {
                return;
            }

            var chapterData = info.ChapterData;
            var map = chapterData.QueryInt("Map");
            for (int i = 0; i < nodes.Count; i++)
            {
                // Each listed node is added for the chapter's map, read from ChapterData, with
                // true passed through.
                SecretMapInfoSystem.AddNodeData(info, chapter, map, nodes[i], true);
            }

            // Pos is stored only after every node has been added.
            info.Pos = pos;
        }

        /// <summary>
        /// A Chapter above 0 resets only that chapter and requires it to be unlocked. Zero or a
        /// negative value resets every chapter.
        /// </summary>
        private void SecretmapReset(Player player, DData args)
        {
            int chapter = args.QueryInt("Chapter");
            var info = player.Role.SecretMapInfo;
            if (chapter > 0 &&!SecretMapInfoSystem.IsUnlock(info,chapter))
            {
                return;
            }
            // In both modes the current chapter, position and archive data on info are cleared
            // first.
            info.Chapter = 0;
            info.Pos = 0;
            info.Archieves = new DData();
            if (chapter > 0)
            {
                // Releases the artifacts or units held by each of this chapter's assignments
                // through ClearList. Assignments whose config is missing are skipped.
                var chapterAssigns = player.Role.SecretMapAssignContainer.GetAssignsByChapter(chapter);
                if (chapterAssigns != null)
                {
                    for (int i = 0; i < chapterAssigns.Count; i++)
                    {
                        var data = player.Role.SecretMapAssignContainer.Get(chapterAssigns[i]);
                        if (data != null)
                        {
                            var config = Game.Scene.GetComponent<ConfigComponent>().Get<SecretMapConfig>(data.Config);
                            if (config != null)
                            {
                                ClearList(player, data, config);
                            }
                        }
                    }
                }
                SecretMapInfoSystem.ClearHeroList(info, chapter, "GM");

                if (info.Datas != null)
                {
                    // Datas is keyed by the chapter number as a string; for example, chapter 3
                    // removes key "3".
                    string key = chapter.ToString();
                    info.Datas.Remove(key);
                }

                if (player.SecretMapNodeContainer != null)
                {
                    // Removes every node of this chapter from the player's node container by its
                    // Index.
                    var nodes = player.SecretMapNodeContainer.GetNodesByChapter(chapter);
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        var node = player.SecretMapNodeContainer.GetNodeByIID(nodes[i]);
                        player.SecretMapNodeContainer.Remove(node.Index);
                    }
                }
            }
            else
            {
                // Full reset: releases every assignment's list, clears all hero lists by passing
                // chapter 0, replaces Datas, and clears the node container.
                foreach (SecretMapAssignEns data in player.Role.SecretMapAssignContainer.Values)
                {
                    if (data != null)
                    {
                        var config = Game.Scene.GetComponent<ConfigComponent>().Get<SecretMapConfig>(data.Config);
                        if (config != null)
                        {
                            ClearList(player, data, config);
                        }
                    }
                }
                SecretMapInfoSystem.ClearHeroList(info, 0, "GM");
                info.Datas = new DData();
                player.SecretMapNodeContainer?.Clear();
            }

            // Removes items whose config Other has SecretMapMat set. With a chapter given, only
            // items whose SecretMapCp equals it are removed. Each removal is logged with its
            // amount and the "GM" tag first.
            foreach (var guid in player.ItemContainer.Keys)
            {
                var ens = player.ItemContainer.GetItem(guid);
                var itemConfig = ItemConfigCategory.Instance.Get(ens.ClassId);
                if (itemConfig != null && itemConfig.Other.QueryBoolean("SecretMapMat"))
                {

                    if (chapter <= 0 || itemConfig.Other.QueryInt("SecretMapCp") == chapter)
                    {
                        LogUtil.LogItem(player.Role, ens.ClassId, 0, ens.Amount, "GM", false);
                        player.ItemContainer.Remove(ens.Index);
                    }
                }
            }
        }
        
        /// <summary>
        /// SubType 1 passes data.List to AssignArtifacts and SubType 2 passes it to AssignUnits,
        /// both with false. Other sub types release nothing.
        /// </summary>
        void ClearList(Player player, SecretMapAssignEns data,SecretMapConfig config)
        {
            if (config.SubType == 1)
            {
                player.Role.AssignArtifacts(data.List, false);
            }
            else if (config.SubType == 2)
            {
                player.Role.AssignUnits(data.List, false);
            }
        }
      
     
    }
}
