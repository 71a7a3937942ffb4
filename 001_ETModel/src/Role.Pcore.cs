namespace ETModel
{
    /// <summary>
    /// The role's objects of the pcore part: the trial run and its nodes.
    /// </summary>
    public partial class Role
    {
        public TrialInfo Trial { get; private set; }

        public TrialNodeContainer TrialNodeContainer { get; private set; }

        partial void ImportPcore(DData data);

        /// <summary>
        /// Readies the role for its objects' Awake calls (RoleExtension.Awake). Import has made every
        /// object, from an empty bag where the data has none, so none is left to make (guessed: no file shows more).
        /// </summary>
        public void Prepare()
        {
        }

        /// <summary>
        /// The role's setup once its objects are awake and the day's resets ran (RoleExtension.Awake). A new
        /// role's data (RoleSystem.GetInitRole) already holds its units, teams and records, and the resets give
        /// the day's counts, so nothing is left (guessed: no file shows more).
        /// </summary>
        public void Init()
        {
        }

        partial void ImportPcore(DData data)
        {
            this.Trial = this.AddDObject(new TrialInfo(this, data));
            this.TrialNodeContainer = this.AddDContainer(new TrialNodeContainer(this, data));
        }
    }
}
