using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// The shops of the game server: a handler per shop id, the handler types by name, and the
    /// PlayShop types by name that Creator builds a role's shops with.
    /// </summary>
    public class ShopComponent : SingleComponent<ShopComponent>
    {
        public Dictionary<int, IShopHandler> Handlers = new Dictionary<int, IShopHandler>();

        /// <summary>
        /// The handler constructors by type name (parameter: the ShopsConfig).
        /// </summary>
        public Dictionary<string, ConstructorInfo> HandlerConstructors = new Dictionary<string, ConstructorInfo>();

        /// <summary>
        /// The PlayShop constructors by type name (parameters: container, index, entityDB).
        /// </summary>
        public Dictionary<string, ConstructorInfo> Constructors = new Dictionary<string, ConstructorInfo>();

        /// <summary>
        /// Builds a role's shop of that index (its shop id) from its data.
        /// </summary>
        public Func<ShopContainer, string, DData, PlayShop> Creator;
    }
}
