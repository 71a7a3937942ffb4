/*
 * Role entity for an inventory item. OnCreated fixes IID from the index through RadixHelper.UID
 * and copies ClassId once from the stored "ClassId" field. The lock flag and the amount stay live
 * reads of their stored keys.
 */
using System;


namespace ETModel
{
	public class ItemEns : IRoleEntity
	{
		public static ItemEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new ItemEns (container, index, db, isDirty);
		}
	
		
		public long IID { get; protected set; }

		public int ClassId { get; protected set; }

		public bool Lock
		{
			get { return this.GetBoolean("k", false); }
			set { this.SetBoolean("k", value); }
		}

		/// <summary>
		/// Virtual so a subclass can change how the count is read or stored.
		/// </summary>
		public virtual int Amount
		{
			get { return this.GetInt("num", 0); }
			set { this.SetInt("num", value); }
		}



		public ItemEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}
		protected override void OnCreated()
		{
			// index是iid
			ClassId = GetInt("ClassId", 0);
			IID = RadixHelper.UID(this.Index);
		}
	}

}
