using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 逻辑单位
    /// </summary>
    [HideInHierarchy]
    public class ServerLogicUnit : LogicUnit
    {
    }
}
