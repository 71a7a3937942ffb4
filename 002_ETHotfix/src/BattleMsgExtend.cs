/*
 * Every Subscribe overload and SubscribeOnce pass the handler to Add, which registers it with the
 * field's MsgManager and, with autoRemove, also records the name and handler pair on the
 * component. Unsubscribe and UnsubscribeOnce undo both the manager registration and the
 * component's record. A keyed handler is removed first by its key, then added and stored under
 * that key.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Subscribing battle components to their battle field's messages (BattleField.MsgManager).
    /// With autoRemove the handler is taken off when the component is disposed; a keyed
    /// (SubscribeOnce) handler is taken off by its key, and a new one under the same key replaces
    /// the old.
    /// </summary>
    public static class BattleMsgExtend
    {
        private static void Add(BattleComponent self, string name, Delegate handler, bool autoRemove)
        {
            // A component with no battle field, or a field with no manager, gets null here; it is
            // then logged and neither registered nor recorded.
            MsgManager msg = self.BattleField?.MsgManager;
            if (msg == null)
            {
                Log.Error($"{self.GetType().Name}订阅{name}时不在战场中");
                return;
            }
            msg.Subscribe(name, handler);
            // Only recorded handlers are tracked by the component; without autoRemove the handler
            // stays with the manager unless the caller removes it.
            if (autoRemove)
            {
                self.AddSubscription(name, handler);
            }
        }

        public static void Subscribe(this BattleComponent self, string name, Action handler, bool autoRemove = false)
        {
            Add(self, name, handler, autoRemove);
        }

        public static void Subscribe<A>(this BattleComponent self, string name, Action<A> handler, bool autoRemove = false)
        {
            Add(self, name, handler, autoRemove);
        }

        public static void Subscribe<A, B>(this BattleComponent self, string name, Action<A, B> handler, bool autoRemove = false)
        {
            Add(self, name, handler, autoRemove);
        }

        public static void Subscribe<A, B, C>(this BattleComponent self, string name, Action<A, B, C> handler, bool autoRemove = false)
        {
            Add(self, name, handler, autoRemove);
        }

        public static void Subscribe<A, B, C, D>(this BattleComponent self, string name, Action<A, B, C, D> handler, bool autoRemove = false)
        {
            Add(self, name, handler, autoRemove);
        }

        public static void Unsubscribe<A>(this BattleComponent self, string name, Action<A> handler)
        {
            // Outside a field this does nothing and logs nothing, but the component's record is
            // still removed.
            self.BattleField?.MsgManager?.Unsubscribe(name, handler);
            self.RemoveSubscription(name, handler);
        }

        public static void SubscribeOnce<A>(this BattleComponent self, string name, Action<A> handler, long key)
        {
            // Taking off the old handler under the same key first keeps repeated calls with one
            // key from leaving two handlers subscribed.
            self.UnsubscribeOnce(key);
            // Keyed handlers are always recorded on the component.
            Add(self, name, handler, true);
            self.SetKeyedSubscription(key, name, handler);
        }

        public static void SubscribeOnce<A, B, C, D>(this BattleComponent self, string name, Action<A, B, C, D> handler, long key)
        {
            self.UnsubscribeOnce(key);
            Add(self, name, handler, true);
            self.SetKeyedSubscription(key, name, handler);
        }

        public static void UnsubscribeOnce(this BattleComponent self, long key)
        {
            // With an unknown key nothing is removed.
            if (self.TakeKeyedSubscription(key, out string name, out Delegate handler))
            {
                self.BattleField?.MsgManager?.Unsubscribe(name, handler);
                self.RemoveSubscription(name, handler);
            }
        }
    }
}
