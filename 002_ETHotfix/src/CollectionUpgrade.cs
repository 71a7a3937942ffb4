namespace ETHotfix
{
    public enum CollectionUpgrade
    {
        /// <summary>
        /// Value 9 marks initial activation, kept apart from the regular steps.
        /// </summary>
        Active = 1,     //激活
        StarUp = 2,     //升星
        Init = 9,     //初始激活
    }
}
