using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A buff type's handler that returns nothing (BuffHelper registers the handlers by the buff
	/// type's name); isAdd tells whether the buff is being applied or removed.
	/// </summary>
	public delegate void ExecuteBuff(BuffData buffData, bool isAdd);
}
