/*
 * Gives a component a set of child components keyed by type. Each AddComponent overload has
 * ComponentFactory build the child with this entity as its parent and with the entity's own pool
 * flag, and Attach then records it. componentDict is the runtime lookup and is not stored by BSON.
 * The components set is stored as element "C" and gets only children that implement
 * ISerializeToEntity. Removing a child takes it out of both collections and disposes it.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// A component that holds other components, one per type. Those marked ISerializeToEntity are
    /// also kept in the serialized set.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Entity : Component
    {
        [BsonElement("C")]
        [BsonIgnoreIfNull]
        protected HashSet<Component> components = new HashSet<Component>();

        [BsonIgnore]
        protected Dictionary<Type, Component> componentDict = new Dictionary<Type, Component>();

        public Entity()
        {
        }

        protected Entity(long id)
        {
            this.Id = id;
        }

        private K Attach<K>(K component) where K : Component
        {
            // The key is the type argument K, not the object's runtime type, so a child must be
            // fetched or removed with the same K it was added under.
            Type type = typeof (K);
            if (this.componentDict.ContainsKey(type))
            {
                // Only one child is allowed per type: a second AddComponent with the same K throws
                // here, after the factory call has already run.
                throw new Exception($"AddComponent, component already exist, id: {this.Id}, component: {type.Name}");
            }

            this.componentDict.Add(type, component);
            if (component is ISerializeToEntity)
            {
                this.components.Add(component);
            }

            return component;
        }

        public K AddComponent<K>() where K : Component, new()
        {
            return this.Attach(ComponentFactory.CreateWithParent<K>(this, this.IsFromPool));
        }

        public K AddComponent<K, P1>(P1 p1) where K : Component, new()
        {
            return this.Attach(ComponentFactory.CreateWithParent<K, P1>(this, p1, this.IsFromPool));
        }

        public K AddComponent<K, P1, P2>(P1 p1, P2 p2) where K : Component, new()
        {
            return this.Attach(ComponentFactory.CreateWithParent<K, P1, P2>(this, p1, p2, this.IsFromPool));
        }

        public K AddComponent<K, P1, P2, P3>(P1 p1, P2 p2, P3 p3) where K : Component, new()
        {
            return this.Attach(ComponentFactory.CreateWithParent<K, P1, P2, P3>(this, p1, p2, p3, this.IsFromPool));
        }

        public K GetComponent<K>() where K : Component
        {
            return this.componentDict.TryGetValue(typeof (K), out Component component) ? (K) component : null;
        }

        public void RemoveComponent<K>() where K : Component
        {
            this.RemoveComponent(typeof (K));
        }

        /// <summary>
        /// Removes and disposes every component whose type matches (a reload drops the old Hotfix generation's).
        /// </summary>
        public void RemoveComponents(Predicate<Type> match)
        {
            // The keys are copied first because RemoveComponent changes componentDict inside the
            // loop, and changing a dictionary while enumerating it throws.
            foreach (Type type in new List<Type>(this.componentDict.Keys))
            {
                if (match(type))
                {
                    this.RemoveComponent(type);
                }
            }
        }

        private void RemoveComponent(Type type)
        {
            if (!this.componentDict.TryGetValue(type, out Component component))
            {
                return;
            }

            this.componentDict.Remove(type);
            // For a child that does not implement ISerializeToEntity this finds nothing, because
            // Attach never put it in the set.
            this.components.Remove(component);
            component.Dispose();
        }

        public override void Dispose()
        {
            // A second Dispose returns here, so the children are not disposed twice.
            if (this.IsDisposed)
            {
                return;
            }

            this.DoDispose();
            base.Dispose();
        }

        /// <summary>
        /// The disposal work before the entity itself goes: by default its components are disposed.
        /// </summary>
        protected virtual void DoDispose()
        {
            foreach (Component component in this.componentDict.Values)
            {
                // A failing child is logged and the rest are still disposed; the collections are
                // cleared only after the loop, so the enumeration is not disturbed.
                try
                {
                    component.Dispose();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            this.componentDict.Clear();
            this.components.Clear();
        }
    }
}
