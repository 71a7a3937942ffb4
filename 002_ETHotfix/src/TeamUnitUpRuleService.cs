/*
 * Carries the input and output of a team unit upgrade check: a slot-count callback and a replay
 * flag in; an error and any previous slot and team out.
 */
using System;

namespace ETHotfix
{
	/// <summary>队伍伙伴升级规则判定（纯领域逻辑，不收发包、不操作容器）。</summary>
	public sealed class TeamUnitUpRuleContext
	{
		/// <summary>按队伍类型读取指定装备位的弱位/强位已吞噬数量（含对应武魂位技能加成）。</summary>
		public Func<TeamEns, long, int, bool, (int Weak, int Strong)> GetSlotMulti { get; set; }
		// 仅供 save replay 使用：两套布阵已经相同的老装备只追平经验，不重复扣减材料。
		public bool IsFinalFormationReplay { get; set; }
	}

	public sealed class TeamUnitUpRuleResult
	{
		public string Error { get; set; }
		public int OldSlot { get; set; }
		public int OldTeamNo { get; set; }

		/// <summary>
		/// A nonzero old slot marks a swap.
		/// </summary>
		public bool IsSwap => OldSlot != 0;
		public bool Success => Error == null;
	}
}
