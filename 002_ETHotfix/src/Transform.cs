/*
 * Declares an empty Transform class, the parent parameter type of EffectFactory.Create.
 */
namespace ETHotfix
{
	public class Transform
	{
	}
}
