/*
 * Keeps a faction's camp-war orders, stored under data key "p6", and builds two in-memory indexes
 * on top of them: each faction's orders as a list sorted by ascending Id, and each faction's
 * latest Id. RefreshOrders rebuilds both indexes from the stored entities. It trims every faction
 * to its 30 newest orders and returns the highest Id it saw, which a caller can use as a starting
 * point for new Ids. NewOrder keeps the same 30-order cap as it appends. The getters read only the
 * indexes, so RefreshOrders must run after a load before they give results.
 */
using System.Collections.Generic;

namespace ETModel
{
	public class AreaCampWarFactionOrderContainer : AGameplayContainer
	{
		public override string DataKey => "p6";

		public readonly Dictionary<int, List<AreaCampWarFactionOrder>> OrdersByFaction = new();
		public readonly Dictionary<int, int> LatestOrderIdByFaction = new();

		public AreaCampWarFactionOrderContainer(DDomain domain, DData db) : base(domain, db) { }

		/// <summary>
		/// The container calls this for each stored child, so every entry in Values is an
		/// AreaCampWarFactionOrder.
		/// </summary>
		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new AreaCampWarFactionOrder(this, index, entityDB, isDirty);
		}

		public override void Clear()
		{
			base.Clear();
			OrdersByFaction.Clear();
			LatestOrderIdByFaction.Clear();
		}

		public int RefreshOrders()
		{
			// Both indexes are rebuilt from nothing, so any order added directly to storage shows
			// up here.
			OrdersByFaction.Clear();
			LatestOrderIdByFaction.Clear();
			var maxOrderId = 0;
			foreach (AreaCampWarFactionOrder order in Values)
			{
				List<AreaCampWarFactionOrder> factionOrders;
				if (!OrdersByFaction.TryGetValue(order.FactionId, out factionOrders))
				{
					factionOrders = new List<AreaCampWarFactionOrder>(30);
					OrdersByFaction.Add(order.FactionId, factionOrders);
				}

				factionOrders.Add(order);
				if (order.Id > maxOrderId)
					maxOrderId = order.Id;
			}

			foreach (var pair in OrdersByFaction)
			{
				var factionOrders = pair.Value;
				// Sorting by Id puts the oldest orders at the front, which the trimming below and
				// NewOrder's eviction of index 0 rely on.
				factionOrders.Sort((a, b) => a.Id.CompareTo(b.Id));
				// For example, 34 orders give overCount 4, so Ids at indexes 0 to 3 are removed.
				// With 20 orders overCount is -10, and neither the loop nor RemoveRange runs.
				var overCount = factionOrders.Count - 30;
				for (int i = 0; i < overCount; i++)
				{
					// Storage is cleared first because this loop still reads the entries that
					// RemoveRange drops next.
					Remove(factionOrders[i].Index);
				}
				if (overCount > 0)
					factionOrders.RemoveRange(0, overCount);
				if (factionOrders.Count > 0)
					LatestOrderIdByFaction[pair.Key] = factionOrders[^1].Id;
			}

			return maxOrderId;
		}

		public AreaCampWarFactionOrder NewOrder(int id, int factionId, long time, string authorId,
			string authorName, int authorPost, string text)
		{
			List<AreaCampWarFactionOrder> factionOrders;
			if (!OrdersByFaction.TryGetValue(factionId, out factionOrders))
			{
				factionOrders = new List<AreaCampWarFactionOrder>(30);
				OrdersByFaction.Add(factionId, factionOrders);
			}

			// This relies on the list being sorted by Id, so index 0 is the oldest order and the
			// faction stays at 30 orders.
			if (factionOrders.Count >= 30)
			{
				var removed = factionOrders[0];
				factionOrders.RemoveAt(0);
				Remove(removed.Index);
			}

			var order = New(id.ToString(), new DData(
				"p1", factionId,
				"p2", time,
				"p3", authorId,
				"p4", authorName,
				"p5", authorPost,
				"p6", text)) as AreaCampWarFactionOrder;
			factionOrders.Add(order);
			// The latest Id is set to the given id even if it is lower than an earlier one;
			// callers are expected to pass rising ids.
			LatestOrderIdByFaction[factionId] = id;
			return order;
		}

		public int GetLatestOrderId(int factionId)
		{
			// A faction with no indexed orders gives 0.
			return LatestOrderIdByFaction.TryGetValue(factionId, out var id) ? id : 0;
		}

		public IReadOnlyList<AreaCampWarFactionOrder> GetFactionOrders(int factionId)
		{
			// The live index list is returned, so it reflects later NewOrder and RefreshOrders
			// calls. An unknown faction gets a shared empty array, and no entry is added.
			return OrdersByFaction.TryGetValue(factionId, out var orders) ? orders : System.Array.Empty<AreaCampWarFactionOrder>();
		}
	}
}
