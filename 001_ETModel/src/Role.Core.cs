namespace ETModel
{
    public partial class Role
    {
        public FriendContainer Friends { get; private set; }

        partial void ImportCore(DData data)
        {
            this.Friends = this.AddDContainer(new FriendContainer(this, data));
        }
    }
}
