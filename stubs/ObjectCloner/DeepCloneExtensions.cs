// Stand-in for the ObjectCloner library's DeepClone extension (no registry serves it): a full
// copy of an object graph, field by field, keeping shared and circular references shared in
// the copy. The per-type field lists sit in DeepCloneInternal's cache.
using System;
using System.Collections.Generic;
using System.Reflection;
using ObjectCloner.Internal;

namespace ObjectCloner.Extensions
{
    public static class DeepCloneExtensions
    {
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static T DeepClone<T>(this T source)
        {
            return (T)Clone(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object Clone(object source, Dictionary<object, object> copies)
        {
            if (source == null)
            {
                return null;
            }
            Type type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string || source is decimal || source is Type || source is Delegate || source is Pointer)
            {
                return source;
            }
            if (copies.TryGetValue(source, out object done))
            {
                return done;
            }

            if (source is Array array)
            {
                Array arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                if (array.Rank == 1 && !type.GetElementType().IsPrimitive)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Clone(array.GetValue(i), copies), i);
                    }
                }
                return arrayCopy;
            }

            object copy = s_MemberwiseClone.Invoke(source, null);
            copies[source] = copy;
            foreach (FieldInfo field in Fields(type))
            {
                field.SetValue(copy, Clone(field.GetValue(source), copies));
            }
            return copy;
        }

        /// <summary>
        /// The instance fields of the type and its bases that hold something other than a
        /// primitive (those are already copied by MemberwiseClone).
        /// </summary>
        private static FieldInfo[] Fields(Type type)
        {
            Func<FieldInfo[]> fields = (Func<FieldInfo[]>)DeepCloneInternal.TypeCache.GetOrAdd(type, t =>
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type current = t; current != null; current = current.BaseType)
                {
                    foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.FieldType.IsPrimitive && !field.FieldType.IsEnum && field.FieldType != typeof(string))
                        {
                            list.Add(field);
                        }
                    }
                }
                FieldInfo[] result = list.ToArray();
                return (Func<FieldInfo[]>)(() => result);
            });
            return fields();
        }
    }
}
