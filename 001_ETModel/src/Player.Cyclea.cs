/*
 * Exposes more of the player's role through read-only properties. Each one reads Role anew on
 * every call, so they need Role set and follow it if it is replaced.
 */
namespace ETModel
{
    public partial class Player
    {
        public MonthlyData Monthly => this.Role.Monthly;

        public TeamContainer TeamContainer => this.Role.Teams;

        public EngineTalentInfo EngineTalentInfo => this.Role.EngineTalentInfo;

        public HeroPoetryInfo HeroPoetryInfo => this.Role.HeroPoetryInfo;

        public PowerChipInfo PowerChip => this.Role.PowerChip;

        public RewardBoardContainer RewardBoard => this.Role.RewardBoard;

        public DiceMapInfo DiceMapInfo => this.Role.DiceMapInfo;

        public DiceMapNodeContainer DiceMapNodeContainer => this.Role.DiceMapNodeContainer;

        /// <summary>
        /// The totals are read from the role, not counted here.
        /// </summary>
        public int TotalPassLevel => this.Role.TotalPassLevel;

        public int TotalCheckLevel => this.Role.TotalCheckLevel;
    }
}
