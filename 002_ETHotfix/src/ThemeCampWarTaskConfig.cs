/*
 * Holds one row of the camp-war task table and exposes its columns as read-only properties that
 * load on first use. Every getter calls Initialize first. On its first effective run, Initialize
 * reads all eleven columns by name through QueryInt, stores them in the protected fields, and then
 * hands off to the base Initialize. Once m_Initialized is true, getters skip the queries and
 * return the cached field, so callers may read properties in any order.
 */
namespace ETHotfix
{
	public class ThemeCampWarTaskConfig: ThemeTaskConfig
	{
		//分组
		protected int m_Group;
		/// <summary>
		/// Overrides the base task property. Like every getter here, it calls Initialize before
		/// returning, so the very first read of any property fills every field at once.
		/// </summary>
		public override int Group
		{
			get
			{
				this.Initialize();
				return this.m_Group;
			}
			protected set
			{
				this.m_Group = value;
			}
		}

		//顺序
		protected int m_Order;
		/// <summary>
		/// Order and the BonusType, BonusId and BonusNum properties below are not overrides. They
		/// are only reachable through a ThemeCampWarTaskConfig reference.
		/// </summary>
		public int Order
		{
			get
			{
				this.Initialize();
				return this.m_Order;
			}
			protected set
			{
				this.m_Order = value;
			}
		}

		protected int m_TaskId;
		public override int TaskId
		{
			get
			{
				this.Initialize();
				return this.m_TaskId;
			}
			protected set
			{
				this.m_TaskId = value;
			}
		}

		//类型
		protected int m_Cond;
		public override int Cond
		{
			get
			{
				this.Initialize();
				return this.m_Cond;
			}
			protected set
			{
				this.m_Cond = value;
			}
		}

		protected int m_TaskArg;
		public override int TaskArg
		{
			get
			{
				this.Initialize();
				return this.m_TaskArg;
			}
			protected set
			{
				this.m_TaskArg = value;
			}
		}
		
		//奖励类型1
		protected int m_BonusType1;
		public int BonusType1
		{
			get
			{
				this.Initialize();
				return this.m_BonusType1;
			}
			protected set
			{
				this.m_BonusType1 = value;
			}
		}

		//奖励ID1
		protected int m_BonusId1;
		public int BonusId1
		{
			get
			{
				this.Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}

		//奖励数量1
		protected int m_BonusNum1;
		public int BonusNum1
		{
			get
			{
				this.Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}

		//奖励类型2
		protected int m_BonusType2;
		public int BonusType2
		{
			get
			{
				this.Initialize();
				return this.m_BonusType2;
			}
			protected set
			{
				this.m_BonusType2 = value;
			}
		}

		//奖励ID2
		protected int m_BonusId2;
		public int BonusId2
		{
			get
			{
				this.Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}

		//奖励数量2
		protected int m_BonusNum2;
		public int BonusNum2
		{
			get
			{
				this.Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}

		/// <summary>
		/// m_HasBonus is set at construction, before any column is read, so the flag holds even for
		/// a row that has not been initialized yet.
		/// </summary>
		public ThemeCampWarTaskConfig()
		{
			this.m_HasBonus = true;
		}

		/// <summary>
		/// Returns false when the row is already initialized. Otherwise it fills the fields and
		/// returns whatever the base Initialize returns.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			// These assignments go through the protected setters, which write the fields directly
			// and never call Initialize, so loading cannot re-enter this method.
			this.Group = this.QueryInt("Group");
			this.Order = this.QueryInt("Order");
			this.TaskId = this.QueryInt("TaskId");
			this.Cond = this.QueryInt("Cond");
			this.TaskArg = this.QueryInt("TaskArg");
			this.BonusType1 = this.QueryInt("BonusType1");
			this.BonusId1 = this.QueryInt("BonusId1");
			this.BonusNum1 = this.QueryInt("BonusNum1");
			this.BonusType2 = this.QueryInt("BonusType2");
			this.BonusId2 = this.QueryInt("BonusId2");
			this.BonusNum2 = this.QueryInt("BonusNum2");
			// The base call runs only after all eleven fields are set, and its result becomes this
			// method's result.
			return base.Initialize();
		}
	}
}
