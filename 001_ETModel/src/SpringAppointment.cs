/*
 * Reuses ThemeTask unchanged; the constructor only forwards its arguments to the base.
 */
namespace ETModel
{
	/// <summary>
	/// 新春预约, 新春登录的布偶数据
	/// </summary>
	public class SpringAppointment : ThemeTask
	{
		public SpringAppointment(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
		}
	}
}
