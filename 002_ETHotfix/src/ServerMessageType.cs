namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) the ark lab commands send.
    /// </summary>
    public enum ServerMessageType
    {
        // RefreshAllAttr is the cultivate refresh (11), whose argument is the sub type (28 the shape
        // fetters, ChangeAttrType.Combat); UpShapeStar (with the shape id) is guessed.
        RefreshAllAttr = ExtraMessageType.Cultivate,
        UpShapeStar = 125,
    }
}
