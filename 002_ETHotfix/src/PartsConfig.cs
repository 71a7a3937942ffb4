/*
 * Lazily loads typed rows from per-key .bytes files, using a channel-specific folder and file name
 * when the config component reports a channel. Init must be called first to set the key and the
 * path parts. Get reads the whole file on the first request for an id that is not yet cached, then
 * answers from m_Configs. A file that cannot be found disables all later lookups.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using ETModel;

namespace ETHotfix
{
    public class PartsConfig
    {
        protected int GroupNum;
        protected string Head;
        protected string ChannelRail;//渠道的尾巴
        protected string DirectoryName;
        protected string Key;
        protected Dictionary<int, IConfig> m_Configs;
        protected List<int> m_IdList;
        private bool m_IsDisable;

        public PartsConfig()
        {
            m_Configs = new Dictionary<int, IConfig>();
            m_IdList = null;
            m_IsDisable = false;
            Head = "AutoParts";
            ChannelRail = string.Empty;
        }

        public void Init(string key, string directoryName, int groupNum = 200)
        {
            Key = key;
            DirectoryName = directoryName;
            GroupNum = groupNum;
            //分渠道
            string dirName = Path.GetFileName(DirectoryName);
            // The last segment of the folder path selects the channel. If the delegate is unset,
            // ?. yields null and no channel is applied.
            DData channelConfig = SingleComponent<ConfigComponent>.Instance.GetChannelConfig?.Invoke(dirName);
            if (channelConfig != null && channelConfig.Keys.Count > 0)
            {
                //对应渠道
                ChannelRail = channelConfig.Keys.First();
                Head += ChannelRail;
                if (!string.IsNullOrEmpty(ChannelRail))
                {
                    ChannelRail += "X";
                }
            }
        }

        public T Get<T>(int configId) where T : IConfig, new()
        {
            if (m_IsDisable)
                return default(T);

            // A miss loads every row of the file, so later ids from the same file are served from
            // the cache.
            if (!m_Configs.ContainsKey(configId))
            {
                FillConfigs<T>(Key, configId);
            }
            // as T yields null if the cached row is of another type.
            if (m_Configs.TryGetValue(configId, out var configData))
                return configData as T;

            return default(T);
        }

        private void FillConfigs<T>(string key, int configId) where T : IConfig, new()
        {
            try {
                key += this.ChannelRail;
                // Without a directory the path is Head/key; otherwise it is
                // Head/DirectoryName/key, with ChannelRail already appended to key.
                DData[] configDatas = ConfigHelper.GetDatas(string.IsNullOrEmpty(DirectoryName) ? $"{Head}/{key}" : $"{Head}/{DirectoryName}/{key}", ".bytes");
                if (configDatas == null) {
                    // A missing file sets m_IsDisable, after which Get returns default without
                    // trying again.
                    m_IsDisable = true;
                    return;
                }
                for (int i = 0; i < configDatas.Length; i++)
                {
                    DData data = configDatas[i];
                    T config = GenConfig<T>(data);
                    // Rows are keyed by their own Id, so a later row with the same Id overwrites
                    // an earlier one.
                    m_Configs[config.Id] = config;
                }
            }
            catch (Exception e) {
                // Errors are logged but do not disable the instance, so the next uncached Get
                // reads the file again.
                Log.Error($"读取配置错误：[{key}]\n{e}");
            }
            
        }

        /// <summary>
        /// Subclasses can override this to build rows differently; the default creates a T and
        /// imports the row data into it.
        /// </summary>
        protected virtual T GenConfig<T>(DData data) where T : IConfig, new()
        {
            T result = new T();
            result.Import(data);
            return result;
        }
    }
}
