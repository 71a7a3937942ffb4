using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 名字池: the numbers of random role names still free (Datas, below Size) and the used ones
    /// whose save to Redis failed (Dirties); NameComponentSystem fills and takes from it.
    /// </summary>
    public class NameComponent : SingleComponent<NameComponent>
    {
        public int Size;

        public readonly List<int> Datas = new List<int>();

        public readonly HashSet<string> Dirties = new HashSet<string>();
    }
}
