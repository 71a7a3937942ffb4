/*
 * Holds an equip's flat Hp, Atk and Defend as whole numbers, loaded together from the row the
 * first time any of them is read; the category exposes itself through Instance once base.EndInit
 * has run.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The equips' base attributes by item id (the row's Id).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EquipBaseAttrConfigCategory : ACategory<EquipBaseAttrConfig>
	{
		public static EquipBaseAttrConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EquipBaseAttrConfig : IConfig
	{
		protected int m_Hp;
		protected int m_Atk;
		protected int m_Defend;

		public int Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public int Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public int Defend { get { Initialize(); return m_Defend; } protected set { m_Defend = value; } }

		/// <summary>
		/// Returns base.Initialize's result only on the first, loading call.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Hp = QueryInt("Hp");
			Atk = QueryInt("Atk");
			Defend = QueryInt("Defend");
			return base.Initialize();
		}
	}
}
