/*
 * Singleton holding a ShareTask, string-keyed DData presized to 521 entries, and string sets
 * grouped by int key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ETModel
{
    public class AreaFigureComponent : SingleComponent<AreaFigureComponent>
    {
        public ShareTask Task;
        public Dictionary<string, DData> Datas = new Dictionary<string, DData>(521);
        public Dictionary<int, HashSet<string>> DistDatas = new Dictionary<int, HashSet<string>>();
    }
}
