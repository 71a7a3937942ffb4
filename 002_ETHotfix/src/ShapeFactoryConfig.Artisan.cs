/*
 * Adds five Fix64 values that an artisan level gives the heroes. Each is read from the level's row
 * once, and the getters call Initialize before returning a field.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// What an artisan level adds to the heroes (CastleHelper.FillArtisanAttr).
	/// </summary>
	public partial class ShapeFactoryConfig
	{
		protected Fix64 m_Hp;
		protected Fix64 m_Atk;
		protected Fix64 m_Def;
		protected Fix64 m_Res;
		protected Fix64 m_AttrPercent;

		// 列名为推测：英雄生命、攻击、防御、抗性加成与全体百分比加成
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }
		public Fix64 AttrPercent { get { Initialize(); return m_AttrPercent; } protected set { m_AttrPercent = value; } }

		/// <summary>
		/// The protected setters assign the fields without calling Initialize. That lets these
		/// reads fill them here without looping back into the getters' Initialize call.
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();
			Hp = QueryFix64("Hp");
			Atk = QueryFix64("Atk");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			AttrPercent = QueryFix64("AttrPercent");
		}
	}
}
