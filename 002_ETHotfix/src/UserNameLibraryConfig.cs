using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The names robots are given (Name column: guessed), one a row.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class UserNameLibraryCategory : ACategory<UserNameLibraryConfig>
	{
		public static UserNameLibraryCategory Instance;

		protected List<UserNameLibraryConfig> m_Rows;

		public override void EndInit()
		{
			base.EndInit();
			m_Rows = new List<UserNameLibraryConfig>(dict.Values);
			m_Rows.Sort((a, b) => a.Id.CompareTo(b.Id));
			Instance = this;
		}

		/// <summary>
		/// A name picked by the actor id (the same actor always gets the same one); empty without rows.
		/// </summary>
		public string GetRandomName(long actorId)
		{
			if (m_Rows.Count == 0)
				return string.Empty;
			using RandomX random = RandomX.Get(actorId);
			return m_Rows[random.Next(m_Rows.Count)].Name;
		}
	}

	public class UserNameLibraryConfig : IConfig
	{
		protected string m_Name;

		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Name = QueryString("Name");
			return base.Initialize();
		}
	}
}
