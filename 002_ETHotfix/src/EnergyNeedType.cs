using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 当前寻路能量需求类型
	/// </summary>
	public enum EnergyNeedType
	{
		/// <summary>
		/// Values are explicit from 0 to 2.
		/// </summary>
		EnergyFree = 0,  // 探索免能量
		Energy  = 1,     // 探索需要能量
		EnergyAll = 2    // 全局都需要能量
	}
}
