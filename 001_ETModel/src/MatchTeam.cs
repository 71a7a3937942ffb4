namespace ETModel
{
    /// <summary>
    /// The dist's teams kept for matching (maze and glory journey opponents).
    /// </summary>
    public class MatchTeam : DistGameplayDomain
    {
        public MatchTeamContainer Teams;

        public MatchTeam() : base(nameof(MatchTeam))
        {
        }

        protected override void Import(DData data)
        {
            Teams = AddDContainer(new MatchTeamContainer(this, data));
        }
    }
}
