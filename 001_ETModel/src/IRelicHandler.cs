namespace ETModel
{
    /// <summary>
    /// A relic's use handler, one per relic type (ETHotfix.ARelicHandler), kept by RelicComponent.
    /// </summary>
    public interface IRelicHandler
    {
    }
}
