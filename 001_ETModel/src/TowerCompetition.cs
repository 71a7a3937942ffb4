/*
 * Theme subtype with no added members; the constructor only forwards arguments.
 */
namespace ETModel
{
	public class TowerCompetition : Theme
	{
		public TowerCompetition(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
