using System;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	/// <summary>
	/// The secret map nodes (events): their type and sub type, the chain they move on (NextId,
	/// LocalId), the points they act on, the items they take and the rewards and finish value they
	/// give, and for battles their level (LvID) or layers (LvCount).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SecretMapConfigCategory : ACategory<SecretMapConfig>
	{
		public static SecretMapConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public partial class SecretMapConfig : IConfig
	{
		protected int m_Chapter;
		protected int m_Type;
		protected int m_SubType;
		protected int m_NextId;
		protected int m_LocalId;
		protected bool m_IsGroup;
		protected bool m_IsObstacle;
		protected bool m_KeepPrefab;
		protected string m_Prefab;
		protected string m_Effect;
		protected int[] m_FromPoints;
		protected int[] m_ToPoints;
		protected int[] m_SubPoint;
		protected int m_SubAround;
		protected int[] m_NeedItems;
		protected int m_NeedCount;
		protected string m_NeedTip;
		protected int[] m_Rewards;
		protected int m_FinishValue;
		protected int m_LvID;
		protected int m_LvType;
		protected int m_LvCount;
		protected DData m_LvRewards;
		protected float m_Dist;
		protected float m_Speed;
		protected string[] m_BuffIcons;
		protected string[] m_BuffKeys;
		protected float[] m_BuffValues;
		protected int[] m_PrePoints;

		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		// SecretMapEventType
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		// 按Type：SecretMapCaseType、SecretMapOptionType、SecretMapSpecialType、SGamePointType
		public int SubType { get { Initialize(); return m_SubType; } protected set { m_SubType = value; } }
		public int NextId { get { Initialize(); return m_NextId; } protected set { m_NextId = value; } }
		public int LocalId { get { Initialize(); return m_LocalId; } protected set { m_LocalId = value; } }
		public bool IsGroup { get { Initialize(); return m_IsGroup; } protected set { m_IsGroup = value; } }
		public bool IsObstacle { get { Initialize(); return m_IsObstacle; } protected set { m_IsObstacle = value; } }
		public bool KeepPrefab { get { Initialize(); return m_KeepPrefab; } protected set { m_KeepPrefab = value; } }
		public string Prefab { get { Initialize(); return m_Prefab; } protected set { m_Prefab = value; } }
		public string Effect { get { Initialize(); return m_Effect; } protected set { m_Effect = value; } }
		// 坐标对 x,y,...
		public int[] FromPoints { get { Initialize(); return m_FromPoints; } protected set { m_FromPoints = value; } }
		public int[] ToPoints { get { Initialize(); return m_ToPoints; } protected set { m_ToPoints = value; } }
		public int[] SubPoint { get { Initialize(); return m_SubPoint; } protected set { m_SubPoint = value; } }
		public int SubAround { get { Initialize(); return m_SubAround; } protected set { m_SubAround = value; } }
		// Mat：道具id列表；MultiMat：道具id,数量,...
		public int[] NeedItems { get { Initialize(); return m_NeedItems; } protected set { m_NeedItems = value; } }
		public int NeedCount { get { Initialize(); return m_NeedCount; } protected set { m_NeedCount = value; } }
		public string NeedTip { get { Initialize(); return m_NeedTip; } protected set { m_NeedTip = value; } }
		// 道具id,数量,...
		public int[] Rewards { get { Initialize(); return m_Rewards; } protected set { m_Rewards = value; } }
		public int FinishValue { get { Initialize(); return m_FinishValue; } protected set { m_FinishValue = value; } }
		public int LvID { get { Initialize(); return m_LvID; } protected set { m_LvID = value; } }
		public int LvType { get { Initialize(); return m_LvType; } protected set { m_LvType = value; } }
		public int LvCount { get { Initialize(); return m_LvCount; } protected set { m_LvCount = value; } }
		// 按层（"1","2",...）的奖励列表：itemId、num；没有时为null
		public DData LvRewards { get { Initialize(); return m_LvRewards; } protected set { m_LvRewards = value; } }
		public float Dist { get { Initialize(); return m_Dist; } protected set { m_Dist = value; } }
		public float Speed { get { Initialize(); return m_Speed; } protected set { m_Speed = value; } }
		// The callers only compare the three lengths; the element types are guessed.
		public string[] BuffIcons { get { Initialize(); return m_BuffIcons; } protected set { m_BuffIcons = value; } }
		public string[] BuffKeys { get { Initialize(); return m_BuffKeys; } protected set { m_BuffKeys = value; } }
		public float[] BuffValues { get { Initialize(); return m_BuffValues; } protected set { m_BuffValues = value; } }
		// 前置点：须先完成的节点位置（SecretMapLvInfo.Vec2Int），列名为推测
		public int[] PrePoints { get { Initialize(); return m_PrePoints; } protected set { m_PrePoints = value; } }

		/// <summary>
		/// Whether the nodes this event waits on (PrePoints) are done on the player's map; true when it
		/// waits on none.
		/// </summary>
		public bool CheckPrePoint(Player player, int chapter, int map)
		{
			if (PrePoints == null)
				return true;
			foreach (int point in PrePoints)
			{
				SecretMapNodeEns node = player.SecretMapNodeContainer?.GetNode(chapter, map, point);
				if (node == null || !node.IsDone)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Whether the nodes at the (x, y) pairs of points are done on the player's map (the
		/// PreTrigger special's ToPoints); true for none.
		/// </summary>
		public bool CheckFinishItems(Player player, int[] points)
		{
			if (points == null)
				return true;
			SecretMapInfo info = player.SecretMapInfo;
			for (int i = 0; i + 1 < points.Length; i += 2)
			{
				int pos = SecretMapLvInfo.Vec2Int(new Vector2Int(points[i], points[i + 1]));
				SecretMapNodeEns node = player.SecretMapNodeContainer?.GetNode(info.Chapter, info.Map, pos);
				if (node == null || !node.IsDone)
					return false;
			}
			return true;
		}

		/// <summary>
		/// The level of a nest's layer (from 1): the layers' levels follow LvID (a guess from the
		/// columns, which give one level id and the layer count).
		/// </summary>
		public int GetLayerLv(int layer)
		{
			return LvID + layer - 1;
		}

		/// <summary>
		/// The rewards (item, count pairs) of a nest's layer without LvRewards: its Rewards, each layer.
		/// </summary>
		public int[] GetLayerRewards(int layer)
		{
			return Rewards ?? Array.Empty<int>();
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Chapter = QueryInt("Chapter");
			Type = QueryInt("Type");
			SubType = QueryInt("SubType");
			NextId = QueryInt("NextId");
			LocalId = QueryInt("LocalId");
			IsGroup = QueryBoolean("IsGroup");
			IsObstacle = QueryBoolean("IsObstacle");
			KeepPrefab = QueryBoolean("KeepPrefab");
			Prefab = QueryString("Prefab");
			Effect = QueryString("Effect");
			FromPoints = QueryIntArrayS("FromPoints");
			ToPoints = QueryIntArrayS("ToPoints");
			SubPoint = QueryIntArrayS("SubPoint");
			SubAround = QueryInt("SubAround");
			NeedItems = QueryIntArrayS("NeedItems");
			NeedCount = QueryInt("NeedCount");
			NeedTip = QueryString("NeedTip");
			Rewards = QueryIntArrayS("Rewards");
			FinishValue = QueryInt("FinishValue");
			LvID = QueryInt("LvID");
			LvType = QueryInt("LvType");
			LvCount = QueryInt("LvCount");
			LvRewards = QueryData("LvRewards");
			Dist = QueryFloat("Dist");
			Speed = QueryFloat("Speed");
			BuffIcons = QueryStringArrayS("BuffIcons");
			BuffKeys = QueryStringArrayS("BuffKeys");
			BuffValues = QueryFloatArrayS("BuffValues");
			PrePoints = QueryIntArrayS("PrePoints");
			return base.Initialize();
		}
	}
}
