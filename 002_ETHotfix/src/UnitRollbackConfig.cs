/*
 * Indexes rollback rows by force and quality, and picks the row that applies to a given unit.
 * OnInitialized walks every loaded row and groups it under its Force, keyed inside by Quality.
 * GetConfig maps a unit to one of three force buckets and reads from that index, while GetConfigs
 * hands back a whole bucket. Each row fills its fields lazily: every property getter calls
 * Initialize, which reads all columns once. Instance is assigned only in EndInit, so the static
 * stays unassigned until loading finishes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [Config((int)ETModel.ConfigType.High)]
	public class UnitRollbackConfigCategory : ACategory<UnitRollbackConfig>
	{
        /// <summary>
        /// Outer key is Force and inner key is Quality. The field is built in OnInitialized and
        /// stays null until that runs.
        /// </summary>
        Dictionary<UnitForce, Dictionary<int, UnitRollbackConfig>> m_Sort2Force;

		public static UnitRollbackConfigCategory Instance;

		protected override void OnInitialized()
		{
			base.OnInitialized();

			m_Sort2Force = new Dictionary<UnitForce, Dictionary<int, UnitRollbackConfig>>();

			dict.Foreach((key,value)=>
			{
                if (!m_Sort2Force.ContainsKey(value.Force))
                {
                    m_Sort2Force.Add(value.Force, new Dictionary<int, UnitRollbackConfig>());
                }

                // Reading Force and Quality here triggers each row's Initialize. Dictionary.Add
                // throws on a repeated key, so two rows sharing both Force and Quality stop
                // initialization.
                m_Sort2Force[value.Force].Add(value.Quality, value);
            });
		}

        public UnitRollbackConfig GetConfig(int unitId, int quality)
        {
            UnitConfig unitConfig = UnitConfigCategory.Instance.Get(unitId);
            // When the unit lookup yields null, the row with id 1 is returned and the force index
            // is not consulted.
            if (unitConfig == null)
            {
                return this.Get(1);
            }

            // Only Dimming and SpiritRealm keep their own bucket. Any other force reads the Common
            // bucket, for example a unit of some third force with quality 3 gets Common/3.
            UnitForce unitForce = UnitForce.Common;
            if (unitConfig.GetUnitForce() == UnitForce.Dimming)
            {
                unitForce = UnitForce.Dimming;
            }
            else if (unitConfig.GetUnitForce() == UnitForce.SpiritRealm)
            {
                unitForce = UnitForce.SpiritRealm;
            }

            // Two-key helper on the nested dictionary: force picks the inner dictionary, then
            // quality picks the row.
            return m_Sort2Force.Get(unitForce, quality);
        }

        public Dictionary<int, UnitRollbackConfig> GetConfigs(UnitForce force)
        {
            Dictionary<int, UnitRollbackConfig> result;
            // Returns the live inner dictionary, so a caller that edits it changes the index. The
            // result is null when no row carried that force.
            if (m_Sort2Force.TryGetValue(force, out result))
            {
                return result;
            }
            return null;
        }

        public override Type ConfigType { get { return typeof(UnitRollbackConfig); } }

        public override string ConfigFile { get { return "Unit/UnitRollbackConfig"; } }

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
    }

	/// <summary>
	/// One table row. Its protected fields are filled from named columns the first time any
	/// property is read.
	/// </summary>
	public class UnitRollbackConfig : IConfig
	{
        protected int m_Quality;
        protected UnitForce m_Force;
		protected int[] m_Self;
		protected int[] m_Race;
		protected int[] m_Dimming;
		protected int[] m_Any;
		protected bool m_RecordAny;
		protected int[] m_Appoint;
		protected int m_Dust;
		protected int m_CostItem;
		protected int m_RollbackCost;

		public int Quality
		{
			get
			{
				// Every getter follows this pattern, so whichever property is read first loads all
				// the columns.
				Initialize();
				return m_Quality;
			}
            protected set
            {
                m_Quality = value;
            }
		}
        public UnitForce Force
        {
            get
            {
                Initialize();
                return m_Force;
            }
            protected set
            {
                m_Force = value;
            }
        }
		public int[] Self
		{
			get
			{
				Initialize();
				return m_Self;
			}
            protected set
            {
                m_Self = value;
            }
		}
		public int[] Race
		{
			get
			{
				Initialize();
				return m_Race;
			}
            protected set
            {
                m_Race = value;
            }
		}
		public int[] Dimming
		{
			get
			{
				Initialize();
				return m_Dimming;
			}
            protected set
            {
                m_Dimming = value;
            }
		}
		public int[] Any
		{
			get
			{
				Initialize();
				return m_Any;
			}
            protected set
            {
                m_Any = value;
            }
		}
		public bool RecordAny
		{
			get
			{
				Initialize();
				return m_RecordAny;
			}
            protected set
            {
                m_RecordAny = value;
            }
		}
		public int[] Appoint
		{
			get
			{
				Initialize();
				return m_Appoint;
			}
            protected set
            {
                m_Appoint = value;
            }
		}
		public int Dust
		{
			get
			{
				Initialize();
				return m_Dust;
			}
            protected set
            {
                m_Dust = value;
            }
		}
		public int CostItem
		{
			get
			{
				Initialize();
				return m_CostItem;
			}
            protected set
            {
                m_CostItem = value;
            }
		}
		public int RollbackCost
		{
			get
			{
				Initialize();
				return m_RollbackCost;
			}
            protected set
            {
                m_RollbackCost = value;
            }
		}

        public UnitRollbackConfig()
        {
            m_HasBonus = false;
        }

		public override bool Initialize()
		{
			// Once m_Initialized is set, later calls return false without re-reading the columns.
			if (m_Initialized)
			{
				return false;
			}

			// Writes go through the protected setters, which touch only the backing fields.
			// Reading through the getters here would re-enter Initialize before the flag is set.
			this.Quality = QueryInt("Quality");
            Force = QueryEnum<UnitForce>("Force");
			Self = QueryIntArrayS("Self");
			Race = QueryIntArrayS("Race");
			Dimming = QueryIntArrayS("Dimming");
			Any = QueryIntArrayS("Any");
			RecordAny = QueryBoolean("RecordAny");
			Appoint = QueryIntArrayS("Appoint");
			Dust = QueryInt("Dust");
			CostItem = QueryInt("CostItem");
			RollbackCost = QueryInt("RollbackCost");

			// The method's result comes from the base class.
			return base.Initialize();

		}
	}
}
