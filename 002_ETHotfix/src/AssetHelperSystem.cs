/*
 * Resolves which asset bundle holds a given asset, and an asset's configured time value, from the
 * JSON config text loaded under "Other/AbData". Awake parses that config once into a DData and
 * creates two caches keyed first by type and then by asset name. GetAssetName and GetAssetTime
 * fill those caches on first lookup and return the cached value afterwards, so Awake must run
 * before either is called. Each cache is locked on its own dictionary for the whole lookup.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    [ObjectSystem]
    public class AssetHelperAwakeSystem : AwakeSystem<AssetHelper>
    {
        public override void Awake(AssetHelper self)
        {
            self.Awake();
        }
    }

    [HideInHierarchy]
    public class AssetHelper : SingleComponent<AssetHelper>
    {
        private DData m_AbData;
        private Dictionary<string, Dictionary<string, string>> m_AbDict;
        private Dictionary<string, Dictionary<string, float>> m_AbTimeDict;

        public void Awake()
        {
            string content = ConfigHelper.GetText("Other/AbData");
            m_AbData = new DData();
            m_AbData.ImportJson(content);

            m_AbDict = new Dictionary<string, Dictionary<string, string>>();
            m_AbTimeDict = new Dictionary<string, Dictionary<string, float>>();
        }

        public DData GetAbData(string type = "model")
        {
            return m_AbData?.QueryData(type);
        }

        /// <summary>
        /// Resolution order: the "ab" entry under the type's "assets" for this asset, otherwise the
        /// type's "prefix" joined to its "tail", otherwise defaultAb when the type is absent. The
        /// result, default included, is cached, so a later change to the config or to defaultAb for
        /// the same key has no effect, and the error below is logged only once per type and asset.
        /// </summary>
        public string GetAssetName(string asset, string defaultAb, string type = "model")
        {
            lock (m_AbDict)
            {
                if (!m_AbDict.ContainsKey(type))
                {
                    m_AbDict[type] = new Dictionary<string, string>();
                }

                if (!m_AbDict[type].ContainsKey(asset))
                {
                    var abName = defaultAb;
                    var typeData = m_AbData?.QueryData(type);
                    if (typeData != null)
                    {
                        var assetsData = typeData.QueryData("assets");
                        if (assetsData != null && assetsData.ContainsKey(asset))
                        {
                            abName = assetsData.QueryData(asset).QueryString("ab");
                        }
                        else
                        {
                            abName = typeData.QueryString("prefix") + typeData.QueryString("tail");
                        }
                    }

                    // Reached when the type has no config, or when the configured or composed name
                    // happens to equal defaultAb.
                    if (abName == defaultAb)
                    {
                        Log.Error("使用了未配置的资源配置： " + type + "-" + asset);
                    }

                    m_AbDict[type][asset] = abName;
                }

                return m_AbDict[type][asset];
            }
        }

        public float GetAssetTime(string asset, string type = "model")
        {
            lock (m_AbTimeDict)
            {
                if (!m_AbTimeDict.ContainsKey(type))
                {
                    m_AbTimeDict[type] = new Dictionary<string, float>();
                }

                if (!m_AbTimeDict[type].ContainsKey(asset))
                {
                    // Unlike asset names there is no type-level fallback: an asset not listed
                    // under "assets" gets 0, and that 0 is cached.
                    var actTime = 0f;
                    var typeData = m_AbData?.QueryData(type);
                    if (typeData != null)
                    {
                        var assetsData = typeData.QueryData("assets");
                        if (assetsData != null && assetsData.ContainsKey(asset))
                        {
                            actTime = assetsData.QueryData(asset).QueryFloat("time");
                        }
                    }

                    m_AbTimeDict[type][asset] = actTime;
                }

                return m_AbTimeDict[type][asset];
            }
        }
    }
}
