using System.Collections.Generic;

namespace ETModel
{
    public partial class Role
    {
        public void SendMessage(ushort opcode, byte[] data)
        {
            this.Player.SendMessage(opcode, data);
        }

        /// <summary>
        /// The account the role belongs to, as its server profile keeps it.
        /// </summary>
        public string Account
        {
            get => this.SerProfile.Account;
            set => this.SerProfile.Account = value;
        }

        /// <summary>
        /// The role's cultivation attributes (CultivateData's groups): each group's attributes and
        /// their values, by group type.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> RoleAttributes
        {
            get
            {
                Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
                if (this.CultivateData?.Groups?.Groups == null)
                {
                    return result;
                }

                foreach (KeyValuePair<long, AttrGroup> group in this.CultivateData.Groups.Groups)
                {
                    Dictionary<string, string> attrs = new Dictionary<string, string>();
                    foreach (string attr in group.Value.Attrs.Keys)
                    {
                        attrs[attr] = group.Value.GetValue(attr).ToString();
                    }

                    result[group.Key.ToString()] = attrs;
                }

                return result;
            }
        }
    }
}
