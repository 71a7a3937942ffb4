using System;
using System.Collections.Generic;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The collection stele maps, one row per map line (Id map*100+y, cells X_0, X_1, ... holding
	/// the node type of CollectionSteleNodeConfig, 0 for no node), built into a map on first
	/// request as OriginAltarMapConfigCategory does (row ids and cell columns guessed from it).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectionSteleMapConfigCategory : ACategory<CollectionSteleMapConfig>
	{
		public static CollectionSteleMapConfigCategory Instance;

		private static int s_MaxCell = 30;
		private Dictionary<int, CollectionMapInfo> m_MapInfo = new Dictionary<int, CollectionMapInfo>();

		// 获取地图（首次请求时生成）；没有节点的地图返回空
		public CollectionMapInfo GetMapInfo(int map)
		{
			if (m_MapInfo.TryGetValue(map, out var result))
				return result;
			var mapInfo = new CollectionMapInfo();
			mapInfo.Init();
			mapInfo.Map = map;
			for (int y = 1; y <= s_MaxCell; y++)
			{
				var line = Get(map * 100 + y);
				if (line == null)
					continue;
				for (int x = 0; x < s_MaxCell; x++)
				{
					int type = line.QueryInt($"X_{x}");
					if (type == 0)
						continue;
					var node = new CollectionMapNodeInfo();
					node.X = x;
					node.Y = y;
					node.Type = type;
					mapInfo.SetNode(node.Coordinate(), node);
				}
			}
			if (mapInfo.Nodes.Count == 0)
			{
				Log.Error($"Collection stele map is empty : {map}");
				return null;
			}
			m_MapInfo.Add(map, mapInfo);
			return mapInfo;
		}

		// 通过KEY（CollageHelper.GetNodeKey）获得地图节点类型
		public int GetMapNodeType(int key)
		{
			var mapInfo = GetMapInfo(key / 10000);
			var node = mapInfo?.GetNode(new Vector2Int(key / 100 % 100, key % 100));
			return node == null ? 0 : node.Type;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CollectionSteleMapConfig : IConfig
	{
	}
}
