namespace ETHotfix
{
    /// <summary>
    /// Why a shape is logged (DA.LogShape's actionType).
    /// </summary>
    public enum ShapeChangeType
    {
        // The shape set on a team; guessed below the star-up's 4 (Commands_Ark).
        Team = 3,
    }
}
