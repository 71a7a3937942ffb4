/*
 * AttrGroups maps a long group type to an AttrGroup, and each AttrGroup maps attribute names to
 * PropertyValues that it owns and disposes. The first time a group sees a name, it creates the
 * PropertyValue, sets its default and passes it to the change action shared from AttrGroups; later
 * writes change that same PropertyValue in place and do not call the action again. Refresh(type,
 * handler) gets or creates the group, resets its values to their defaults, then lets the handler
 * write new ones, so each refresh rebuilds the group instead of piling onto old values. Clear
 * methods only reset values, while ClearAndDispose and Dispose free the groups.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class AttrGroup : Pool<AttrGroup>
    {
        public long GroupType { get; private set; }

        private Action<string, PropertyValue> m_Action;

        //保存非计算基础属性,仅赋临时值.由requires进行整合
        public Dictionary<string, PropertyValue> Attrs;

        /// <summary>
        /// The action is kept and called once for each newly added attribute name.
        /// </summary>
        public static AttrGroup Create(long type, Action<string, PropertyValue> action)
        {
            AttrGroup attr = Pool<AttrGroup>.Take(true);
            attr.GroupType = type;
            attr.m_Action = action;
            attr.Attrs = Pools.GetDict<string, PropertyValue>();
            return attr;
        }

        public override void Dispose()
        {
            if (Attrs != null)
            {
                foreach (var value in Attrs)
                {
                    value.Value.Dispose();
                }

                Pools.Release(Attrs);
            }

            Attrs = null;
            m_Action = null;
            base.Dispose();
        }

        public Fix64 GetValue(string attr)
        {
            if (Attrs.TryGetValue(attr, out PropertyValue value))
            {
                return value.Value;
            }

            return Fix64.zero;
        }

        public PropertyValue GetPValue(string attr)
        {
            if (Attrs.TryGetValue(attr, out PropertyValue value))
            {
                return value;
            }

            return null;
        }

        //设置变化系数
        public void SetAttrModifier(string attr, Fix64 value, bool isDebuff, Fix64 defaultValue = default(Fix64))
        {
            // A debuff stores the negated value, e.g. value 5 with isDebuff gives -5; an existing
            // entry is overwritten and keeps its old default.
            Fix64 default_ = isDebuff ? Fix64.zero - value : value;
            if (Attrs.TryGetValue(attr, out PropertyValue propertyValue))
            {
                Fix64 old = propertyValue.Value;
                propertyValue.Value = default_;
            }
            else
            {
                Attrs.Add(attr, PropertyValue.Create(default_, true));
                Attrs[attr].SetDefault(defaultValue);
                m_Action?.Invoke(attr, Attrs[attr]);
            }
        }

        //增加变化系数
        public void AddAttrModifier(string attr, Fix64 value, bool isDebuff, Fix64 defaultValue)
        {
            // An existing entry accumulates, e.g. 3 plus value 2 as a debuff gives 1; a new entry
            // starts at the signed value with the given default.
            Fix64 default_ = isDebuff ? Fix64.zero - value : value;
            if (Attrs.TryGetValue(attr, out PropertyValue propertyValue))
            {
                Fix64 old = propertyValue.Value;
                propertyValue.Value += default_;
            }
            else
            {
                Attrs.Add(attr, PropertyValue.Create(default_, true));
                Attrs[attr].SetDefault(defaultValue);
                m_Action?.Invoke(attr, Attrs[attr]);
            }
        }


        /// <summary>
        /// Entries are reset, not removed, so the PropertyValues already handed out through the
        /// action stay attached and just return to their defaults.
        /// </summary>
        public void Clear()
        {
            foreach (var kv in Attrs)
            {
                kv.Value?.SetDefault();
            }
        }
    }

    public class AttrGroups : Pool<AttrGroups>
    {
        public Dictionary<long, AttrGroup> Groups;

        private Action<string, PropertyValue> m_Action;

        public static AttrGroups Create(Action<string, PropertyValue> action, bool isPool = true)
        {
            AttrGroups attr = Pool<AttrGroups>.Take(isPool);
            attr.Groups = Pools.GetDict<long, AttrGroup>();
            attr.m_Action = action;
            return attr;
        }

        public override void Dispose()
        {
            if (Groups != null)
            {
                foreach (var value in Groups)
                {
                    value.Value.Dispose();
                }

                Pools.Release(Groups);
            }

            Groups = null;
            m_Action = null;
            base.Dispose();
        }

        public void Refresh(long type, Action<AttrGroup> handler)
        {
            AttrGroup group = GetGroup(type, true);
            group.Clear();
            handler(group);
        }

        public PropertyValue GetGroupValue(long type, string attr)
        {
            // A missing group or attribute falls back to PropertyValue.Defult instead of null.
            return GetGroup(type, false)?.GetPValue(attr) ?? PropertyValue.Defult;
        }

        /// <summary>
        /// Returns null when the group is absent and addIfNoExist is false.
        /// </summary>
        public AttrGroup GetGroup(long type, bool addIfNoExist = false)
        {
            if (Groups.TryGetValue(type, out var value))
            {
                return value;
            }
            else if (addIfNoExist)
            {
                value = AttrGroup.Create(type, m_Action);
                Groups.Add(type, value);
            }

            return value;
        }

        public void Clear(long type)
        {
            if (Groups.TryGetValue(type, out var group))
            {
                group.Clear();
            }
        }

        public void ClearAll()
        {
            foreach (long values in Groups.Keys)
            {
                Groups[values].Clear();
            }
        }

        /// <summary>
        /// Unlike Dispose, the map and the action are kept, so GetGroup(type, true) can build
        /// groups again afterwards.
        /// </summary>
        public void ClearAndDispose()
        {
            if (Groups != null)
            {
                foreach (var value in Groups)
                {
                    value.Value.Dispose();
                }

                Groups.Clear();
            }
        }
    }
}
