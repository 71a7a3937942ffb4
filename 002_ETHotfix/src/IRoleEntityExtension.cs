using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class IRoleEntityExtension
    {
        /// <summary>
        /// Removes every field of the entry, as DObject.Clear does for an object: a lode is back at
        /// level 1 with no heroes, an activity starts again at its next sync (its start time is gone).
        /// </summary>
        public static void Clear(this IRoleEntity self)
        {
            foreach (string key in new List<string>(self.GetReadOnlyData().Keys))
            {
                self.TryRemove(key);
            }
        }
    }
}
