/*
 * Loads the God Fall area domain: a profile stored under key "p1" and a member container under
 * "p2". Import builds both from the loaded data, then rebuilds the member ranking list.
 */
namespace ETModel
{
	public class AreaGodFall : AreaGameplayDomain
	{
		public AreaGodFallProfile Profile;
		public AreaGodFallMemberContainer Members;

		protected override string[] DataKeys => SaveKey.All;

		public AreaGodFall()
			: base("AreaGodFall") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject<AreaGodFallProfile>(new AreaGodFallProfile(this, data));
			Members = AddDContainer<AreaGodFallMemberContainer>(new AreaGodFallMemberContainer(this, data));
			// This has to run after Members is assigned, because RefreshCache reads it.
			RefreshCache();
		}

		public void RefreshCache()
		{
			Members.RefreshMembers();
		}

		public class SaveKey
		{
			public const string Profile = "p1";
			public const string Members = "p2";
			/// <summary>
			/// The base reads these keys through DataKeys.
			/// </summary>
			public static readonly string[] All = { Profile, Members };
		}
	}
}
