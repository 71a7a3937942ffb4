/*
 * Registers code assemblies by name, and on each registration rescans every type of all of them to
 * rebuild the system tables and event handlers, then runs the queued load systems. Components come
 * in through Add(Component). Those whose type has a load, update or late-update system are tracked
 * by instance id and queued. Update and LateUpdate drain their queues once per call, carrying live
 * components forward and dropping disposed ones. The Awake overloads find a component's systems by
 * its type when called, and a separate int-keyed table of delegates serves Publish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// Holds the registered assemblies by name, the systems found in them by [ObjectSystem], the
    /// live components that have load, update or late-update systems, and the int-keyed event bus.
    /// Adding an assembly under a name already used replaces it and runs every load system.
    /// </summary>
    public sealed class EventSystem
    {
        private readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Holds every system that is none of load, update, late-update or destroy; each Awake
        /// overload filters this list by the IAwake interface it needs, so one list per type serves
        /// every arity.
        /// </summary>
        private readonly Dictionary<Type, List<object>> awakeSystems = new Dictionary<Type, List<object>>();
        private readonly Dictionary<Type, List<ILoadSystem>> loadSystems = new Dictionary<Type, List<ILoadSystem>>();
        private readonly Dictionary<Type, List<IUpdateSystem>> updateSystems = new Dictionary<Type, List<IUpdateSystem>>();
        private readonly Dictionary<Type, List<ILateUpdateSystem>> lateUpdateSystems = new Dictionary<Type, List<ILateUpdateSystem>>();
        private readonly Dictionary<Type, List<IDestroySystem>> destroySystems = new Dictionary<Type, List<IDestroySystem>>();
        /// <summary>
        /// This cache and subclasses below are filled lazily by GetTypes and GetSubclass and
        /// cleared on each assembly Add, so the types of a new assembly are seen.
        /// </summary>
        private readonly Dictionary<Type, List<Type>> typesByAttribute = new Dictionary<Type, List<Type>>();
        private readonly Dictionary<Type, List<Type>> subclasses = new Dictionary<Type, List<Type>>();
        /// <summary>
        /// Add never clears this table, so delegates registered here survive an assembly reload,
        /// unlike eventHandlers.
        /// </summary>
        private readonly Dictionary<int, List<Delegate>> events = new Dictionary<int, List<Delegate>>();
        /// <summary>
        /// Keyed by object: an [Event] handler sits under its name string and an [AsyncEvent]
        /// handler under a Type, so the two kinds never share a key.
        /// </summary>
        private readonly Dictionary<object, List<object>> eventHandlers = new Dictionary<object, List<object>>();

        /// <summary>
        /// Holds only components whose type had a load, update or late-update system when they were
        /// added, so Get(long) returns null for all others.
        /// </summary>
        private readonly Dictionary<long, Component> allComponents = new Dictionary<long, Component>();
        /// <summary>
        /// Each pair of queues is double-buffered: Run drains one into the other, then swaps them.
        /// </summary>
        private Queue<long> updates = new Queue<long>();
        private Queue<long> updates2 = new Queue<long>();
        private Queue<long> lateUpdates = new Queue<long>();
        private Queue<long> lateUpdates2 = new Queue<long>();
        private readonly Queue<long> loaders = new Queue<long>();

        private List<Type> allTypes = new List<Type>();

        public void Add(string name, Assembly assembly)
        {
            this.assemblies[name] = assembly;

            // Rebuilt from every registered assembly, not only the one just added, because the
            // caches below are all cleared and refilled from this list.
            this.allTypes = this.assemblies.Values.SelectMany(a => a.GetTypes()).ToList();
            this.typesByAttribute.Clear();
            this.subclasses.Clear();
            this.awakeSystems.Clear();
            this.loadSystems.Clear();
            this.updateSystems.Clear();
            this.lateUpdateSystems.Clear();
            this.destroySystems.Clear();
            this.eventHandlers.Clear();

            foreach (Type type in this.GetTypes(typeof (ObjectSystemAttribute)))
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                IObjectSystem system = (IObjectSystem) Activator.CreateInstance(type);
                // The first matching case wins: a system that is both load and update is filed
                // only as a load system, because the cases are checked in the order load, update,
                // late-update, destroy.
                switch (system)
                {
                    case ILoadSystem loadSystem:
                        AddTo(this.loadSystems, system.Type(), loadSystem);
                        break;
                    case IUpdateSystem updateSystem:
                        AddTo(this.updateSystems, system.Type(), updateSystem);
                        break;
                    case ILateUpdateSystem lateUpdateSystem:
                        AddTo(this.lateUpdateSystems, system.Type(), lateUpdateSystem);
                        break;
                    case IDestroySystem destroySystem:
                        AddTo(this.destroySystems, system.Type(), destroySystem);
                        break;
                    default:
                        // Awake systems and any other IObjectSystem land here by default;
                        // Systems<T> later keeps only those of the asked-for interface.
                        AddTo(this.awakeSystems, system.Type(), (object) system);
                        break;
                }
            }

            // [Event] handlers by event name, [AsyncEvent] ones by the type of their argument.
            foreach (Type type in this.GetTypes(typeof (EventAttribute)).Where(t => !t.IsAbstract))
            {
                // One instance is made per handler class and reused for every Run of that name.
                AddTo(this.eventHandlers, type.GetCustomAttribute<EventAttribute>().Type, Activator.CreateInstance(type));
            }

            foreach (Type type in this.GetTypes(typeof (AsyncEventAttribute)).Where(t => !t.IsAbstract))
            {
                // The key is the first generic argument of the direct base class; for example, a
                // class deriving from AAsyncEvent<int> is stored under typeof(int), which
                // RunAsync<int> looks up.
                AddTo(this.eventHandlers, type.BaseType.GetGenericArguments()[0], Activator.CreateInstance(type));
            }

            // Load runs last so the load systems come from the freshly rebuilt tables; a component
            // whose type lost its load system is dropped from the queue there.
            this.Load();
        }

        private static void AddTo<K, T>(Dictionary<K, List<T>> dictionary, K type, T value)
        {
            if (!dictionary.TryGetValue(type, out List<T> list))
            {
                list = new List<T>();
                dictionary.Add(type, list);
            }

            list.Add(value);
        }

        private IEnumerable<T> EventHandlers<T>(object key)
        {
            // OfType keeps only handlers of the asked-for shape, so a handler registered under the
            // name but with another arity is skipped without error; ToArray gives a snapshot.
            return this.eventHandlers.TryGetValue(key, out List<object> list) ? list.OfType<T>().ToArray() : Array.Empty<T>();
        }

        /// <summary>
        /// Runs the [Event(type)] handlers; one that throws is logged and the others still run.
        /// </summary>
        public void Run(string type)
        {
            // Only AEvent handlers with no arguments are run here; Run<A, B> reaches the
            // two-argument ones.
            foreach (AEvent handler in this.EventHandlers<AEvent>(type))
            {
                try
                {
                    handler.Run();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        public void Run<A, B>(string type, A a, B b)
        {
            foreach (AEvent<A, B> handler in this.EventHandlers<AEvent<A, B>>(type))
            {
                try
                {
                    handler.Run(a, b);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Awaits the [AsyncEvent] handlers of the argument's type one after another.
        /// </summary>
        public async ETTask RunAsync<T>(T arg)
        {
            // Each handler is awaited before the next starts, so they run in registration order; a
            // throw is logged and the loop goes on.
            foreach (AAsyncEvent<T> handler in this.EventHandlers<AAsyncEvent<T>>(typeof (T)))
            {
                try
                {
                    await handler.Handle(arg);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        public Assembly Get(string name)
        {
            return this.assemblies.TryGetValue(name, out Assembly assembly) ? assembly : null;
        }

        /// <summary>
        /// The types of every registered assembly that carry the attribute (or one derived from it).
        /// </summary>
        public List<Type> GetTypes(Type attributeType)
        {
            // IsDefined with false ignores attributes inherited from base classes, so a subclass
            // of a marked class is found only if it carries the attribute itself.
            if (!this.typesByAttribute.TryGetValue(attributeType, out List<Type> list))
            {
                list = this.allTypes.Where(t => t.IsDefined(attributeType, false)).ToList();
                this.typesByAttribute.Add(attributeType, list);
            }

            return list;
        }

        /// <summary>
        /// The concrete classes of every registered assembly that derive from or implement the type.
        /// </summary>
        public List<Type> GetSubclass(Type baseType)
        {
            if (!this.subclasses.TryGetValue(baseType, out List<Type> list))
            {
                // Excludes the type itself, interfaces and abstract classes; a concrete class
                // implementing an interface counts as its subclass.
                list = this.allTypes.Where(t => t != baseType && t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t)).ToList();
                this.subclasses.Add(baseType, list);
            }

            return list;
        }

        public void Add(Component component)
        {
            Type type = component.GetType();
            // A component with only awake or destroy systems is not tracked, so Get(instanceId)
            // never returns it.
            if (this.loadSystems.ContainsKey(type) || this.updateSystems.ContainsKey(type) || this.lateUpdateSystems.ContainsKey(type))
            {
                this.allComponents[component.InstanceId] = component;
            }

            if (this.loadSystems.ContainsKey(type))
            {
                // Queuing does not run the load system; it runs at the next Load call, which
                // Add(name, assembly) makes.
                this.loaders.Enqueue(component.InstanceId);
            }

            if (this.updateSystems.ContainsKey(type))
            {
                this.updates.Enqueue(component.InstanceId);
            }

            if (this.lateUpdateSystems.ContainsKey(type))
            {
                this.lateUpdates.Enqueue(component.InstanceId);
            }
        }

        /// <summary>
        /// The live component of that instance id, or null.
        /// </summary>
        public Component Get(long instanceId)
        {
            this.allComponents.TryGetValue(instanceId, out Component component);
            return component;
        }

        public void Remove(long instanceId)
        {
            this.allComponents.Remove(instanceId);
        }

        private IEnumerable<T> Systems<T>(Component component) where T : class
        {
            // Resolved lazily by yield, so an Awake call with no systems for the type does
            // nothing.
            if (this.awakeSystems.TryGetValue(component.GetType(), out List<object> list))
            {
                foreach (object system in list)
                {
                    if (system is T t)
                    {
                        yield return t;
                    }
                }
            }
        }

        public void Awake(Component component)
        {
            foreach (IAwake system in this.Systems<IAwake>(component))
            {
                system.Run(component);
            }
        }

        public void Awake<A>(Component component, A a)
        {
            foreach (IAwake<A> system in this.Systems<IAwake<A>>(component))
            {
                system.Run(component, a);
            }
        }

        public void Awake<A, B>(Component component, A a, B b)
        {
            foreach (IAwake<A, B> system in this.Systems<IAwake<A, B>>(component))
            {
                system.Run(component, a, b);
            }
        }

        public void Awake<A, B, C>(Component component, A a, B b, C c)
        {
            foreach (IAwake<A, B, C> system in this.Systems<IAwake<A, B, C>>(component))
            {
                system.Run(component, a, b, c);
            }
        }

        /// <summary>
        /// Runs the load systems of every live component that has one; called after each Add.
        /// </summary>
        public void Load()
        {
            // The count is fixed first, so each queued id is handled once per call even though
            // live ones are queued again; for example, with three ids where one is disposed, two
            // remain queued afterwards.
            int count = this.loaders.Count;
            while (count-- > 0)
            {
                long instanceId = this.loaders.Dequeue();
                if (!this.allComponents.TryGetValue(instanceId, out Component component) || component.IsDisposed)
                {
                    continue;
                }

                if (!this.loadSystems.TryGetValue(component.GetType(), out List<ILoadSystem> systems))
                {
                    continue;
                }

                // Queued again before the systems run, so a component whose load system throws
                // still stays in the queue.
                this.loaders.Enqueue(instanceId);
                foreach (ILoadSystem system in systems)
                {
                    try
                    {
                        system.Run(component);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }

        public void Destroy(Component component)
        {
            // Removed before the destroy systems run, so Get(instanceId) returns null from inside
            // them.
            this.allComponents.Remove(component.InstanceId);
            if (!this.destroySystems.TryGetValue(component.GetType(), out List<IDestroySystem> systems))
            {
                return;
            }

            foreach (IDestroySystem system in systems)
            {
                try
                {
                    system.Run(component);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        public void Update()
        {
            this.Run(ref this.updates, ref this.updates2, this.updateSystems);
        }

        public void LateUpdate()
        {
            this.Run(ref this.lateUpdates, ref this.lateUpdates2, this.lateUpdateSystems);
        }

        /// <summary>
        /// Components disposed since the last frame drop out of the queue; the others are carried
        /// to the next frame.
        /// </summary>
        private void Run<T>(ref Queue<long> queue, ref Queue<long> next, Dictionary<Type, List<T>> systems) where T : class
        {
            // queue is the same object that Add(Component) enqueues into, so a component added
            // during this pass is updated in the same pass.
            while (queue.Count > 0)
            {
                long instanceId = queue.Dequeue();
                if (!this.allComponents.TryGetValue(instanceId, out Component component) || component.IsDisposed)
                {
                    continue;
                }

                // A component whose type no longer has a system is not queued again, so it stops
                // updating for good; only Add(Component) could queue it again.
                if (!systems.TryGetValue(component.GetType(), out List<T> list))
                {
                    continue;
                }

                // Carried forward before its systems run, so an exception does not drop the
                // component from later frames.
                next.Enqueue(instanceId);
                foreach (T system in list)
                {
                    try
                    {
                        switch (system)
                        {
                            case IUpdateSystem update:
                                update.Run(component);
                                break;
                            case ILateUpdateSystem lateUpdate:
                                lateUpdate.Run(component);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }

            // The swap makes next the live queue for the following frame, and the drained queue
            // becomes the empty buffer.
            ObjectHelper.Swap(ref queue, ref next);
        }

        public void Register(int id, Delegate action)
        {
            if (!this.events.TryGetValue(id, out List<Delegate> list))
            {
                list = new List<Delegate>();
                this.events.Add(id, list);
            }

            // Duplicates are allowed: registering the same delegate twice makes Publish call it
            // twice.
            list.Add(action);
        }

        public void Register<A>(int id, Action<A> action) => this.Register(id, (Delegate) action);

        public void Register<A, B>(int id, Action<A, B> action) => this.Register(id, (Delegate) action);

        public void Register<A, B, C>(int id, Action<A, B, C> action) => this.Register(id, (Delegate) action);

        /// <summary>
        /// Removes the first registered delegate equal to the one given (same target and method).
        /// </summary>
        public void UnRegister(int id, Delegate action)
        {
            if (this.events.TryGetValue(id, out List<Delegate> list))
            {
                // List.Remove takes out only the first equal delegate, so one of two duplicate
                // registrations stays.
                list.Remove(action);
            }
        }

        public void Publish(int id, params object[] args)
        {
            if (!this.events.TryGetValue(id, out List<Delegate> list))
            {
                return;
            }

            // Iterates a copy, so a handler may register or unregister for the same id during
            // Publish without breaking the loop.
            foreach (Delegate action in list.ToArray())
            {
                try
                {
                    // DynamicInvoke needs args to match the delegate's parameters in count and
                    // type; for example, a delegate registered with Register<int, string> expects
                    // Publish(id, 5, "a"). A mismatch or a throwing handler is logged, and the
                    // next delegate still runs.
                    action.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }
    }
}
