namespace ETModel
{
    /// <summary>
    /// 军团职务: a member's post in its legion (numbers guessed).
    /// </summary>
    public static class Post
    {
        public const int Normal = 1;	// guessed
        public const int ViceMaster = 2;	// guessed
        public const int Master = 3;	// guessed
    }
}
