/*
 * Node of a flying mini-game level, read from JSON with its position, movement, size and image.
 * Init derives the JSON-ignored item number, score and direction from the image name's prefix. It
 * logs an error when the node's type and its reward do not match.
 */
using ETModel;
using LitJson.Extensions;
using UnityEngine;

namespace ETHotfix
{
	[System.Serializable]
	public class FlappyBirdNodeInfo
	{
		public int Type;
		public float X;
		public float Y;

		public float MoveX; // 移动方向
		public float MoveY; // 移动方向
		public float MaxDist; // 最大移动距离

		public float Width;
		public float Height;
		public bool IsLoop;
		public bool IsWarning; // 是否需要警告
		public string Image;
		public float Angle;
		public bool IsRound; // 是否轮回的斜向移动

		[JsonIgnore]
		public Vector3 OriginPos; // 原始坐标，用于运动计算

		[JsonIgnore]
		public int Direct; // 移动方向，1:正方向，-1：负方向

		[JsonIgnore]
		public int ItemNo;

		[JsonIgnore]
		public int ItemScore;

		/// <summary>
		/// Example: Image "Fire_01" has prefix "Fire", which gives ItemNo 2 and score 10. If Type
		/// is 1, an error is logged, because type 1 is an obstacle and must score nothing. An
		/// unknown prefix gives ItemNo 99 when Type is 1 and 0 otherwise.
		/// </summary>
		public void Init()
		{
			int itemScore = 0;
			// Uses the text before the first underscore. A name with no underscore is compared
			// whole.
			string itemType = Image.Split('_')[0];
			switch (itemType)
			{
				case "Star":
					itemScore = 1;
					ItemNo = 1;
					break;
				case "Fire":
					itemScore = 10;
					ItemNo = 2;
					break;
				case "Box":
					itemScore = 20;
					ItemNo = 3;
					// 修正宽高，需要左下角显示为xy坐标
					Width -= 10;
					Height -= 20;
					break;
				default:
					if (Type == 1)
					{
						// 障碍类型
						ItemNo = 99;
					}
					else
					{
						ItemNo = 0;
					}
					break;
			}

			ItemScore = itemScore;
			Direct = 1;
			if (Type == 1)
			{
				// 障碍节点
				if (itemScore > 0)
				{
					Log.Error($"配置了错误的障碍节点数据: [{X}-{Y}]  {Image}");
				}
			}
			else
			{
				// 奖励节点
				if (itemScore == 0)
				{
					Log.Error($"配置了错误的奖励节点数据: [{X}-{Y}]  {Image}");
				}
			}
		}
	}
}
