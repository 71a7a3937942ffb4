/*
 * Keeps a role's shops as child entities keyed by the shop id as a decimal string, and builds each
 * through the ShopComponent singleton's Creator delegate.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 角色的商店（键为商店ID）; each shop is built by ShopComponent's Creator after its config type.
    /// </summary>
    public class ShopContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_SHOP;

        public ShopContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            // With no ShopComponent Instance or no Creator set, this returns null instead of a
            // shop.
            return ShopComponent.Instance?.Creator?.Invoke(this, index, entityDB);
        }

        public new IEnumerable<PlayShop> Values => base.Values.Cast<PlayShop>();

        public PlayShop Get(int id) => Query<PlayShop>(id.ToString());

        public T Get<T>(int id) where T : PlayShop => Query<T>(id.ToString());

        /// <summary>
        /// A shop counts as present only when Query finds an entity under that id's string.
        /// </summary>
        public bool Contains(int id) => Query(id.ToString()) != null;
    }
}
