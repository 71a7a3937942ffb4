/*
 * Role entity for a hero spirit whose integer ID packs a plan number and a config id. OnCreated
 * derives ID from the index, and Plan and ClassId unpack it. Star, the active flag and the wish
 * flag live in the stored data, while Achieve is kept only on the object. After each base refresh,
 * the static AfterEnsRefreshProxy hook, which all instances share, receives the entity and the new
 * data.
 */
using System;

namespace ETModel
{
	public class HeroSpiritEns : IRoleEntity
	{
		public static Action<HeroSpiritEns, DData, bool> AfterEnsRefreshProxy;

		/// <summary>
		/// The two values are packed with a factor of 10000, so plan 3 and configId 125 give 30125.
		/// Plan and ClassId unpack this correctly only while configId stays between 0 and 9999.
		/// </summary>
		public static int GetEnsId(int plan, int configId)
		{
			return plan * 10000 + configId;
		}
		
		/// <summary>Get plan id from HeroSpiritEns.ID</summary>
		public int Plan { get { return this.ID / 10000; } }

		/// <summary>Get configId from HeroSpiritEns.ID</summary>
		public int ClassId { get { return this.ID % 10000; } }

		public int ID { get; protected set; }

		public int Achieve { get; set; }

		public bool IsActive
		{
			get { return this.GetBoolean("a", false); }
			set { this.SetBoolean("a", value); }
		}

		public int Star 
		{
			get { return this.GetInt("st", 0); }
			set { this.SetInt("st", value); }
		}

		public bool IsWish
		{
			get { return this.GetBoolean("w", false); }
			set { this.SetBoolean("w", value); }
		}

		public HeroSpiritEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}

        protected override void OnCreated()
        {
			// index是uid 注意uid由plan和configid组成
			ID = (int)RadixHelper.UID(this.m_Index); 
			
			// 满星觉醒
			Achieve = 0;
		}

		protected override void OnRefresh(DData data, bool incremental)
		{
			base.OnRefresh(data, incremental);
			AfterEnsRefreshProxy?.Invoke(this, data, incremental);
		}


		public override void Init()
		{
			base.Init();
		}

		public static HeroSpiritEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new HeroSpiritEns(container, index, db, isDirty);
		}
	}

}
