/*
 * Holds one emoji row whose Key and Type columns are read lazily on the first property access
 * through Initialize. Once m_Initialized is true, Initialize returns false and reads nothing.
 */
using ETModel;

namespace ETHotfix
{
	public partial class EmojiConfig : IConfig
	{
		protected string m_Key;
		protected int m_Type;

		public string Key { get { Initialize(); return m_Key; } protected set { m_Key = value; } }
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }

		public EmojiConfig()
		{
			this.m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			Key = QueryString("Key");
			Type = QueryInt("Type");
			return base.Initialize();
		}
	}
}
