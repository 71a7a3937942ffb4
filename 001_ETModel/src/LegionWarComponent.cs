using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 军团战: the dist's legion war data, its timer, and the battles under way by id and by the
	/// attacking player's actor id.
	/// </summary>
	public class LegionWarComponent : SingleComponent<LegionWarComponent>
	{
		public LegionWar Data;

		public ChainTimer Timer;

		public readonly Dictionary<long, LegionWarData> Battles = new Dictionary<long, LegionWarData>();

		public readonly Dictionary<long, LegionWarData> Player2Battles = new Dictionary<long, LegionWarData>();

		/// <summary>
		/// When the war opens on this dist (matching starts from then), and the day of the week
		/// cycle that counts as a play day because of it.
		/// </summary>
		public long UnlockTime;

		public int UnlockDay;

		/// <summary>
		/// From this time on the zone runs the war (cross mode).
		/// </summary>
		public long JoinZoneTime;

		/// <summary>
		/// Matching takes every legion, without the legion and member rules.
		/// </summary>
		public bool SkipMatchCheck;

		public LegionWarData GetBattleByPlayer(long actorId)
		{
			return Player2Battles.TryGetValue(actorId, out var data) ? data : null;
		}

		/// <summary>
		/// Drops the battle and its attacker's entry (when that entry is still this battle).
		/// </summary>
		public void RemoveBattle(long id)
		{
			if (!Battles.Remove(id, out var data)) return;
			long actorId = data.Attacker.UID();
			if (GetBattleByPlayer(actorId) == data) Player2Battles.Remove(actorId);
		}

		protected override void OnDisposed()
		{
			Timer?.Dispose();
			Timer = null;
			Data?.Dispose();
			Data = null;
			Battles.Clear();
			Player2Battles.Clear();
			base.OnDisposed();
		}
	}
}
