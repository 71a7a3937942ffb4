/*
 * A component that only carries a list of other components; CompList starts as null.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class InformationComponent: Component
    {
        public List<Component> CompList;
    }
}
