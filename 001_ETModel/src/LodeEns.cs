/*
 * Role entity for a lode, with its ID parsed from the index in OnCreated. Level, the free and paid
 * receive counts, the entry heroes and the locked heroes are kept under the stored keys "lv" and
 * p1 to p4.
 */
using System.Collections.Generic;


namespace ETModel
{
	public class LodeEns : IRoleEntity
	{
		public int ID { get; protected set; }
		
		public int Level
		{
			// Level defaults to 1 when absent, unlike the receive counters, which default to 0.
			get { return this.GetInt("lv", 1); }
			set { this.SetInt("lv", value); }
		}

		public int FreeReceiveCount
		{
			get { return this.GetInt("p1", 0); }
			set { this.SetInt("p1", value); }
		}

		public int PayReceiveCount
		{
			get { return this.GetInt("p2", 0); }
			set { this.SetInt("p2", value); }
		}

		public long[] EntryHero
		{
			get { return this.GetLongArray("p3"); }
			set { this.Set("p3", value); }
		}

		public List<long> LockHeros
		{
			get { return this.GetLongList("p4"); }
			set { this.Set("p4", value); }
		}

		public static LodeEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new LodeEns(container, index, db, isDirty);
		}
		
		public LodeEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}
		protected override void OnCreated()
		{
			ID = int.Parse(this.Index);
		}
	}
}
