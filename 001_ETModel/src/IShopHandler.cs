namespace ETModel
{
    /// <summary>
    /// The handler of one shop (ShopsConfig row): its id, name and the index its PlayShop is kept
    /// under in a role's ShopContainer; Export gives the data a new PlayShop starts with.
    /// </summary>
    public abstract class IShopHandler
    {
        public int ID { get; protected set; }

        public string Name { get; protected set; }

        public string Index { get; protected set; }

        public abstract DData Export();

        /// <summary>
        /// Called once the handler is built and registered.
        /// </summary>
        public virtual void Init()
        {
        }
    }
}
