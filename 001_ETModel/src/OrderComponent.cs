using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 充值订单: the paid orders waiting to be shipped, by player and bill number, and each player's
    /// owner record, loaded from the player's order hash once (OrderComponentSystem).
    /// </summary>
    public class OrderComponent : SingleComponent<OrderComponent>
    {
        /// <summary>
        /// The player an order hash belongs to, saved in it under "owner" so that an order paid
        /// while the player is offline is logged with them. The field keys are guessed.
        /// </summary>
        public class Owner
        {
            public string Guid { get; private set; }

            public string Name { get; private set; }

            public int Level { get; private set; }

            public static Owner Create(Role role)
            {
                Owner owner = new Owner();
                owner.Refresh(role);
                return owner;
            }

            public static Owner Restore(DData data)
            {
                return new Owner { Guid = data?.QueryString("guid"), Name = data?.QueryString("name"), Level = data?.QueryInt("lv") ?? 0 };
            }

            /// <summary>
            /// Takes the role's guid, name and level; true when any changed (a hash saved without its
            /// owner restores an empty one).
            /// </summary>
            public bool Refresh(Role role)
            {
                if (this.Guid == role.Guid && this.Name == role.Name && this.Level == role.Level)
                {
                    return false;
                }

                this.Guid = role.Guid;
                this.Name = role.Name;
                this.Level = role.Level;
                return true;
            }

            public DData Export()
            {
                return new DData("guid", this.Guid, "name", this.Name, "lv", this.Level);
            }
        }

        /// <summary>
        /// The paid orders not shipped yet: player guid, bill number, order.
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, DData>> Orders = new Dictionary<string, Dictionary<string, DData>>();

        public readonly Dictionary<string, Owner> Owners = new Dictionary<string, Owner>();

        /// <summary>
        /// The shared load of players' orders.
        /// </summary>
        public ShareTask Task;
    }
}
