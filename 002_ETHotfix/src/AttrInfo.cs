using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// One attribute a config row or a grant gives: its name, its value and, for an item grant
    /// (ExtBonus), the item id.
    /// </summary>
    public class AttrInfo : IDisposable
    {
        public string Attr;
        public Fix64 Value;
        public int Item;

        public static AttrInfo Create(string attr, Fix64 value, int item = 0)
        {
            AttrInfo data = new AttrInfo();
            data.Attr = attr;
            data.Value = value;
            data.Item = item;
            return data;
        }

        public void Dispose()
        {
            this.Attr = null;
            this.Value = Fix64.Zero;
            this.Item = 0;
        }
    }
}
