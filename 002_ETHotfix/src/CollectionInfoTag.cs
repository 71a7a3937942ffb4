namespace ETHotfix
{   
    public enum CollectionInfoTag
    {
        /// <summary>
        /// Implicit values from zero in declared order; inserting a member shifts every later
        /// value.
        /// </summary>
        None,           //无设置
        Active,         //是否激活
        Star,           //是否可升星
        Upgrade,        //是否可进阶
        View,           //需要显示
        ViewOther       //需要显示和他人不一致
    }
}
