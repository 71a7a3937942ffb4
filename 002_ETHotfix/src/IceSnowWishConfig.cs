using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class IceSnowWishConfigCategory : ThemeConfigCategory
	{
		public static IceSnowWishConfigCategory Instance;
		public override System.Type ConfigType => typeof(IceSnowWishConfig);
		public override string ConfigFile => "Theme/IceSnowWishConfig";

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
	public class IceSnowWishConfig : ThemeConfig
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
