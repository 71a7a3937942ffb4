namespace ETHotfix
{
    /// <summary>
    /// Item class ids the picture (绘卷) and monster atlas commands name.
    /// </summary>
    public static class QueueItemType
    {
        // PictureScore is the picture score item (RoleObjectExtension.GetPictureScore reads item 1026);
        // Polong, the monster atlas discovery reward, is guessed after RewardType's numbers.
        public const int PictureScore = 1026;
        public const int Polong = 23;
    }
}
