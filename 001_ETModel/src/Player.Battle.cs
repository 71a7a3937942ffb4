namespace ETModel
{
    public partial class Player
    {
        /// <summary>The role's activities.</summary>
        public ActivityContainer Activities => this.Role.Activities;
    }
}
