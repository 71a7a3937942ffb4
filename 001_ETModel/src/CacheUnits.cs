/*
 * Holds a Role's HeroData by long id; OnGroupChange pushes one changed attribute value into the
 * Attr of every cached hero.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class CacheUnits
    {
        public Role Domain;
        public Dictionary<long, HeroData> Caches;

        public CacheUnits(Role domain)
        {
            Domain = domain;
            Caches = new Dictionary<long, HeroData>();
        }

        public void OnGroupChange(string attr, PropertyValue value)
        {
            foreach (var unit in Caches.Values)
            {
                unit.Attr.Refresh(attr, value);
            }
        }
    }
}
