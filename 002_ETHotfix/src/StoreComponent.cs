namespace ETHotfix
{
	using System.Collections.Generic;
	using ETModel;

	/// <summary>
	/// The payment stores by their names, one of each AStore subclass (StoreComponentSystem.Load).
	/// </summary>
	public class StoreComponent : SingleComponent<StoreComponent>
	{
		public readonly Dictionary<string, IStore> Stores = new Dictionary<string, IStore>();

		/// <summary>
		/// The store of that name, or null (no name or no such store).
		/// </summary>
		public IStore Get(string name)
		{
			if (name == null || !this.Stores.TryGetValue(name, out IStore store))
			{
				return null;
			}

			return store;
		}
	}
}
