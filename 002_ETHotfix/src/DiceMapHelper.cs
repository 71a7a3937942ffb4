/*
 * Loads dice-map layouts at awake and serves them to the rest of the game. For every level key
 * that has a text asset, it parses the JSON into a DiceMapLvInfo and builds an A* path component
 * in which every node is a road. GetMapInfo is registered as DiceMapInfoExtension.GetLvInfo.
 * GetRandomGrid rolls a die against the map's looping track, with weights taken from each target
 * node's event config. It supports a scaled roll, a roll steered onto event nodes, a forced roll
 * and a debug roll.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Forwards component creation to DiceMapHelper.Awake.
    /// </summary>
    [ObjectSystem]
    public class DiceMapHelperAwakeSystem : AwakeSystem<DiceMapHelper>
    {
        public override void Awake(DiceMapHelper self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// 骰子地图工具
    /// </summary>
    public class DiceMapHelper: ETModel.Component
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static DiceMapHelper Instance;
        /// <summary>地图等级map</summary>
        private Dictionary<int, DiceMapLvInfo> m_MapInfos;
        /// <summary>Key 地图大关卡, Value:寻路相关</summary>
        private Dictionary<int, AStarPathComponent> m_Paths; 

        /// <summary>
        /// When this is above 0 and no forced roll is given, it replaces the random face, still
        /// multiplied by rollScale.
        /// </summary>
        public int DiceNumDebug = 0;

        public void Awake()
        {
            Instance = this;
            m_MapInfos = new Dictionary<int, DiceMapLvInfo>();
            m_Paths = new Dictionary<int, AStarPathComponent>();

            // Checkpoints are mapped to map keys with DiceMapLvInfo.GetKey. A key with no text
            // asset gets no entry, so both lookups return null for it.
            foreach (var checkpoint in DiceMapLevelConfigCategory.Instance.GetKeys())
            {
                int key = DiceMapLvInfo.GetKey(checkpoint);

                string textPath = $"DiceMap/Dice_{key}";
                if (ConfigHelper.ExistText(textPath))
                {
                    var json = ConfigHelper.GetText(textPath);
                    DiceMapLvInfo lvInfo = JsonHelper.FromJson<DiceMapLvInfo>(json);
                    m_MapInfos[key] = lvInfo;

                    AStarPathComponent a = new AStarPathComponent();
                    a.InitMap(AStarType.DiceMap);
                    foreach (var node in lvInfo.Nodes.Values)
                    {
                        Vector2Int coord = node.Coordinate();
                        a.AddMapNode(coord, AStarNodeType.Road);
                    }

                    m_Paths[key] = a;
                }
            }

            // The hook is assigned only after both dictionaries are filled.
            DiceMapInfoExtension.GetLvInfo = GetMapInfo;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // After disposal both lookups return null.
            m_MapInfos = null;
            if(m_Paths != null)
            {
                foreach (var p in m_Paths.Values)
                {
                    p.Dispose();
                }
                m_Paths = null;
            }
        }

        public DiceMapLvInfo GetMapInfo(int mapLevel)
        {
            if (m_MapInfos != null)
            {
                if (m_MapInfos.ContainsKey(mapLevel))
                {
                    return m_MapInfos[mapLevel];
                }
            }
            return null;
        }

        public AStarPathComponent GetPathComponent(int chapter)
        {
            // The chapter is mapped with the same GetKey used in Awake. The shared component's
            // enable function is reset to null on every call before it is returned.
            int key = DiceMapLvInfo.GetKey(chapter);
            if (m_Paths != null)
            {
                if (m_Paths.ContainsKey(key))
                {
                    m_Paths[key].SetEnableFunc(null);
                    return m_Paths[key];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one weight per face from 1 to num. The candidate index is index plus face times
        /// rollScale, wrapped by modulo once it exceeds MaxIndex. For example, with MaxIndex 20,
        /// index 18, face 4 and rollScale 1, the sum 22 wraps to 2. It returns the landing index,
        /// the dice value, the number of steps (dice divided by rollScale) and whether an event was
        /// targeted.
        /// </summary>
        public (int index, int dice ,int times, bool hitEvent) GetRandomGrid(Role role, DiceMapLvInfo lvInfo, int index, int mustRoll, DiceMapMysteryType mysteryType = DiceMapMysteryType.None, int num = 6)
        {
            List<int> normalWeights = new List<int>();
            List<int> eventWeights = new List<int>();
            bool haveEvent = false;
            int rollScale = 1;

            // For the MoreRoll mystery, every face is scaled by the first sub-argument of random
            // event config 703.
            if (mysteryType == DiceMapMysteryType.MoreRoll)
            {
                DiceMapRandomEventConfig randomEventConfig = DiceMapRandomEventConfigCategory.Instance.Get(703);
                rollScale = randomEventConfig.SubArgs[0];
            }

            for (int i = 1; i <= num; ++i)
            {

                int newIndex = 0;
                int tempI = i * rollScale;
                if (tempI + index > lvInfo.MaxIndex)
                {
                    newIndex = (tempI + index) % lvInfo.MaxIndex;
                }
                else
                {
                    newIndex = tempI + index;
                }
                var config = DiceMapRandomEventConfigCategory.Instance.Get(lvInfo.GetNode(newIndex).Config);
                int type = config.Type;
                if (mysteryType == DiceMapMysteryType.ToEvent)
                {
                    // For ToEvent, a node whose config type is 99 uses the random event stored on
                    // the role's node. Types listed in DiceMapNormalType get weight 0 in the event
                    // list, and every other type keeps its config weight and sets haveEvent.
                    var node = role.DiceMapNodeContainer.GetNode(DiceMapInfoExtension.GetMapLevel(role.DiceMapInfo), newIndex);
                    if(type == 99)
                    {
                        type = node.RandomEvent;
                    }
                    if (ListHelper.Contains(CommonConfig.DiceMapNormalType, type))
                    {
                        eventWeights.Add(0);
                    }
                    else
                    {
                        haveEvent = true;
                        eventWeights.Add(config.Weight);
                    }
                }
                normalWeights.Add(config.Weight);
            }
            int dice = 1;
            bool eventHit = false;
            // normalWeights holds num entries, so it is empty only when num is below 1. In that
            // case an error is logged and dice stays 1.
            if (normalWeights.Count == 0)
            {
                Log.Error($"随机骰子列表为空，触发了{mysteryType}，请检查地图");
            }
            else if (mysteryType == DiceMapMysteryType.ToEvent && haveEvent)  //到事件
            {
                // The event roll is the picked face without rollScale. When no face leads to an
                // event, the normal weighted roll is used instead.
                dice = RandomX.I.Select(eventWeights) + 1;
                eventHit = true;
            }
            else //正常
            {
                dice = rollScale * (RandomX.I.Select(normalWeights) + 1);
            }

            // A forced roll replaces the dice and resets rollScale so that the returned step count
            // equals the dice.
            if (mustRoll > 0)
            {
                dice = mustRoll;
                rollScale = 1;
            }
            else if(DiceNumDebug > 0)
            {
                dice = rollScale * DiceNumDebug;
            }

            // Wraps the same way as the candidate index. For example, with rollScale 2 and face 3,
            // dice is 6 and times is 3.
            var finalIndex = (dice + index > lvInfo.MaxIndex) ? ((dice + index) % lvInfo.MaxIndex) : index + dice;
            return (finalIndex, dice, (dice / rollScale), eventHit);
        }
    }
}
