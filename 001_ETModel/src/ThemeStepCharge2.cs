/*
 * ThemeStepCharge subtype that is also IFreeRewardable and adds no state.
 */
namespace ETModel
{
	public class ThemeStepCharge2 : ThemeStepCharge, IFreeRewardable
	{
		public ThemeStepCharge2(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
