/*
 * Base for the welcome-back themes. It adds a startup time under sut and a down time under dot,
 * both stored as longs.
 */
namespace ETModel
{
	public class ThemeWelcomeBackBase : Theme
	{
		public long StartupTime
		{
			get
			{
				return GetLong("sut");
			}
			set
			{
				SetLong("sut", value);
			}
		}

		public long DownTime
		{
			get
			{
				return GetLong("dot");
			}
			set
			{
				SetLong("dot", value);
			}
		}

		public ThemeWelcomeBackBase(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
