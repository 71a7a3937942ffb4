namespace ETHotfix
{
    /// <summary>
    /// The tip keys the commands answer errors with (ResponseUtil.CommonError), by name: each is its own
    /// name, as the commands that write the key out give it ("Data_Error", "Battle_NotMatch").
    /// </summary>
    public static class CommonTipsDesc
    {
        public const string Activity_Over = "Activity_Over";
        public const string Battle_NotMatch = "Battle_NotMatch";
        public const string Compose_Item_Zero = "Compose_Item_Zero";
        public const string Data_Error = "Data_Error";
        public const string Item_And_Hero_Bag_Full = "Item_And_Hero_Bag_Full";
        public const string JobTrial_BattleChange = "JobTrial_BattleChange";
        public const string NotEnough_Gold = "NotEnough_Gold";
        public const string NotEnough_Material = "NotEnough_Material";
        public const string Unit_HeroBagFull = "Unit_HeroBagFull";
    }
}
