/*
 * Loads tutorial type nodes once at awake from the Tutorial/TutorialTypeDatas text into a
 * dictionary keyed by each node's Type, skipping disabled nodes. It also publishes the manager as
 * a static Instance. Missing or empty text, or data without nodes, leaves the dictionary empty.
 * The lookups then return null or 0.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class TutorialMgrAwakeSystem : AwakeSystem<TutorialMgr>
    {
        public override void Awake(TutorialMgr self)
        {
            self.Awake();
        }
    }

    public class TutorialMgr : Component
    {
        public static TutorialMgr Instance;

        // 节点数据，key为节点类型，应该是唯一的
        private Dictionary<string, TutorialTypeNode> m_TypeNodes;

        public void Awake()
        {
            Instance = this;

            // The dictionary is created before the early return, so the getters work even when no
            // config text exists.
            this.m_TypeNodes = new Dictionary<string, TutorialTypeNode>();
            var json = ConfigHelper.GetText("Tutorial/TutorialTypeDatas");
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            
            var data = JsonHelper.FromJson<TutorialTypeData>(json);
            if (data != null && data.Nodes != null)
            {
                for (int i = 0; i < data.Nodes.Count; i++)
                {
                    var node = data.Nodes[i];
                    if (node.Disable)
                    {
                        continue;
                    }
                    // If two enabled nodes share a Type, the later one in the list replaces the
                    // earlier one.
                    this.m_TypeNodes[node.Type] = node;
                }
            }
            
            Log.Info($"引导类型获取成功：{this.m_TypeNodes.Count}");
        }

        /// <summary>
        /// A null type throws from ContainsKey, because Dictionary does not accept null keys.
        /// </summary>
        public TutorialTypeNode GetTypeNode(string type)
        {
            if(this.m_TypeNodes.ContainsKey(type))
            {
                return this.m_TypeNodes[type];
            }

            return null;
        }

        /// <summary>
        /// 0 is returned for unknown types, so callers cannot tell an unknown type from a node
        /// whose Key is 0.
        /// </summary>
        public int GetTypeKey(string type)
        {
            if (this.m_TypeNodes.ContainsKey(type))
            {
                return this.m_TypeNodes[type].Key;
            }

            return 0;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers alter what later
        /// lookups see.
        /// </summary>
        public Dictionary<string,TutorialTypeNode> GetAllType()
        {
            return this.m_TypeNodes;
        }
        
    }
}
