namespace ETHotfix
{
	using System.Collections.Generic;
	using ETModel;

	/// <summary>
	/// A payment store as the charge and order systems reach it through StoreComponent.Get
	/// (AStore implements it; the mall receipts only through this interface).
	/// </summary>
	public interface IStore
	{
		string Name { get; }

		bool CheckAvailable(Role role);

		ETTask<DData> Register(Role role, string currency, string product, int price, string giftType, int giftId, string giftName);

		ETTask<DData> ClientNotify(Role role, DData args);

		List<DData> GetMallProducts(Role role, DData args);

		ETTask<DData> RegisterMall(Role role, DData args);

		void BonusMall(Role role, in PayReceipt receipt);

		void ConsumeMall(Role role, in PayReceipt receipt);

		void RefundMall(Role role, in PayReceipt receipt);
	}
}
