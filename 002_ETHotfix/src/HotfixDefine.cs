/*
 * Declares the delegate for async buff handlers, given buff data and isAdd.
 */
using ETModel;

namespace ETHotfix
{
	public delegate ETVoid AsyncExecuteBuff(BuffData buffData, bool isAdd);
}
