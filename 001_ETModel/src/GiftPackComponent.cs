namespace ETModel
{
    /// <summary>
    /// 礼包推送: the gift packs pushed to roles on their progress (GiftPackComponentSystem).
    /// </summary>
    public class GiftPackComponent : SingleComponent<GiftPackComponent>
    {
    }
}
