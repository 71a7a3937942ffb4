/*
 * Theme subtype with no added members; the constructor only forwards arguments.
 */
namespace ETModel
{
	public class SpringOutingSurprise : Theme
	{
		public SpringOutingSurprise(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
