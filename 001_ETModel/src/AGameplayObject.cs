using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// An object of a play's domain, saved under its DataKey in the domain's data.
    /// </summary>
    public abstract class AGameplayObject : DObject
    {
        protected AGameplayObject(DDomain domain, DData db) : base(domain, db, false, true)
        {
        }

        /// <summary>
        /// Removes every field (a new season starts from nothing).
        /// </summary>
        public void Clear()
        {
            foreach (string key in new List<string>(this.m_Data.Keys))
            {
                this.TryRemove(key);
            }
        }
    }
}
