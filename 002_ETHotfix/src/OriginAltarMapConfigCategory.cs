/*
 * Builds grid maps for the origin altar from row configs, caches them, and answers tile queries by
 * map and coordinate. For map m, the rows have ids m*100+1 to m*100+30, and each row gives one Y
 * coordinate. A parallel environment row sits 30 ids higher, and the X_n columns of both rows give
 * the cell values. GetMapInfo builds a map through TryLoadMapInfo on its first request and stores
 * it in m_MapInfo, and every lookup method goes through GetMapInfo. Tile types are checked against
 * OriginAltarNodeConfigCategory, which must be loaded already, and a missing map, cell or match
 * comes back as 0 or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ETModel;

namespace ETHotfix
{
	[Config(AppType.AllServer | AppType.Client)]
	public class OriginAltarMapConfigCategory : IntGroupConfigCategory
	{
		/// <summary>
		/// Assigned in EndInit, so it stays null until this category has finished loading.
		/// </summary>
		public static OriginAltarMapConfigCategory Instance;

		// 组合节点的类型（不可激活、不计费）；编号为推测
		public const int AssembleNodeConfigId = 99;

		/// <summary>
		/// Number of X columns read per row in TryLoadMapInfo, giving X from 0 to 29.
		/// </summary>
		private static int s_MaxCell = 30;
		/// <summary>
		/// Cache of built maps keyed by map number. A map is only added when it produced at least
		/// one node, so an empty map is rebuilt and logged again on every request.
		/// </summary>
		private Dictionary<int, OriginAltarMapInfo> m_MapInfo = new Dictionary<int, OriginAltarMapInfo>();

		public OriginAltarMapInfo GetMapInfo(int map)
		{
			if (m_MapInfo.TryGetValue(map, out var result))
			{
				return result;
			}

			// On a miss the map is built from its rows. A second lookup is needed because loading
			// may leave nothing cached.
			TryLoadMapInfo(map);

			if (m_MapInfo.TryGetValue(map, out result))
			{
				return result;
			}

			return null;
		}

		// 通过KEY获得地图砖块类型
		public int GetMapNodeType(int key)
		{
			// Decodes a packed key as map*10000 + x*100 + y, so x and y must each be below 100.
			// For example, 30512 gives map 3, x 5 and y 12.
			var coordinate = new Vector2Int(key / 100 % 100, key % 100);
			return GetMapNodeType(key / 10000, coordinate);
		}

		// 通过XY获得地图砖块类型
		public int GetMapNodeType(int map, int x, int y)
		{
			var coordinate = new Vector2Int(x, y);
			return GetMapNodeType(map, coordinate);
		}

		// 通过XY获得地图砖块类型
		public int GetMapNodeType(int map, Vector2Int coordinate)
		{
			var mapInfo = GetMapInfo(map);
			// Returns 0 both for an unknown map and for a cell that has no node, so 0 means no
			// tile.
			if (mapInfo == null)
			{
				return 0;
			}
			var node = mapInfo.GetNode(coordinate);
			if (node == null)
			{
				return 0;
			}
			return node.Type;
		}

		private void TryLoadMapInfo(int map)
		{
			// Keeps a map that is already cached from being rebuilt.
			if (m_MapInfo.ContainsKey(map))
			{
				return;
			}
			var mapInfo = new OriginAltarMapInfo();
			mapInfo.Init();
			mapInfo.Map = map;
			// Row ids run from map*100+1 to map*100+30. For map 3 that is 301 to 330, with
			// environment rows 331 to 360.
			for (int i = map * 100 + 1; i <= map * 100 + 30; i++)
			{
				var mapLineConfig = Get(i);
				var environmentConfig = Get(i + 30);
				// A missing layout row skips its whole Y line.
				if (mapLineConfig == null)
				{
					continue;
				}

				for (int x = 0; x < s_MaxCell; x++)
				{
					var mapType = mapLineConfig.QueryInt(GetCellKey(x));
					var environmentType = environmentConfig.QueryInt(GetCellKey(x));
					// A cell where both the layout and environment values are 0 is treated as
					// empty and gets no node.
					if (mapType == 0 && environmentType == 0)
					{
						continue;
					}

					// The node type is the map number followed by the cell value, joined as
					// digits, so map 3 with cell value 12 gives type 312. A cell with only an
					// environment value gets type 0.
					var type = mapType != 0 ? int.Parse($"{map}{mapType}") : 0;
					// An unknown type is only logged; the node is still added with that type.
					if (mapType != 0 && !CheckNodeType(type))
					{
						Log.Error($"Map tile type is error : 【{map}-{mapType}-{GetCellKey(x)}】");
					}

					var node = new OriginAltarMapNodeInfo();
					node.X = x;
					// Y comes from the last two digits of the row id, so row 305 gives Y 5. Y runs
					// from 1 to 30, while X starts at 0.
					node.Y = mapLineConfig.Id % 100;
					node.Type = type;
					node.Environment = environmentType;
					mapInfo.SetNode(node.Coordinate(), node);
				}
			}
			// Nothing is cached for a map with no nodes, so GetMapInfo returns null for it.
			if (mapInfo.Nodes.Count == 0)
			{
				Log.Error($"Map info is empty : {map}");
				return;
			}
			m_MapInfo.Add(map, mapInfo);
		}

		/// <summary>
		/// Column name read for a given X, for example X_7.
		/// </summary>
		private string GetCellKey(int x)
		{
			return $"X_{x}";
		}

		private bool CheckNodeType(int type)
		{
			var config = OriginAltarNodeConfigCategory.Instance.Get(type);
			return config != null;
		}

		/// <summary>
		/// Returns the key of a node with the given type, or 0 if the map or type is missing. If
		/// several nodes share the type, the first one met while enumerating the dictionary wins.
		/// </summary>
		public int GetMapNodeKey(int map, int type)
		{
			var mapInfo = GetMapInfo(map);
			if (mapInfo == null)
			{
				return 0;
			}

			foreach (var nodeInfo in mapInfo.Nodes.Values)
			{
				if (nodeInfo.Type == type)
				{
					return OriginAltarMapInfo.GetNodeKey(map, nodeInfo.Coordinate());
				}
			}

			return 0;
		}

		// 获取地图起点
		public int GetBeginMapNodeKey(int map)
		{
			var mapInfo = GetMapInfo(map);
			if (mapInfo == null)
			{
				return 0;
			}

			// The start is the first node whose node config has Begin set. A node whose type has
			// no node config is passed over.
			foreach (var nodeInfo in mapInfo.Nodes.Values)
			{
				var config = OriginAltarNodeConfigCategory.Instance.Get(nodeInfo.Type);
				if (config != null && config.Begin)
				{
					return OriginAltarMapInfo.GetNodeKey(map, nodeInfo.Coordinate());
				}
			}
			return 0;
		}

		public override Type ConfigType { get { return typeof(OriginAltarMapConfig); } }
		public override string ConfigFile { get { return @"OriginAltar/OriginAltarMapConfig"; } }

		public override void EndInit()
		{
			// Publishes this instance only after the base load has finished.
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One row of the map table: Group plus the cell columns X_0 to X_20, each filled lazily on the
	/// first property read.
	/// </summary>
	public class OriginAltarMapConfig : IntGroupConfig
	{
		protected int m_Group;

		protected int m_X_0;

		protected int m_X_1;

		protected int m_X_2;

		protected int m_X_3;

		protected int m_X_4;

		protected int m_X_5;

		protected int m_X_6;

		protected int m_X_7;

		protected int m_X_8;

		protected int m_X_9;

		protected int m_X_10;

		protected int m_X_11;

		protected int m_X_12;

		protected int m_X_13;

		protected int m_X_14;

		protected int m_X_15;

		protected int m_X_16;

		protected int m_X_17;

		protected int m_X_18;

		protected int m_X_19;

		protected int m_X_20;

		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }

		public int X_0 { get { Initialize(); return m_X_0; } protected set { m_X_0 = value; } }

		public int X_1 { get { Initialize(); return m_X_1; } protected set { m_X_1 = value; } }

		public int X_2 { get { Initialize(); return m_X_2; } protected set { m_X_2 = value; } }

		public int X_3 { get { Initialize(); return m_X_3; } protected set { m_X_3 = value; } }

		public int X_4 { get { Initialize(); return m_X_4; } protected set { m_X_4 = value; } }

		public int X_5 { get { Initialize(); return m_X_5; } protected set { m_X_5 = value; } }

		public int X_6 { get { Initialize(); return m_X_6; } protected set { m_X_6 = value; } }

		public int X_7 { get { Initialize(); return m_X_7; } protected set { m_X_7 = value; } }

		public int X_8 { get { Initialize(); return m_X_8; } protected set { m_X_8 = value; } }

		public int X_9 { get { Initialize(); return m_X_9; } protected set { m_X_9 = value; } }

		public int X_10 { get { Initialize(); return m_X_10; } protected set { m_X_10 = value; } }

		public int X_11 { get { Initialize(); return m_X_11; } protected set { m_X_11 = value; } }

		public int X_12 { get { Initialize(); return m_X_12; } protected set { m_X_12 = value; } }

		public int X_13 { get { Initialize(); return m_X_13; } protected set { m_X_13 = value; } }

		public int X_14 { get { Initialize(); return m_X_14; } protected set { m_X_14 = value; } }

		public int X_15 { get { Initialize(); return m_X_15; } protected set { m_X_15 = value; } }

		public int X_16 { get { Initialize(); return m_X_16; } protected set { m_X_16 = value; } }

		public int X_17 { get { Initialize(); return m_X_17; } protected set { m_X_17 = value; } }

		public int X_18 { get { Initialize(); return m_X_18; } protected set { m_X_18 = value; } }

		public int X_19 { get { Initialize(); return m_X_19; } protected set { m_X_19 = value; } }

		public int X_20 { get { Initialize(); return m_X_20; } protected set { m_X_20 = value; } }

		public OriginAltarMapConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Fills every field from the row on the first call and returns false once m_Initialized is
		/// set. Each property getter calls this, so reading any property triggers the load.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}

			Group = QueryInt("Group");
			X_0 = QueryInt("X_0");
			X_1 = QueryInt("X_1");
			X_2 = QueryInt("X_2");
			X_3 = QueryInt("X_3");
			X_4 = QueryInt("X_4");
			X_5 = QueryInt("X_5");
			X_6 = QueryInt("X_6");
			X_7 = QueryInt("X_7");
			X_8 = QueryInt("X_8");
			X_9 = QueryInt("X_9");
			X_10 = QueryInt("X_10");
			X_11 = QueryInt("X_11");
			X_12 = QueryInt("X_12");
			X_13 = QueryInt("X_13");
			X_14 = QueryInt("X_14");
			X_15 = QueryInt("X_15");
			X_16 = QueryInt("X_16");
			X_17 = QueryInt("X_17");
			X_18 = QueryInt("X_18");
			X_19 = QueryInt("X_19");
			X_20 = QueryInt("X_20");
			return base.Initialize();
		}
	}
}
