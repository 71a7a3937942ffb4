/*
 * Charater keeps a character's attribute rules and its named BaseAttr values in pooled
 * collections, and its lookups return zero or null for names that are not present. CharacterAttr,
 * a sealed subclass tied to a unit id, passes Init, Refresh and PrintAttr to the handler table
 * held by CharacterAttrRuntimeBridge. That table must be bound through Bind before any of those
 * calls, or the Handlers getter throws InvalidOperationException. RefreshGroup walks every group
 * of an AttrGroups and refreshes each attribute in it, optionally skipping names. Dispose disposes
 * each rule and attribute and releases both collections, leaving them null.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public sealed class CharacterAttr : Charater
    {
        public int UnitId { get; private set; }

        public CharacterAttr(int unitId)
        {
            UnitId = unitId;
        }

        /// <summary>
        /// The id is set before Init so the bound initializer sees the new unit.
        /// </summary>
        public void RefreshData(int unitId)
        {
            UnitId = unitId;
            Init(false);
        }

        public override void Init(bool isPool = false)
        {
            CharacterAttrRuntimeBridge.Handlers.Initialize(this, isPool);
        }

        public void AddRule(AttrRule rule)
        {
            m_Rules.Add(rule);
        }

        public void RefreshGroup(AttrGroups groups)
        {
            // A null AttrGroups or a null group map does nothing.
            if (groups?.Groups == null) return;
            foreach (var value in groups.Groups.Values)
            {
                foreach (var attr in value.Attrs)
                {
                    Refresh(attr.Key, attr.Value);
                }
            }
        }

        /// <summary>
        /// A null filter falls back to the plain overload; otherwise names for which the filter
        /// returns true are skipped.
        /// </summary>
        public void RefreshGroup(AttrGroups groups, Func<string, bool> except)
        {
            if (except == null)
            {
                RefreshGroup(groups);
                return;
            }

            if (groups?.Groups == null) return;
            foreach (var value in groups.Groups.Values)
            {
                foreach (var attr in value.Attrs)
                {
                    if (!except(attr.Key))
                    {
                        Refresh(attr.Key, attr.Value);
                    }
                }
            }
        }

        public override void Refresh(string attrName, PropertyValue attrValue)
        {
            CharacterAttrRuntimeBridge.Handlers.Refresh(this, attrName, attrValue);
        }

        public override void Dispose()
        {
            UnitId = 0;
            base.Dispose();
        }

        public override void PrintAttr()
        {
            CharacterAttrRuntimeBridge.Handlers.Print(this);
        }
    }

    /// <summary>
    /// The constructor rejects null delegates, so a bound table always holds three callable
    /// handlers.
    /// </summary>
    public sealed class CharacterAttrHandlers
    {
        public CharacterAttrHandlers(
            Action<CharacterAttr, bool> initialize,
            Action<CharacterAttr, string, PropertyValue> refresh,
            Action<CharacterAttr> print)
        {
            Initialize = initialize ?? throw new ArgumentNullException(nameof(initialize));
            Refresh = refresh ?? throw new ArgumentNullException(nameof(refresh));
            Print = print ?? throw new ArgumentNullException(nameof(print));
        }

        public Action<CharacterAttr, bool> Initialize { get; }
        public Action<CharacterAttr, string, PropertyValue> Refresh { get; }
        public Action<CharacterAttr> Print { get; }
    }

    public static class CharacterAttrRuntimeBridge
    {
        private static CharacterAttrHandlers s_Handlers;

        public static CharacterAttrHandlers Handlers
        {
            get
            {
                // Volatile.Read returns the latest table written by Bind even when Bind ran on
                // another thread.
                var handlers = System.Threading.Volatile.Read(ref s_Handlers);
                if (handlers == null)
                {
                    throw new InvalidOperationException("CharacterAttr 热更函数表尚未绑定");
                }
                return handlers;
            }
        }

        /// <summary>
        /// Interlocked.Exchange swaps the table in one step; binding again replaces the earlier
        /// table.
        /// </summary>
        public static void Bind(CharacterAttrHandlers handlers)
        {
            if (handlers == null)
            {
                throw new ArgumentNullException(nameof(handlers));
            }

            System.Threading.Interlocked.Exchange(ref s_Handlers, handlers);
        }
    }

    public partial class Charater : ICharater
    {
        public List<IAttrRule> Rules => m_Rules;
        public Dictionary<string, BaseAttr> Attrs => m_Attrs;
        protected List<IAttrRule> m_Rules;
        protected Dictionary<string, BaseAttr> m_Attrs;

        public Charater()
        {
            m_Rules = Pools.GetList<IAttrRule>();
            m_Attrs = Pools.GetDict<string, BaseAttr>();
        }

        /// <summary>
        /// After this both collections are null, so lookups such as Get would throw
        /// NullReferenceException; a second call finds them null and does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_Rules != null)
            {
                m_Rules.ForEach(value =>
                {
                    value?.Dispose();
                });
                Pools.Release(m_Rules);
                m_Rules = null;
            }

            if (m_Attrs != null)
            {
                foreach (var value in m_Attrs)
                {
                    value.Value?.Dispose();
                }

                Pools.Release(m_Attrs);
                m_Attrs = null;
            }
        }

        public virtual void Init(bool isPool = false)
        {
        }

        /// <summary>
        /// True as soon as any one rule matches; an empty rule list gives false.
        /// </summary>
        public virtual bool IsMatchRule(int value)
        {
            foreach (var rule in m_Rules)
            {
                if (rule.IsMatchRule(value))
                {
                    return true;
                }
            }

            return false;
        }

        //计算基础属性
        public virtual void Refresh(string attrName, PropertyValue attrValue)
        {
        }

        protected virtual void RefreshValue(BaseAttr attr, string attrName, string bindName, PropertyValue attrValue)
        {
        }

        public int GetIntBaseValue(string attrName)
        {
            return GetBaseValue(attrName).int_value;
        }

        /// <summary>
        /// Returns the Initial value before modifiers, whereas Get returns the modified Value.
        /// </summary>
        public Fix64 GetBaseValue(string attrName)
        {
            if (m_Attrs.TryGetValue(attrName, out var value))
            {
                return value.Initial.Value;
            }

            return Fix64.zero;
        }

        public int GetInt(string attrName)
        {
            return Get(attrName).int_value;
        }

        public Fix64 Get(string attrName)
        {
            if (m_Attrs.TryGetValue(attrName, out var value))
            {
                return value.Value;
            }

            return Fix64.zero;
        }

        public BaseAttr GetBaseAttr(string attrName)
        {
            if (m_Attrs.TryGetValue(attrName, out var value))
            {
                return value;
            }

            return null;
        }

        public Fix64 Get(string attrName, int sub)
        {
            return Fix64.zero;
        }

        public bool CheckAttr(string attrName)
        {
            return m_Attrs.ContainsKey(attrName);
        }

        public virtual void PrintAttr()
        {
        }
    }
}
