/*
 * Loads the Castle Peak domain: a profile stored under key "p1" and a member container under "p2".
 * Import builds both, then has the container rebuild its member indexes. The two GetMember
 * overloads forward to the container, one by guid and one by region and score, so they only find
 * members once that rebuild has run.
 */
using System.Runtime.CompilerServices;

namespace ETModel
{
	public class CastlePeak : DistGameplayDomain
	{
		public CastlePeakProfile Profile;
		public CastlePeakMemberContainer Members;

		protected override string[] DataKeys => SaveKey.All;

		public CastlePeak() 
			: base("CastlePeak") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject<CastlePeakProfile>(new CastlePeakProfile(this, data));
			Members = AddDContainer<CastlePeakMemberContainer>(new CastlePeakMemberContainer(this, data));
			// Members must be assigned before this runs, because RefreshCache reads it.
			RefreshCache();
		}

		public void RefreshCache()
		{
			Members.RefreshMembers();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public CastlePeakMember GetMember(string guid)
		{
			return Members.GetMember(guid);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public CastlePeakMember GetMember(int region, int score)
		{
			return Members.GetMember(region, score);
		}
		public class SaveKey
		{
			public const string Profile = "p1";
			public const string Members = "p2";
			public static readonly string[] All = { Profile, Members };
		}
	}
}
