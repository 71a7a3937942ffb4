/*
 * Draw theme that holds a draw token count under dt. It keeps per-item exchange counts in the
 * shared static ExchangeFlag fragment value, which the two wrapper methods read and add to for a
 * given item number.
 */
namespace ETModel
{
	public class MarketDraw : Theme
	{
		public static readonly FragmentValue ExchangeFlag = new FragmentValue("0k", 10);

		public int DrawToken
		{
			get
			{
				return GetInt("dt");
			}
			set
			{
				SetInt("dt", value);
			}
		}

		public MarketDraw(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}

		public int GetExchangeTimes(int no)
		{
			return ExchangeFlag.Get(this, no);
		}

		public void AddExchangeTimes(int no, int times)
		{
			ExchangeFlag.Add(this, no, times);
		}
	}
}
