/*
 * Singleton registry keyed by int id that holds proxy types, service instances, proxy instances
 * and the set of loaded ids; all four start empty.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class AreaPlayServiceComponent : SingleComponent<AreaPlayServiceComponent>
    {
        public Dictionary<int, Type> ProxyTypes = new Dictionary<int, Type>();
        public Dictionary<int, IPlayService> Services = new Dictionary<int, IPlayService>();
        public Dictionary<int, IPlayServiceProxy> Proxys = new Dictionary<int, IPlayServiceProxy>();
        public HashSet<int> LoadedServices = new HashSet<int>();
    }
}
