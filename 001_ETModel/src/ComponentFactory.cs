/*
 * Builds components in one fixed order: take one from the object pool or construct it, set its
 * parent, register it with the event system, then run Awake with zero to three arguments. The
 * Create overloads do the same with a null parent. CreateWithId also sets Id before Awake, so the
 * awake logic sees the given id instead of the one the constructor copied from InstanceId.
 */
namespace ETModel
{
    public static class ComponentFactory
    {
        private static T New<T>(Component parent, bool fromPool) where T : Component, new()
        {
            // A pooled fetch can return a reused instance, while new T() runs the constructor,
            // which assigns a fresh InstanceId and Id.
            T component = fromPool ? Game.ObjectPool.Fetch<T>() : new T();
            component.Parent = parent;
            // Registration comes before Awake, so the component is already added to the event
            // system when its awake logic runs.
            Game.EventSystem.Add(component);
            return component;
        }

        /// <summary>
        /// fromPool defaults to true, so a caller that needs a newly constructed object must pass
        /// false.
        /// </summary>
        public static T CreateWithParent<T>(Component parent, bool fromPool = true) where T : Component, new()
        {
            T component = New<T>(parent, fromPool);
            Game.EventSystem.Awake(component);
            return component;
        }

        public static T CreateWithParent<T, A>(Component parent, A a, bool fromPool = true) where T : Component, new()
        {
            T component = New<T>(parent, fromPool);
            Game.EventSystem.Awake(component, a);
            return component;
        }

        public static T CreateWithParent<T, A, B>(Component parent, A a, B b, bool fromPool = true) where T : Component, new()
        {
            T component = New<T>(parent, fromPool);
            Game.EventSystem.Awake(component, a, b);
            return component;
        }

        public static T CreateWithParent<T, A, B, C>(Component parent, A a, B b, C c, bool fromPool = true) where T : Component, new()
        {
            T component = New<T>(parent, fromPool);
            Game.EventSystem.Awake(component, a, b, c);
            return component;
        }

        public static T Create<T>(bool fromPool = true) where T : Component, new()
        {
            return CreateWithParent<T>(null, fromPool);
        }

        public static T Create<T, A>(A a, bool fromPool = true) where T : Component, new()
        {
            return CreateWithParent<T, A>(null, a, fromPool);
        }

        public static T Create<T, A, B>(A a, B b, bool fromPool = true) where T : Component, new()
        {
            return CreateWithParent<T, A, B>(null, a, b, fromPool);
        }

        public static T Create<T, A, B, C>(A a, B b, C c, bool fromPool = true) where T : Component, new()
        {
            return CreateWithParent<T, A, B, C>(null, a, b, c, fromPool);
        }

        public static T CreateWithId<T, A>(long id, A a, bool fromPool = true) where T : Component, new()
        {
            T component = New<T>(null, fromPool);
            component.Id = id;
            Game.EventSystem.Awake(component, a);
            return component;
        }
    }
}
