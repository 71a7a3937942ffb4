using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A named table of bags by int id (the camp war auction's lots by lot id), sent as it is: the
    /// binary form writes it as a dictionary of int to bag.
    /// </summary>
    public class DIntTable : Dictionary<int, DData>
    {
        public string Name { get; }

        public DIntTable(string name)
        {
            this.Name = name;
        }
    }
}
