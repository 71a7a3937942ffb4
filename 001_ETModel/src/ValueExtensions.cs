/*
 * Builds derived values over existing ones: Select maps a single value and Zip combines two, each
 * through a function run on every read. The inputs are bound as sources, so their changes notify
 * the derived value's listeners. The IValue Select also routes writes through the set callback,
 * which receives the original value and the new number.
 */
using System;
using System.Security.Cryptography;

namespace ETModel {
    public static class ValueExtensions {
        public static IReadOnlyValue Select(this IReadOnlyValue v, Func<Fix64, Fix64> func) {
            var result = ReadOnlyValueExtension.DerivedReadOnlyValue.Create(() => func(v.Value));
            result.BindSources(v);
            return result;
        }

        public static IReadOnlyValue Zip(this IReadOnlyValue v, IReadOnlyValue w, Func<Fix64, Fix64, Fix64> func) {
            var result = ReadOnlyValueExtension.DerivedReadOnlyValue.Create(() => func(v.Value, w.Value));
            result.BindSources(v, w);
            return result;
        }

        public static IValue Select(this IValue v, Func<Fix64, Fix64> get, Action<IValue, Fix64> set) {
            var result = PropertyValueExtension.DerivedValue.Create(() => get(v.Value), x => set(v, x));
            result.BindSource(v);
            return result;
        }
    }
}
