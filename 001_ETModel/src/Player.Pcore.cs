namespace ETModel
{
    public partial class Player
    {
        public TrialInfo Trial => this.Role.Trial;

        public TrialNodeContainer TrialNodeContainer => this.Role.TrialNodeContainer;
    }
}
