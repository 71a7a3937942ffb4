/*
 * Keeps a role's monthly data under "monthly": last claim time, monthly charge and a gift-pack
 * sub-record. Status bits live in a BitFlagValue32, and per-id counts live in a FragmentValue
 * reached through one-line Get/Set/Add/Sub wrappers.
 */
namespace ETModel
{
	public class MonthlyData : IRoleObject
	{
		private static readonly BitFlagValue32 s_StatusFlag = new BitFlagValue32("0a", 1);

		/// <summary>
		/// A FragmentValue, not the 32 variant used for the status bits, on its own key "0m".
		/// </summary>
		private static readonly FragmentValue s_EmallValue = new FragmentValue("0m", 5);

		// 已购买广告特权
		public const int AdsPrivilegePurchased = 1;

		public override string DataKey
		{
			get { return "monthly"; }
		}


		//最后领取时间
		public long Time
		{
			get { return GetLong("time", 0); }
			set { SetLong("time", value); }
		}


		//月度充值
		public int Charge
		{
			get { return GetInt("cv", 0); }
			set { SetInt("cv", value); }
		}


		//不解散大礼包
		public DData DismissGoods
		{
			get { return GetData("p1"); }
			set { SetData("p1", value); }
		}



		//月卡周年惊喜大礼包每月根据当前星期赠送
		public bool CheckStatus(int no)
		{
			return s_StatusFlag.Check(this, no);
		}
		public void SetStatus(int no, bool flag = true)
		{
			// flag defaults to true; pass false to clear bit no.
			s_StatusFlag.Set(this, no, flag);
		}



		public int GetEmall(int id) { return s_EmallValue.Get(this, id); }
		public void SetEmall(int id, int times) { s_EmallValue.Set(this, id, times); }
		/// <summary>
		/// times defaults to 1 for Add and Sub; SubEmall discards whatever Sub returns.
		/// </summary>
		public void AddEmall(int id, int times = 1) { s_EmallValue.Add(this, id, times); }
		public void SubEmall(int id, int times = 1) { s_EmallValue.Sub(this, id, times); }



		public MonthlyData(DDomain domain, DData db) : base(domain, db, true, true) { }
	}
}
