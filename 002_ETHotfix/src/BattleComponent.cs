using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A part of a battle: knows its battle field (a battle field is its own), is made from the
    /// pool under a parent, gets OnAwake once its battle field is set, and takes its message
    /// subscriptions (BattleMsgExtend) off when disposed. Its components are made the same way.
    /// </summary>
    public class BattleComponent : Entity
    {
        private BaseBattleField m_BattleField;

        public BaseBattleField BattleField
        {
            get { return m_BattleField ?? this as BaseBattleField; }
            set { m_BattleField = value; }
        }

        private List<KeyValuePair<string, Delegate>> m_Subscriptions;
        private Dictionary<long, KeyValuePair<string, Delegate>> m_KeyedSubscriptions;

        public static T Create<T>(BaseBattleField battleField, Component parent = null) where T : BattleComponent, new()
        {
            T component = Game.ObjectPool.Fetch<T>();
            component.Parent = parent;
            component.BattleField = battleField;
            Game.EventSystem.Add(component);
            component.OnAwake();
            Game.EventSystem.Awake(component);
            return component;
        }

        public new K AddComponent<K>() where K : Component, new()
        {
            return (K)AddComponent(typeof(K));
        }

        /// <summary>
        /// A part of a type known only at run time (a skill's deployer); null for no type.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == null)
            {
                return null;
            }
            if (this.componentDict.ContainsKey(type))
            {
                throw new Exception($"AddComponent, component already exist, id: {this.Id}, component: {type.Name}");
            }
            Component component = this.IsFromPool ? Game.ObjectPool.Fetch(type) : (Component)Activator.CreateInstance(type);
            component.Parent = this;
            this.componentDict.Add(type, component);
            BattleComponent battleComponent = component as BattleComponent;
            if (battleComponent != null)
            {
                battleComponent.BattleField = this.BattleField;
            }
            Game.EventSystem.Add(component);
            battleComponent?.OnAwake();
            Game.EventSystem.Awake(component);
            return component;
        }

        protected virtual void OnAwake()
        {
        }

        /// <summary>
        /// Puts the part on a battle field again (a pooled part taken up anew); OnInit follows.
        /// </summary>
        public void SetBattle(BaseBattleField battleField)
        {
            BattleField = battleField;
        }

        /// <summary>
        /// Runs once the part has its battle field (after SetBattle).
        /// </summary>
        public virtual void OnInit()
        {
        }

        protected override void DoDispose()
        {
            this.ClearComponents();
        }

        protected virtual void ClearComponents()
        {
            base.DoDispose();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            ClearSubscriptions();
            m_BattleField = null;
        }

        /// <summary>
        /// Takes every message subscription of the part off (MsgExtend.Clear).
        /// </summary>
        public void ClearSubscriptions()
        {
            if (m_Subscriptions != null)
            {
                MsgManager msg = BattleField?.MsgManager;
                foreach (var e in m_Subscriptions)
                {
                    msg?.Unsubscribe(e.Key, e.Value);
                }
                m_Subscriptions.Clear();
            }
            m_KeyedSubscriptions?.Clear();
        }

        internal void AddSubscription(string name, Delegate handler)
        {
            (m_Subscriptions ??= new List<KeyValuePair<string, Delegate>>()).Add(new KeyValuePair<string, Delegate>(name, handler));
        }

        internal void RemoveSubscription(string name, Delegate handler)
        {
            m_Subscriptions?.Remove(new KeyValuePair<string, Delegate>(name, handler));
        }

        internal void SetKeyedSubscription(long key, string name, Delegate handler)
        {
            (m_KeyedSubscriptions ??= new Dictionary<long, KeyValuePair<string, Delegate>>())[key] = new KeyValuePair<string, Delegate>(name, handler);
        }

        internal bool TakeKeyedSubscription(long key, out string name, out Delegate handler)
        {
            name = null;
            handler = null;
            if (m_KeyedSubscriptions == null || !m_KeyedSubscriptions.Remove(key, out var e))
            {
                return false;
            }
            name = e.Key;
            handler = e.Value;
            return true;
        }
    }
}
