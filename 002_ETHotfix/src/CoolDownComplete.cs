namespace ETHotfix
{
    /// <summary>
    /// 当CD完成的委托
    /// </summary>
    /// <param name="coolDownInfo"></param>
    public delegate void CoolDownComplete(CoolDownInfo coolDownInfo);
}
