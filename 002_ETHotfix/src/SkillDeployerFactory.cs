using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A skill's parts by their config names: "X" names the class XTrigger, XSelector or XImpact.
    /// One instance of each serves every skill, except a trigger that is not instant, which gives
    /// each skill its own (ATrigger.GetObj). An empty trigger or selector name is "Common"; an
    /// unknown name is logged and gives null.
    /// </summary>
    public static class SkillDeployerFactory
    {
        private static readonly Dictionary<string, object> s_Instances = new Dictionary<string, object>();

        private static T Get<T>(string name, string suffix) where T : class
        {
            string typeName = $"ETHotfix.{name}{suffix}";
            lock (s_Instances)
            {
                if (s_Instances.TryGetValue(typeName, out object instance))
                {
                    return instance as T;
                }
                Type type = Type.GetType(typeName);
                if (type == null || !typeof(T).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Log.Error($"技能配置了不存在的{suffix}: {name}");
                    return null;
                }
                T created = (T)Activator.CreateInstance(type);
                s_Instances.Add(typeName, created);
                return created;
            }
        }

        public static ATrigger CreateTrigger(string name)
        {
            ATrigger trigger = Get<ATrigger>(string.IsNullOrEmpty(name) ? "Common" : name, "Trigger");
            if (trigger == null || trigger.IsInstant)
            {
                return trigger;
            }
            return trigger.GetObj();
        }

        public static ASelector CreateSelector(string name)
        {
            return Get<ASelector>(string.IsNullOrEmpty(name) ? SelectorType.Common : name, "Selector");
        }

        public static AImpactEffect CreateImpact(string name)
        {
            return Get<AImpactEffect>(name, "Impact");
        }
    }
}
