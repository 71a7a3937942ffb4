/*
 * Adds nothing to IceSnowVip beyond forwarding the constructor arguments.
 */
namespace ETModel
{
	/// <summary>
	/// 新春喜财神Vip
	/// </summary>
	public class SpringVip : IceSnowVip
	{
		
		public SpringVip(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
			
		}
	}
}
