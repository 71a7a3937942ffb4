/*
 * Passes the role's trial, task and trial node data through to the player.
 */
namespace ETModel
{
    public partial class Player
    {
        public TrialInfo Trial => this.Role.Trial;

        public TaskInfo TaskInfo => this.Role.Task;

        public TrialNodeContainer TrialNodeContainer => this.Role.TrialNodeContainer;
    }
}
