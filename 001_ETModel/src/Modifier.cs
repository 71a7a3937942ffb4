/*
 * Defines arithmetic modifiers that transform a Fix64 using a value held as their context, and
 * static factories that build them. Modifier's methods create a NumericalModifier or
 * IntegerModifier, first wrapping a raw Fix64 in a pooled ReadOnlyValue, and set Name and Symbol
 * through an object initializer. A modifier registers itself as a listener on its context when
 * that context is a change source. It then relays the context's changes to its own listeners, so a
 * change to the operand reaches whoever observes the modifier. Dispose undoes that registration,
 * and RemoveAll is a small collection helper.
 */
using System;
using System.Text;
using ETModel;

namespace ETModel
{
    public static class ModifiableValueExten
    {
        /// <summary>
        /// Calls Remove until it returns false, so every equal occurrence goes, and returns how
        /// many were removed. For a collection holding a, a, b, RemoveAll(a) returns 2 and leaves
        /// b; an absent item gives 0.
        /// </summary>
        public static int RemoveAll<T>(this System.Collections.Generic.ICollection<T> collection, T item)
        {
            var count = 0;
            while (collection.Remove(item))
                count++;
            return count;
        }
    }

    /// <summary>
    /// Base for modifiers: holds the context, a display name and an enabled flag. It is both a
    /// listener on the context and a change source for its own observers.
    /// </summary>
    public abstract class ContextModifier<T> : IModifier<T>, IModifier, IDisposable, IValueChangeSource, IValueChangeListener
        where T : IReadOnlyValue
    {
        bool m_Enabled = true;
        /// <summary>
        /// Mutable struct kept as a field so Add, Remove and Notify change it in place; a readonly
        /// field or a copy in a local would make those changes land on a copy.
        /// </summary>
        ValueChangeListenerCollection m_ValueChangeListeners;

        public ContextModifier(T context)
        {
            // Subscribes before Context is assigned. A context that is not a change source is
            // still stored, but its changes are never relayed.
            if (context is IValueChangeSource source)
                source.AddValueChangeListener(this);
            Context = context;
        }

        public abstract Fix64 Modify(Fix64 given);

        public string Name { get; set; }

        public virtual bool Enabled
        {
            get => m_Enabled;
            set
            {
                // Assigning the current value again is ignored, so listeners hear only real
                // toggles.
                if (m_Enabled == value)
                    return;

                m_Enabled = value;
                OnChange();
            }
        }
        protected void OnChange()
        {
            m_ValueChangeListeners.Notify(this);
        }

        /// <summary>
        /// Context changes are re-raised with this modifier as sender, so observers see the
        /// modifier rather than its operand.
        /// </summary>
        void IValueChangeListener.OnValueChanged(object sender)
        {
            OnChange();
        }

        public T Context { get; }

        /// <summary>
        /// Detaches from the context and drops all listeners; the context object itself is not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            if (Context is IValueChangeSource source)
                source.RemoveValueChangeListener(this);
            m_ValueChangeListeners.Clear();
        }

        void IValueChangeSource.AddValueChangeListener(IValueChangeListener listener)
        {
            m_ValueChangeListeners.Add(listener);
        }

        void IValueChangeSource.RemoveValueChangeListener(IValueChangeListener listener)
        {
            m_ValueChangeListeners.Remove(listener);
        }

        /// <summary>
        /// Yields the quoted name and a space when Name is set, then the context's text, for
        /// example "Bonus" 5.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (Name != null)
            {
                sb.Append('"');
                sb.Append(Name);
                sb.Append('"');
                sb.Append(' ');
            }
            sb.Append(Context);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Runs the operation from NumericalModifier, then passes the result through int_value and back
    /// to Fix64.
    /// </summary>
    public class IntegerModifier<T> : NumericalModifier<T>
        where T : IReadOnlyValue
    {
        public IntegerModifier(T context) : base(context)
        {
        }

        public override Fix64 Modify(Fix64 given)
        {
            var result = base.Modify(given);
            return (Fix64)result.int_value;
        }
    }

    /// <summary>
    /// Fix64 overloads wrap the number in a pooled ReadOnlyValue and forward to the IReadOnlyValue
    /// overload. IValue overloads keep the live value as context, so later writes to it change what
    /// Modify returns. A null Name is left out of ToString.
    /// </summary>
    public static class Modifier
    {
        public static IModifier<IReadOnlyValue> Divide(Fix64 v, string name = null)
        {
            return Divide(ReadOnlyValue.Create(v), name);
        }

        public static IModifier<IReadOnlyValue> Divide(IReadOnlyValue v, string name = null)
        {
            // The initializer runs after the base constructor, so the context is already
            // subscribed when Symbol is set; changing Symbol later raises no notification.
            return new NumericalModifier<IReadOnlyValue>(v) { Name = name, Symbol = '/' };
        }

        public static IModifier<IValue> Divide<S>(IValue v, string name = null)
        {
            return new NumericalModifier<IValue>(v) { Name = name, Symbol = '/' };
        }

        public static IModifier<IValue> IntegerDivide(IValue v, string name = null)
        {
            return new IntegerModifier<IValue>(v) { Name = name, Symbol = '/' };
        }

        public static IModifier<IReadOnlyValue> Minus(Fix64 v, string name = null)
        {
            return Minus(ReadOnlyValue.Create(v), name);
        }

        public static IModifier<IReadOnlyValue> Minus(IReadOnlyValue v, string name = null)
        {
            return new NumericalModifier<IReadOnlyValue>(v) { Name = name, Symbol = '-' };
        }

        public static IModifier<IValue> Minus(IValue v, string name = null)
        {
            return new NumericalModifier<IValue>(v) { Name = name, Symbol = '-' };
        }

        public static IModifier<IValue> IntegerMinus(IValue v, string name = null)
        {
            return new IntegerModifier<IValue>(v) { Name = name, Symbol = '-' };
        }

        public static IModifier<IReadOnlyValue> Plus(Fix64 v, string name = null)
        {
            return Plus(ReadOnlyValue.Create(v), name);
        }

        public static IModifier<IReadOnlyValue> Plus(IReadOnlyValue v, string name = null)
        {
            return new NumericalModifier<IReadOnlyValue>(v) { Name = name, Symbol = '+' };
        }

        public static IModifier<IValue> Plus(IValue v, string name = null)
        {
            return new NumericalModifier<IValue>(v) { Name = name, Symbol = '+' };
        }

        public static IModifier<IReadOnlyValue> IntegerPlus(IReadOnlyValue v, string name = null)
        {
            return new IntegerModifier<IReadOnlyValue>(v) { Name = name, Symbol = '+' };
        }

        public static IModifier<IValue> IntegerPlus(IValue v, string name = null)
        {
            return new IntegerModifier<IValue>(v) { Name = name, Symbol = '+' };
        }

        public static IModifier<IReadOnlyValue> Substitute(Fix64 v, string name = null)
        {
            return Substitute(ReadOnlyValue.Create(v), name);
        }

        public static IModifier<IReadOnlyValue> Substitute(IReadOnlyValue v, string name = null)
        {
            return new NumericalModifier<IReadOnlyValue>(v) { Name = name, Symbol = '=' };
        }

        public static IModifier<IValue> Substitute(IValue v, string name = null)
        {
            return new NumericalModifier<IValue>(v) { Name = name, Symbol = '=' };
        }

        public static IModifier<IValue> IntegerSubstitute(IValue v, string name = null)
        {
            return new IntegerModifier<IValue>(v) { Name = name, Symbol = '=' };
        }

        public static IModifier<IReadOnlyValue> Times(Fix64 v, string name = null)
        {
            return Times(ReadOnlyValue.Create(v), name);
        }

        public static IModifier<IReadOnlyValue> Times(IReadOnlyValue v, string name = null)
        {
            return new NumericalModifier<IReadOnlyValue>(v) { Name = name, Symbol = '*' };
        }

        public static IModifier<IValue> Times(IValue v, string name = null)
        {
            return new NumericalModifier<IValue>(v) { Name = name, Symbol = '*' };
        }

        public static IModifier<IValue> IntegerTimes(IValue v, string name = null)
        {
            return new IntegerModifier<IValue>(v) { Name = name, Symbol = '*' };
        }

        public static IModifier<IReadOnlyValue> IntegerTimes(IReadOnlyValue v, string name = null)
        {
            return new IntegerModifier<IReadOnlyValue>(v) { Name = name, Symbol = '*' };
        }
    }

    /// <summary>
    /// Applies one binary operation chosen by Symbol, with the given value on the left and the
    /// context's current Value on the right. Symbol starts as '?', which Modify rejects.
    /// </summary>
    public class NumericalModifier<T> : ContextModifier<T>
        where T : IReadOnlyValue
    {
        public char Symbol { get; set; } = '?';

        public NumericalModifier(T context) : base(context)
        {
        }

        public override Fix64 Modify(Fix64 given)
        {
            // The context is read on every call, so the result follows its latest value; with
            // Symbol '-', given 10 and a context of 3, the result is 7.
            var v = (IReadOnlyValue)Context;
            switch (Symbol)
            {
                case '+':
                    return given + v.Value;
                case '-':
                    return given - v.Value;
                case '*':
                    return given * v.Value;
                case '/':
                    return given / v.Value;
                // '=' ignores the given value and returns the context's value.
                case '=':
                    return v.Value;
                default:
                    // Any symbol other than the five handled ones, including the default '?',
                    // throws here.
                    throw new NotImplementedException("Unsupported symbol: " + Symbol);
            }
        }

        /// <summary>
        /// Same layout as the base ToString with the symbol placed before the context, for example
        /// "Armor" *2.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (Name != null)
            {
                sb.Append('"');
                sb.Append(Name);
                sb.Append('"');
                sb.Append(' ');
            }
            sb.Append(Symbol);
            sb.Append(Context);

            return sb.ToString();
        }
    }
}
