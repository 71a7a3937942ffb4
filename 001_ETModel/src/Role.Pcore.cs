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

        partial void ImportPcore(DData data)
        {
            this.Trial = this.AddDObject(new TrialInfo(this, data));
            this.TrialNodeContainer = this.AddDContainer(new TrialNodeContainer(this, data));
        }
    }
}
