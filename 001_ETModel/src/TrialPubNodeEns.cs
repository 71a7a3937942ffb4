/*
 * A trial node that carries a partner: its instance id as a long under UnitIId and its table id as
 * an int under UnitId, both defaulting to 0, plus a static Create factory.
 */
namespace ETModel
{
	public class TrialPubNodeEns : TrialNodeEns
	{
		public long UnitIId
		{
			get { return GetLong("UnitIId", 0); }
			set { SetLong("UnitIId", value); }
		}

		/// <summary>
		/// 伙伴的表id
		/// </summary>
		public int UnitId
		{
			get { return GetInt("UnitId", 0); }
			set { SetInt("UnitId", value); }
		}
		
		public static TrialPubNodeEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new TrialPubNodeEns(container, index, db, isDirty);
		}

		public TrialPubNodeEns(DContainer container, string index, DData db, bool isDirty) 
			: base(container, index, db, isDirty)
		{
			// Do nothing
		}
	}
}
