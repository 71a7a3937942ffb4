/*
 * Builds one play-service entry from a DData row, holding its Id, its area and the set of
 * game-server dists it serves. The constructor takes its numbering from the owning Group and then
 * parses the row's "rule" text. The rule is a comma list of tokens that select dists. Each
 * selected dist is recorded both in this config's Dists map and in the group's shared Dists set.
 * Because a dist is taken only when the group set accepts it as new, later configs in the same
 * group silently skip dists already claimed. After parsing, the first key in Dists is remembered
 * for IsFirstDist.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETModel
{
    public class PlayServiceConfig
    {
        /// <summary>
        /// Multiplier for Ids: Id = Service * MaxNo + No, so the third row of service 5 gets Id
        /// 5003.
        /// </summary>
        public const int MaxNo = 1000;

        /// <summary>
        /// 专服Id
        /// </summary>
        public readonly int Id;
        /// <summary>
        /// 服务类型组的序号
        /// </summary>
        public readonly int No;
        /// <summary>
        /// 服务类型
        /// </summary>
        public readonly int Service;
        /// <summary>
        /// 大区配置
        /// </summary>
        public readonly RegionServerConfig Area;
        /// <summary>
        /// 判断是否无效
        /// </summary>
        public bool Disable
        {
            // True when the row's "area" did not resolve to a region config.
            get { return Area == null; }
        }
        /// <summary>
        /// 判断空
        /// </summary>
        public bool IsNull
        {
            // True when the rule was blank, or when none of its dists existed or all of them had
            // already been claimed in the group.
            get { return Dists.Count == 0; }
        }
        /// <summary>
        /// 服务器数量
        /// </summary>
        public int Count
        {
            get { return Dists.Count; }
        }
        public ICollection<int> DistKeys
        {
            get { return Dists.Keys; }
        }
        public ICollection<GameServerConfig> DistConfigs
        {
            get { return Dists.Values; }
        }

        /// <summary>
        /// Set from the first key that Dists enumerates after parsing; it stays 0 when nothing was
        /// selected.
        /// </summary>
        private int m_FirstDist;

        /// <summary>
        /// 匹配区服
        /// </summary>
        public readonly Dictionary<int, GameServerConfig> Dists = new Dictionary<int, GameServerConfig>();

        public PlayServiceConfig(PlayServiceCategory.Group group, DData data)
        {
            Service = group.Service;
            // Group.Count is read before this config is added to the group, so numbering starts at
            // 1.
            No = group.Count + 1;
            Id = Service * MaxNo + No;
            // A row with no "area" field looks up region id 0.
            Area = RegionServerConfigCategory.Instance.Get(data.QueryInt("area", 0));
            Parse(group, data);
        }

        /// <summary>
        /// 判断地区是否满足
        /// </summary>
        /// <param name="id">地区Id</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsArea(int id)
        {
            // A config with a null Area matches no id.
            return Area != null && Area.Id == id;
        }

        /// <summary>
        /// 判断服务器分组是否满足
        /// </summary>
        /// <param name="distId"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsDistJoin(int distId)
        {
            // Checks only this config's own dists, not the group's shared set.
            return Dists.ContainsKey(distId);
        }

        /// <summary>
        /// 判断是否是第一个Dist
        /// </summary>
        /// <param name="distId">Dist Id</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsFirstDist(int distId)
        {
            return m_FirstDist == distId;
        }

        /// <summary>
        /// 获取匹配到的区服
        /// </summary>
        /// <param name="distId">区服Id</param>
        public GameServerConfig GetDist(int distId)
        {
            // Null when this config did not select the dist.
            if (Dists.TryGetValue(distId, out var result))
            {
                return result;
            }

            return default;
        }

        #region Private Methods

        private void Parse(PlayServiceCategory.Group group, DData data)
        {
            // A missing or blank rule leaves Dists empty and m_FirstDist at 0.
            var rule = data.QueryString("rule", null);
            if (!string.IsNullOrWhiteSpace(rule))
            {
                var serverCount = GameServerConfigCategory.Instance.Count;
                // Tokens are trimmed and empty ones are dropped, so "1-3, 7,,2*" becomes "1-3",
                // "7" and "2*".
                var ids = rule.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                foreach (var idText in ids)
                {
                    // A bare "*" takes every dist not yet claimed in the group. The break then
                    // ends parsing, so any tokens after it are ignored.
                    if (idText == "*")
                    {
                        // Capacity is sized to the number of servers the group has not yet
                        // claimed.
                        Dists.EnsureCapacity(serverCount - group.Dists.Count);
                        foreach (var kv in GameServerConfigCategory.Instance.Dists)
                        {
                            if (group.Dists.Add(kv.Key))
                            {
                                Dists[kv.Key] = kv.Value;
                            }
                        }

                        break;
                    }

                    // A token "N*" selects every dist whose Group equals N, so "2*" takes all
                    // dists in group 2. A non-numeric prefix such as "x*" throws FormatException.
                    if (idText.EndsWith('*'))
                    {
                        if (!int.TryParse(idText.AsSpan(0, idText.Length - 1), out var serverGroup))
                        {
                            throw new FormatException($"Bad {nameof(PlayServiceConfig)} rule of {idText} in {rule}");
                        }

                        Dists.EnsureCapacity(GameServerConfigCategory.Instance.GetGroupNum(serverGroup));
                        foreach (var kv in GameServerConfigCategory.Instance.Dists)
                        {
                            if (kv.Value.Group != serverGroup) continue;
                            if (group.Dists.Add(kv.Key))
                            {
                                Dists[kv.Key] = kv.Value;
                            }
                        }
                        continue;
                    }

                    // A token "s-e" is an inclusive range: "3-5" tries ids 3, 4 and 5. A
                    // non-numeric part, including an empty one as in "3-", throws.
                    if (idText.Contains('-'))
                    {
                        var region = idText.Split('-', StringSplitOptions.TrimEntries);
                        if (!int.TryParse(region[0], out var s))
                        {
                            throw new FormatException($"Bad {nameof(PlayServiceConfig)} rule of {idText} in {rule}");
                        }

                        if (!int.TryParse(region[1], out var e))
                        {
                            throw new FormatException($"Bad {nameof(PlayServiceConfig)} rule of {idText} in {rule}");
                        }

                        // Capacity is capped at the server count, so a wide range such as 1-100000
                        // does not over-allocate.
                        Dists.EnsureCapacity(Math.Min(e - s + 1, serverCount));
                        for (var i = s; i <= e; ++i)
                        {
                            var v = GameServerConfigCategory.Instance.GetDist(i);
                            // Ids in the range that have no game-server config are skipped, as are
                            // ids already claimed in the group.
                            if (v != null && group.Dists.Add(i))
                            {
                                Dists[i] = v;
                            }
                        }

                        continue;
                    }

                    {
                        // Any other token must be a single integer id; otherwise it throws
                        // FormatException.
                        if (!int.TryParse(idText, out int intId))
                        {
                            throw new FormatException($"Bad {nameof(PlayServiceConfig)} rule of {idText} in {rule}");
                        }

                        var v = GameServerConfigCategory.Instance.GetDist(intId);
                        if (v != null && group.Dists.Add(intId))
                        {
                            Dists[intId] = v;
                        }

                        continue;
                    }
                }

                // Takes only the first key Dists enumerates, then stops.
                foreach (var kv in Dists)
                {
                    m_FirstDist = kv.Key;
                    break;
                }
            }
        }

        #endregion
    }
}
