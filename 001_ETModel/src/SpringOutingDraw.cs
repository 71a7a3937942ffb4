/*
 * Draw-task theme that uses the same draw pool (dp) and draw count (dc) keys as IceSnowDraw.
 */
namespace ETModel
{
	public class SpringOutingDraw : ThemeDrawTask
	{
		public int DrawPool
		{
			get { return GetInt("dp"); }
			set { SetInt("dp", value); }
		}

		public int DrawCount
		{
			get { return GetInt("dc"); }
			set { SetInt("dc", value); }
		}

		public SpringOutingDraw(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
