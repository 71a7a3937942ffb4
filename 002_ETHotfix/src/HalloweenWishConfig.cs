using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class HalloweenWishConfigCategory : ThemeConfigCategory
	{
		public static HalloweenWishConfigCategory Instance;
		public override System.Type ConfigType => typeof(HalloweenWishConfig);
		public override string ConfigFile => "Theme/HalloweenWishConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// A wish prize row of the theme's wish table: whether it is locked (HasLock: it can't be
	/// picked, nor taken back once picked); column name guessed.
	/// </summary>
	public class HalloweenWishConfig : ThemeConfig
	{
		protected bool m_HasLock;

		public bool HasLock { get { Initialize(); return m_HasLock; } protected set { m_HasLock = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			HasLock = QueryBoolean("HasLock");
			return base.Initialize();
		}
	}
}
