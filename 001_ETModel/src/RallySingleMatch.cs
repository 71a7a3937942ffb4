/*
 * RallyMatch subtype that inherits its constants, join count and s_ProgValue6 progress storage.
 */
namespace ETModel
{
	public class RallySingleMatch : RallyMatch
	{
		public RallySingleMatch(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
