using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// The players' votes of the cup season, by the key the cup system builds ("guid#round"):
	/// the member numbers voted for and the coins staked.
	/// </summary>
	public class ZoneDestinyArenaCupVoteUsers : AGameplayObject
	{
		public override string DataKey => ZoneDestinyArenaCup.SaveKey.VoteUsers;

		public ZoneDestinyArenaCupVoteUsers(DDomain domain, DData db) : base(domain, db)
		{
		}

		public IEnumerable<string> Keys => new List<string>(m_Data.Keys);

		/// <summary>
		/// The targets (empty when there is no vote) and the number staked.
		/// </summary>
		public (int[], int) GetVote(string key)
		{
			DData vote = GetData(key);
			if (vote == null)
			{
				return (System.Array.Empty<int>(), 0);
			}
			return (vote.QueryIntArray("t") ?? System.Array.Empty<int>(), vote.QueryInt("n"));	// keys guessed
		}

		public void SetVote(string key, int[] targets, int num)
		{
			SetData(key, new DData("t", targets, "n", num));
		}
	}
}
