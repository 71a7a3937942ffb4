/*
 * Adds nothing to IceSnowVip; the constructor only forwards the container, index and data.
 */
namespace ETModel
{
	/// <summary>
	/// 周年Vip
	/// </summary>
	public class AnniversaryVip : IceSnowVip
	{
		public AnniversaryVip(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
		}
	}
}
