using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The tile types of the origin altar maps, by type (Id); Begin marks the start tile.
	/// </summary>
	[Config(-1073741568)]
	public class OriginAltarNodeConfigCategory : ACategory<OriginAltarNodeConfig>
	{
		public static OriginAltarNodeConfigCategory Instance;

		public override string ConfigFile => "OriginAltar/OriginAltarNodeConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class OriginAltarNodeConfig : IConfig
	{
		protected bool m_Begin;

		public bool Begin { get { Initialize(); return m_Begin; } protected set => m_Begin = value; }

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Begin = QueryBoolean("Begin");
			return base.Initialize();
		}
	}
}
