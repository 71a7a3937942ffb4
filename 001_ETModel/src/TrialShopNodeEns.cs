/*
 * A trial shop node whose bought items are bit flags in one static BitFlagValue32 shared by all
 * shop nodes, set and checked per index on this node.
 */
namespace ETModel
{
	public class TrialShopNodeEns : TrialNodeEns
	{
		private static readonly BitFlagValue32 s_ShopFlag =
			new BitFlagValue32(encode: "0a", length: 1);

		/// <summary>
		/// isBuy defaults to true, and its value is passed through as the flag value for that
		/// index.
		/// </summary>
		public void SetShopFlag(int index, bool isBuy = true)
		{
			s_ShopFlag.Set(this, index, isBuy);
		}

		public bool CheckShopFlag(int index)
		{
			return s_ShopFlag.Check(this, index);
		}
		
		public static TrialShopNodeEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new TrialShopNodeEns(container, index, db, isDirty);
		}

		public TrialShopNodeEns(DContainer container, string index, DData db, bool isDirty) 
			: base(container, index, db, isDirty)
		{
			// Do nothing
		}
	}
}
