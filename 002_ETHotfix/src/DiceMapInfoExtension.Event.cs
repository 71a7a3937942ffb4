using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 骰子地图事件: what the tiles do when the role passes, lands on or finishes them, and the role's
    /// part of a zone match. Which tile types pay at once and which wait for the client is not in any
    /// file: the plainest split is guessed (the bonus tiles pay on landing, the rest on CMD_DICEMAP_FINISH).
    /// </summary>
    public static partial class DiceMapInfoExtension
    {
        private static readonly HashSet<int> s_InstantTypes = new HashSet<int>
        {
            (int)DiceMapNodeType.Start, (int)DiceMapNodeType.Exp, (int)DiceMapNodeType.Coin, (int)DiceMapNodeType.Box,
            (int)DiceMapNodeType.Barracks, (int)DiceMapNodeType.Mine, (int)DiceMapNodeType.Mystery,
        };

        private static DiceMapLvNode GetLvNode(this DiceMapInfo self, int index)
        {
            DiceMapLevelConfig config = DiceMapLevelConfigCategory.Instance.Get(self.Level);
            return config == null ? null : GetLvInfo?.Invoke(config.Map)?.GetNode(index);
        }

        /// <summary>
        /// A tile passed on the way: an upgradable event (barracks, mine) counts the stop its upgrade
        /// asks for; the others do nothing on the way (guessed). Null when nothing happened.
        /// </summary>
        public static DData TriggerStopEvent(this DiceMapInfo self, Role role, int index)
        {
            DiceMapLvNode node = self.GetLvNode(index);
            if (node == null || (node.Type != (int)DiceMapNodeType.Barracks && node.Type != (int)DiceMapNodeType.Mine))
            {
                return null;
            }
            self.AddEventStopNum(node.Config);
            return new DData("id", node.Config, "n", self.GetEventStopNum(node.Config));
        }

        /// <summary>
        /// The tile the role landed on (PosIndex): a mystery tile adds its buff (Arg times), a bonus
        /// tile pays its bonus, and both are done; any other tile waits for CMD_DICEMAP_FINISH. Null
        /// when the tile has no event.
        /// </summary>
        public static DData TriggerNormalEvent(this DiceMapInfo self, Role role, ref List<int> dramaList)
        {
            DiceMapLvNode node = self.GetLvNode(self.PosIndex);
            DiceMapRandomEventConfig config = node == null ? null : DiceMapRandomEventConfigCategory.Instance.Get(node.Config);
            if (config == null)
            {
                return null;
            }

            DiceMapNodeEns nodeInfo = role.DiceMapNodeContainer.GetNode(self.Level, self.PosIndex);
            DData response = new DData("id", config.Id, "type", config.Type);
            if (!s_InstantTypes.Contains(config.Type))
            {
                nodeInfo.SetDone(false);
                return response;
            }

            if (config.Type == (int)DiceMapNodeType.Mystery)
            {
                self.AddBuffTimes(config.Id, config.Arg > 0 ? config.Arg : 1);
                dramaList.Add(config.Id);
            }
            else if (config.GetBonusInfos().Count > 0)
            {
                self.GiveBonusEvent(config.Id, response);
            }
            nodeInfo.SetDone(true);
            return response;
        }

        /// <summary>
        /// Finishes the waiting event of the tile the role stands on: its bonus, and the tile is done.
        /// Null when the tile has no waiting event (the start and the tiles done on landing).
        /// </summary>
        public static DData TriggerFinishEvent(this DiceMapInfo self, Role role, DData args)
        {
            int index = self.GetPosIndex();
            DiceMapLvNode node = self.InMatchMap ? null : self.GetLvNode(index);
            DiceMapRandomEventConfig config = node == null ? null : DiceMapRandomEventConfigCategory.Instance.Get(node.Config);
            if (config == null || s_InstantTypes.Contains(config.Type))
            {
                return null;
            }

            DData response = new DData("id", config.Id);
            if (config.GetBonusInfos().Count > 0)
            {
                self.GiveBonusEvent(config.Id, response);
            }
            role.DiceMapNodeContainer.GetNode(self.GetMapLevel(), index).SetDone(true);
            return response;
        }

        /// <summary>
        /// The role's part of a zone match (CMD_CS2G_ZONE_DICEMAP_MATCH_DATA): its level, tile and buffs there.
        /// </summary>
        public static DData ExportMatchData(this DiceMapInfo self)
        {
            return new DData("level", self.Level, "exp", self.Exp, "pos", self.MatchPosIndex, "buffs", self.MatchBuffs ?? new DData());
        }
    }
}
