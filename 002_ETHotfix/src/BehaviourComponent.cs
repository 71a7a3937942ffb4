/*
 * Loads behaviour-tree data from JSON config at startup and serves it by name, along with skill
 * configs exported from it and runtime trees built from it. Awake first reads the channel table.
 * It then collects the concrete shared-value, node and action types from the BehaveInfo assembly,
 * so that KnownTypesBinder can resolve the type names written in the JSON. Channel-specific files
 * load before the default folder, and a name already loaded is skipped, so a channel version wins
 * over the default one. Lookups return the shared cached object unless a deep copy is requested;
 * runtime trees always get a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ETModel;
using NPBehave;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ObjectCloner.Extensions;
using System.Reflection;

namespace ETHotfix
{
    [ObjectSystem]
    public class BehaviourComponentAwakeSystem : AwakeSystem<BehaviourComponent>
    {
        public override void Awake(BehaviourComponent self)
        {
            self.Awake();
        }
    }
    /// <summary>
    /// 反序列化绑定器的实现。用于预先存储类型。
    /// 缺少绑定时会出现“无法找到类型”报错。
    /// </summary>
    public class KnownTypesBinder : ISerializationBinder
    {
        /// <summary>
        /// Maps the text of each type's UnderlyingSystemType to the type. When two types give the
        /// same name, the first one in the list is kept.
        /// </summary>
        readonly Dictionary<string, Type> m_KnownTypes;
        public KnownTypesBinder(IList<Type> knownTypes)
        {
            m_KnownTypes = new Dictionary<string, Type>(knownTypes.Count, StringComparer.Ordinal);
            foreach (Type t in knownTypes)
            {
                string name = t.UnderlyingSystemType.ToString();
                if (!m_KnownTypes.ContainsKey(name))
                {
                    m_KnownTypes.Add(name, t);
                }
            }
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            // The assembly name is ignored; a name that was never registered gives null.
            m_KnownTypes.TryGetValue(typeName, out Type type);
            return type;
        }

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            // No assembly is written, so the JSON carries only the bare type name, which is
            // exactly the key BindToType looks up.
            assemblyName = null;
            typeName = serializedType.UnderlyingSystemType.ToString();
        }
    }

    /// <summary>
    /// 行为树数据组件，读取json配置文件。
    /// </summary>
    [HideInHierarchy]
    public class BehaviourComponent : SingleComponent<BehaviourComponent>
    {
        private Dictionary<string, NPBehaveData> m_DataDict;
        private Dictionary<string, UnitSkillConfig> m_SkillDict;
        private List<Type> m_KnownTypes;
        private JsonSerializerSettings jsonSerializerSettings;

        public void Awake()
        {
            // The channel table has to be filled before the loading pass below reads
            // m_ChannelDict.
            LoadChannel();


            m_KnownTypes = new List<Type>();
            NPBehave.SharedValueHelper.RegisterSharedValueHandle(new AdditionalSharedValueHandle());
            m_DataDict = new Dictionary<string, NPBehaveData>();
            m_SkillDict = new Dictionary<string, UnitSkillConfig>();

            Type[] types = null;
           
            types = Assembly.GetAssembly(typeof(BehaveInfo)).GetTypes();
            // BehaveInfo is registered explicitly; the loop below adds only concrete subclasses of
            // the three base types.
            m_KnownTypes.Add(typeof(BehaveInfo));

            foreach (var subType in types)
            {
                // 收集工作树共享数据
                if (subType.IsSubclassOf(typeof(ASharedValue)) && !subType.IsAbstract)
                {
                    m_KnownTypes.Add(subType);
                    continue;
                }
                // 收集工作树节点
                if (subType.IsSubclassOf(typeof(ANPNodeDataBase)) && !subType.IsAbstract)
                {
                    m_KnownTypes.Add(subType);
                    continue;
                }
                // 收集工作树动作
                if (subType.IsSubclassOf(typeof(ANPActionData)) && !subType.IsAbstract)
                {
                    m_KnownTypes.Add(subType);
                    continue;
                }
            }
            // TypeNameHandling.Auto writes a type name only where a value's runtime type differs
            // from its declared type. The binder limits resolution of those names to m_KnownTypes.
            jsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.None,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                NullValueHandling = NullValueHandling.Ignore,
                SerializationBinder = new KnownTypesBinder(m_KnownTypes),
            };
          

            // 加载渠道数据
            if (m_ChannelDict != null && m_ChannelDict.Count > 0)
            {
                foreach (var item in m_ChannelDict.Keys)
                {
                    if (!m_DataDict.ContainsKey(item))
                    {
                        var channel = m_ChannelDict.QueryString(item);
                        // The path is built from the channel value. For example, key A with
                        // channel 2 reads Other/NPBehave2/A.json.
                        var json = ConfigHelper.GetText($"Other/NPBehave{channel}/{item}", ".json");
                        if (string.IsNullOrEmpty(json))
                        {
                            Log.Error($"行为树[{item}]配置了渠道版本[{channel}]，但文件[Other/NPBehave{channel}/{item}.json]不存在，已回退默认版本，会与客户端不同步");
                            // Leaving the name out of m_DataDict lets the default-folder pass
                            // below load it instead.
                            continue;
                        }
                        var data = JsonConvert.DeserializeObject<NPBehaveData>(json, jsonSerializerSettings);
                        m_DataDict.Add(item, data);
                    }
                }
            }
            // Only top-level files are read. Each file name without its extension becomes the key,
            // and names already filled from a channel folder are skipped.
            var entrys = ServerResources.I.GetFileEntries("Other/NPBehave", "*.json", SearchOption.TopDirectoryOnly);
            foreach (var entry in entrys)
            {
                string dataName = Path.GetFileNameWithoutExtension(entry.Name);
                if (!m_DataDict.ContainsKey(dataName))
                {
                    string json = entry.ReadAllText();
                    var data = JsonConvert.DeserializeObject<NPBehaveData>(json, jsonSerializerSettings);
                    m_DataDict.Add(dataName, data);
                }
            }
        }

        protected override void OnDisposed()
        {
            m_DataDict = null;
            m_SkillDict = null;
            base.OnDisposed();
        }

        private DData m_ChannelDict = new DData();

        private void LoadChannel()
        {
            // Recreated on every load, so an empty table means there are no channel overrides.
            m_ChannelDict = new DData();
            // With one rail or none, no channel table is read and every tree comes from the
            // default folder.
            if (ConfigChannelType.s_Rails.Count <= 1)
            {
                return;
            }

            string json = ConfigHelper.GetText("Other/BehaviourChannel", ".txt");
            m_ChannelDict.ImportJson(json);
        }

        private string GetChannelConfig(string key)
        {
            // Returns null both when channels are not in use and when the table is empty.
            if (ConfigChannelType.s_Rails.Count <= 1 || m_ChannelDict.Count <= 0)
            {
                return null;
            }

            var result = m_ChannelDict.QueryString(key);
            return result;
        }


        /// <summary>
        /// 获取行为树数据
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="isCopy">是否返回深拷贝</param>
        /// <returns></returns>
        public NPBehaveData GetBehaveData(string nodeId, bool isCopy = false)
        {
            if (string.IsNullOrEmpty(nodeId))
            {
                return null;
            }
            m_DataDict.TryGetValue(nodeId, out NPBehaveData data);
            if (data == null)
            {
                return null;
            }

            // DeepClone gives the caller its own copy. Without it, the returned object is the one
            // held in m_DataDict and shared by every caller.
            return isCopy ? data.DeepClone() : data;
        }

        public UnitSkillConfig ExportSkillConfig(string behaveId, bool showTip = false)
        {
            // The lock covers the check-then-insert, so only one config is created per id.
            lock (m_SkillDict)
            {
                // Only successful exports are cached. A missing tree or an empty export returns
                // null, and is tried again on the next call (and logged again when showTip is
                // set).
                if (!m_SkillDict.ContainsKey(behaveId))
                {
                    NPBehaveData data = Instance.GetBehaveData(behaveId);
                    if (data == null)
                    {
                        if (showTip)
                        {
                            Log.Error("传入了没有配置的行为树ID：" + behaveId);
                        }
                        return null;
                    }

                    // If args is not a BehaveInfo, behaveInfo is null and so is skillData, which
                    // the empty check below handles.
                    BehaveInfo behaveInfo = data.args as BehaveInfo;
                    DData skillData = behaveInfo?.ExportSkill(behaveId);
                    if (skillData == null || skillData.Count <= 0)
                    {
                        if (showTip)
                        {
                            Log.Error("传入了没有配置信息的行为树ID：" + behaveId);
                        }
                        return null;
                    }

                    UnitSkillConfig skillConfig = UnitSkillConfigCategory.Instance.Create(skillData);
                    m_SkillDict[behaveId] = skillConfig;
                }
                return m_SkillDict[behaveId];
            }
        }

        public bool ExistBehaveDataConfig(string nodeId)
        {
            var data = this.GetBehaveData(nodeId);
            // A tree file whose args is null counts as not configured.
            bool result = data != null && data.args != null;
            return result;
        }


        public ETRuntimeTree CreateRuntimeTree(string nodeId, Clock clock)
        {
            // A copy keeps state changed by the running tree out of the cached data and out of
            // other trees.
            NPBehaveData data = GetBehaveData(nodeId, true);
            if (data == null)
            {
                Log.Error("尝试获取不存在的行为树数据: " + nodeId);
                return null;
            }

            var runtimeTree = new ETRuntimeTree(nodeId, data, clock);

            return runtimeTree;
        }
    }
}
