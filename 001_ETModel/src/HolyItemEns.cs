/*
 * Role entity for a holy item. Its integer ID is parsed from the index in OnCreated, and its level
 * is kept under "lv" with a default of 0.
 */
namespace ETModel
{
	public class HolyItemEns : IRoleEntity
	{
		public static HolyItemEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new HolyItemEns (container, index, db, isDirty);
		}
		
		public int ID { get; protected set; }

		public int Level
		{
			get { return this.GetInt("lv", 0); }
			set { this.SetInt("lv", value); }
		}

		public HolyItemEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}
		protected override void OnCreated()
		{
			// int.Parse throws for a non-numeric index, so creation fails rather than yielding ID
			// 0.
			ID= int.Parse(m_Index);
		}
	}
}
