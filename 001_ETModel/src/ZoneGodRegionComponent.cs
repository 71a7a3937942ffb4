using System;
using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 神域争夺赛
	/// </summary>
	public class ZoneGodRegionComponent : SingleComponent<ZoneGodRegionComponent>
	{
		/// <summary>
		/// 数据管理
		/// </summary>
		public ZoneGod Data;

		/// <summary>
		/// 流程调度
		/// </summary>
		public ChainTimer Timer = null;

		/// <summary>
		/// 扫描器
		/// </summary>
		public Scanner Scanner = null;

		/// <summary>
		/// 占领中队列
		/// </summary>
		public HashSet<int> BusyList = new HashSet<int>();

		/// <summary>
		/// 神域战报
		/// </summary>
		public Dictionary<long, ZoneGodRegionBattle> Battles = new Dictionary<long, ZoneGodRegionBattle>();

		/// <summary>
		/// 战报定时器ID（搜集所有玩家神域祝福的定时器）
		/// </summary>
		public long BlessTimerId = 0;

		/// <summary>
		/// 战报定时器
		/// </summary>
		public Action BlessTimer = null;

		/// <summary>
		/// 搜集玩家祝福
		/// </summary>
		public void ScanBless()
		{
			// This does nothing until a callback is assigned to BlessTimer; each call runs the
			// assigned callback once.
			BlessTimer?.Invoke();
		}
	}

	/// <summary>
	/// 战报
	/// </summary>
	public class ZoneGodRegionBattle
	{
		/// <summary>
		/// 战报ID
		/// </summary>
		public long Id;

		/// <summary>
		/// 进攻方
		/// </summary>
		public long Attacker;

		/// <summary>
		/// 进攻方段位
		/// </summary>
		public int AtkRank;

		/// <summary>
		/// 进攻方战力
		/// </summary>
		public long AtkPower;

		/// <summary>
		/// 进攻方名称
		/// </summary>
		public string AtkName;

		/// <summary>
		/// 防守方
		/// </summary>
		public long Defender;

		/// <summary>
		/// 防守方段位
		/// </summary>
		public int DefRank;

		/// <summary>
		/// 防守方战力
		/// </summary>
		public long DefPower;

		/// <summary>
		/// 防守方名称
		/// </summary>
		public string DefName;

		/// <summary>
		/// 是否胜利
		/// </summary>
		public bool IsWin;

		/// <summary>
		/// 是否机器人
		/// </summary>
		public bool IsRobot;

		/// <summary>
		/// 过期时间
		/// </summary>
		public long ExpiredTime;
	}
}/// namespace ETModel
