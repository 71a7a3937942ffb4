/*
 * Holds the idle components of one type, named by TypeName, in first-in-first-out order. Dequeue
 * on an empty queue throws InvalidOperationException, as Queue<T> does, so Count shows whether one
 * is available.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The idle instances of one pooled component type; disposing it disposes them for good.
    /// </summary>
    public class ComponentQueue : Component
    {
        public string TypeName { get; }

        private readonly Queue<Component> queue = new Queue<Component>();

        public ComponentQueue(string typeName)
        {
            this.TypeName = typeName;
        }

        public int Count => this.queue.Count;

        public void Enqueue(Component component)
        {
            this.queue.Enqueue(component);
        }

        public Component Dequeue()
        {
            return this.queue.Dequeue();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();
            while (this.queue.Count > 0)
            {
                Component component = this.queue.Dequeue();
                // Clearing the flag first makes each component's Dispose detach it from its parent
                // instead of handing it back to the object pool.
                component.IsFromPool = false;
                component.Dispose();
            }
        }
    }
}
