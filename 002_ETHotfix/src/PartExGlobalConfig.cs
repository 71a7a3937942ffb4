/*
 * Holds the global settings for part forging: the item and count a forge costs, whether auto-forge
 * is on and the level that unlocks it, the auto-forge counts and attribute limit, an auto-task
 * timeout and a seconds-per-diamond rate. As with the other rows, each getter triggers Initialize.
 * Initialize reads all eight columns once and stores them through the protected setters, which
 * only assign and so never recurse into Initialize.
 */
using ETModel;

namespace ETHotfix
{
	public class PartExGlobalConfig: IConfig
	{
		protected int m_ForgeCostItemId;
		public int ForgeCostItemId
		{
			get
			{
				Initialize();
				return m_ForgeCostItemId;
			}
			protected set
			{
				m_ForgeCostItemId = value;
			}
		}
		protected int m_ForgeCostNum;
		public int ForgeCostNum
		{
			get
			{
				Initialize();
				return m_ForgeCostNum;
			}
			protected set
			{
				m_ForgeCostNum = value;
			}
		}
		protected bool m_EnableAutoForge;
		public bool EnableAutoForge
		{
			get
			{
				Initialize();
				return m_EnableAutoForge;
			}
			protected set
			{
				m_EnableAutoForge = value;
			}
		}
		protected int m_AutoForgeUnlockLevel;
		public int AutoForgeUnlockLevel
		{
			get
			{
				Initialize();
				return m_AutoForgeUnlockLevel;
			}
			protected set
			{
				m_AutoForgeUnlockLevel = value;
			}
		}
		/// <summary>
		/// The getter hands back the stored array itself, not a copy, so writing into it changes
		/// what every later reader sees.
		/// </summary>
		protected int[] m_AutoForgeCounts;
		public int[] AutoForgeCounts
		{
			get
			{
				Initialize();
				return m_AutoForgeCounts;
			}
			protected set
			{
				m_AutoForgeCounts = value;
			}
		}
		protected int m_AutoForgeAttrLimit;
		public int AutoForgeAttrLimit
		{
			get
			{
				Initialize();
				return m_AutoForgeAttrLimit;
			}
			protected set
			{
				m_AutoForgeAttrLimit = value;
			}
		}
		/// <summary>
		/// Kept as a whole number of seconds, as is AccelerateSecondsPerDiamond; this class does no
		/// unit conversion.
		/// </summary>
		protected int m_AutoTaskTimeoutSeconds;
		public int AutoTaskTimeoutSeconds
		{
			get
			{
				Initialize();
				return m_AutoTaskTimeoutSeconds;
			}
			protected set
			{
				m_AutoTaskTimeoutSeconds = value;
			}
		}
		protected int m_AccelerateSecondsPerDiamond;
		public int AccelerateSecondsPerDiamond
		{
			get
			{
				Initialize();
				return m_AccelerateSecondsPerDiamond;
			}
			protected set
			{
				m_AccelerateSecondsPerDiamond = value;
			}
		}
		/// <summary>
		/// m_HasBonus is false because this row has no bonus pairs.
		/// </summary>
		public PartExGlobalConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			ForgeCostItemId = QueryInt("ForgeCostItemId");
			ForgeCostNum = QueryInt("ForgeCostNum");
			EnableAutoForge = QueryBoolean("EnableAutoForge");
			AutoForgeUnlockLevel = QueryInt("AutoForgeUnlockLevel");
			// This is the only array column here, read with QueryIntArrayS instead of QueryInt.
			AutoForgeCounts = QueryIntArrayS("AutoForgeCounts");
			AutoForgeAttrLimit = QueryInt("AutoForgeAttrLimit");
			AutoTaskTimeoutSeconds = QueryInt("AutoTaskTimeoutSeconds");
			AccelerateSecondsPerDiamond = QueryInt("AccelerateSecondsPerDiamond");
			return base.Initialize();
		}
	}
}
