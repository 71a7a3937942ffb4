/*
 * Adds the role's friend list, which is built from the role's data at import, and a read-only
 * total of the cultivation attributes across every attribute group.
 */
using System.Collections.Generic;

namespace ETModel
{
    public partial class Role
    {
        public FriendContainer Friends { get; private set; }

        /// <summary>
        /// The role's cultivation attributes (CultivateData's groups), each attribute summed over the
        /// groups, as the REPL's role check prints them.
        /// </summary>
        public Dictionary<string, Fix64> RoleAttributes
        {
            get
            {
                Dictionary<string, Fix64> attrs = new Dictionary<string, Fix64>();
                // If CultivateData, its Groups or the inner Groups map is null, the property
                // returns an empty dictionary instead of throwing.
                if (this.CultivateData?.Groups?.Groups == null)
                {
                    return attrs;
                }
                foreach (AttrGroup group in this.CultivateData.Groups.Groups.Values)
                {
                    foreach (KeyValuePair<string, PropertyValue> kv in group.Attrs)
                    {
                        // Each read builds a fresh dictionary, and values for the same key in
                        // different groups are added. For example, Atk 10 in one group and Atk 5
                        // in another give Atk 15.
                        attrs[kv.Key] = attrs.TryGetValue(kv.Key, out Fix64 value) ? value + kv.Value.Value : kv.Value.Value;
                    }
                }
                return attrs;
            }
        }

        partial void ImportCore(DData data)
        {
            this.Friends = this.AddDContainer(new FriendContainer(this, data));
        }
    }
}
