/*
 * Loads the training area domain: a profile stored under key "p1" and a member container under
 * "p2". Import builds both from the loaded data, then rebuilds the member indexes.
 */
namespace ETModel
{
	public class AreaTrain : AreaGameplayDomain
	{
		public AreaTrainProfile Profile;
		public AreaTrainMemberContainer Members;

		protected override string[] DataKeys => SaveKey.All;

		public AreaTrain()
			: base("AreaTrain") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject<AreaTrainProfile>(new AreaTrainProfile(this, data));
			Members = AddDContainer<AreaTrainMemberContainer>(new AreaTrainMemberContainer(this, data));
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
            public static readonly string[] All = { Profile, Members };
		}
	}
}
