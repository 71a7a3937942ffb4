/*
 * Holds one draw level's rows. Select picks among all of them by Weight, SelectGuard only among
 * the Big rows, and CheckBigReward tells whether a row id is one of this group's big prizes.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 圣物宝库一个抽奖等级的奖品：按权重抽，保底时只在大奖（Big）中抽
	/// </summary>
	public class HolyVaultDrawGroupConfig
	{
		public readonly List<HolyVaultDrawConfig> Configs = new List<HolyVaultDrawConfig>();

		public HolyVaultDrawConfig Select(RandomX random)
		{
			return random.Select(Configs, c => c.Weight);
		}

		public HolyVaultDrawConfig SelectGuard(RandomX random)
		{
			return random.Select(Configs.FindAll(c => c.Big), c => c.Weight);
		}

		public bool CheckBigReward(int id)
		{
			return Configs.Exists(c => c.Id == id && c.Big);
		}
	}
}
