/*
 * Base classes for systems that act on objects of one type T. Each reports T through
 * IObjectSystem.Type and offers an untyped Run, which casts the object to T and hands it to an
 * abstract method that the subclass writes. Awake systems come in four forms, passing zero to
 * three extra arguments of types A, B and C. Load, update, late-update and destroy systems pass
 * the object alone.
 */
using System;

namespace ETModel
{
    public interface IObjectSystem
    {
        /// <summary>
        /// Every system here returns typeof(T).
        /// </summary>
        Type Type();
    }

    /// <summary>
    /// The IAwake interfaces do not derive from IObjectSystem, so each awake system implements
    /// both. The load, update, late-update and destroy interfaces derive from it instead.
    /// </summary>
    public interface IAwake
    {
        void Run(object o);
    }

    public interface IAwake<A>
    {
        void Run(object o, A a);
    }

    public interface IAwake<A, B>
    {
        void Run(object o, A a, B b);
    }

    public interface IAwake<A, B, C>
    {
        void Run(object o, A a, B b, C c);
    }

    public abstract class AwakeSystem<T> : IObjectSystem, IAwake
    {
        public Type Type() => typeof (T);

        /// <summary>
        /// The cast throws InvalidCastException when o is not a T, so Run must only get objects of
        /// the type that Type() reports.
        /// </summary>
        public void Run(object o) => this.Awake((T) o);

        public abstract void Awake(T self);
    }

    public abstract class AwakeSystem<T, A> : IObjectSystem, IAwake<A>
    {
        public Type Type() => typeof (T);

        public void Run(object o, A a) => this.Awake((T) o, a);

        public abstract void Awake(T self, A a);
    }

    public abstract class AwakeSystem<T, A, B> : IObjectSystem, IAwake<A, B>
    {
        public Type Type() => typeof (T);

        public void Run(object o, A a, B b) => this.Awake((T) o, a, b);

        public abstract void Awake(T self, A a, B b);
    }

    public abstract class AwakeSystem<T, A, B, C> : IObjectSystem, IAwake<A, B, C>
    {
        public Type Type() => typeof (T);

        public void Run(object o, A a, B b, C c) => this.Awake((T) o, a, b, c);

        public abstract void Awake(T self, A a, B b, C c);
    }

    public interface ILoadSystem : IObjectSystem
    {
        void Run(object o);
    }

    public abstract class LoadSystem<T> : ILoadSystem
    {
        public Type Type() => typeof (T);

        public void Run(object o) => this.Load((T) o);

        public abstract void Load(T self);
    }

    public interface IUpdateSystem : IObjectSystem
    {
        void Run(object o);
    }

    public abstract class UpdateSystem<T> : IUpdateSystem
    {
        public Type Type() => typeof (T);

        public void Run(object o) => this.Update((T) o);

        public abstract void Update(T self);
    }

    public interface ILateUpdateSystem : IObjectSystem
    {
        void Run(object o);
    }

    public abstract class LateUpdateSystem<T> : ILateUpdateSystem
    {
        public Type Type() => typeof (T);

        public void Run(object o) => this.LateUpdate((T) o);

        public abstract void LateUpdate(T self);
    }

    public interface IDestroySystem : IObjectSystem
    {
        void Run(object o);
    }

    public abstract class DestroySystem<T> : IDestroySystem
    {
        public Type Type() => typeof (T);

        public void Run(object o) => this.Destroy((T) o);

        public abstract void Destroy(T self);
    }
}
