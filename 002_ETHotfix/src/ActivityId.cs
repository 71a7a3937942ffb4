namespace ETHotfix
{
    /// <summary>
    /// The ids of the activities the commands look up by name (Role.GetActivity).
    /// </summary>
    public enum ActivityId
    {
        // Guessed: the feature card activity (ActivitiesConfig.FeatureCard, 9), whose life card makes the collection pool change free.
        ShopChestFeature = 9,
    }
}
