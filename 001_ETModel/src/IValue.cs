using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A number that can be read.
    /// </summary>
    public interface IReadOnlyValue
    {
        Fix64 Value { get; }
    }

    /// <summary>
    /// A number that can be read and set.
    /// </summary>
    public interface IValue : IReadOnlyValue
    {
        new Fix64 Value { get; set; }
    }

    public interface IValueChangeListener
    {
        void OnValueChanged(object sender);
    }

    /// <summary>
    /// A value that tells its listeners when it changes.
    /// </summary>
    public interface IValueChangeSource
    {
        void AddValueChangeListener(IValueChangeListener listener);

        void RemoveValueChangeListener(IValueChangeListener listener);
    }

    /// <summary>
    /// One step of a modifier chain: turns the number it is given into the next one while Enabled.
    /// </summary>
    public interface IModifier : IDisposable
    {
        string Name { get; set; }

        bool Enabled { get; set; }

        Fix64 Modify(Fix64 given);
    }

    /// <summary>
    /// A modifier that reads its operand from a context value.
    /// </summary>
    public interface IModifier<T> : IModifier
    {
        T Context { get; }
    }

    /// <summary>
    /// A value computed from an initial value through a chain of modifiers.
    /// </summary>
    public interface IModifiable : IReadOnlyValue, IDisposable
    {
        IReadOnlyValue Initial { get; }

        ICollection<IModifier> Modifiers { get; }
    }

    /// <summary>
    /// A modifiable value that is itself a unit's attribute or power.
    /// </summary>
    public interface IModifiableValue : IModifiable
    {
    }
}
