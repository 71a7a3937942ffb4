/*
 * Run strips the "!" prefix and passes the rest to EvaluateValue, which checks its length and
 * hands it to Evaluate. Evaluate parses literals with AReplCommandProvider.ParseArgument.
 * Otherwise it resolves the head of a dotted path as a session variable, then as a member of the
 * script global, then as a member of an imported static type, and finally as the longest
 * resolvable type name, and then reads each remaining segment through TryGetMember. Type lookups
 * are cached in a static dictionary that ResetCollectibleCaches empties. Assemblies limits every
 * search to non-collectible assemblies plus the current Hotfix one, and
 * GetApplicableExtensionMethods scans that same set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// The "!" provider and the reflection work modes: evaluates a literal or a dotted member path
    /// (a session variable, a member of the script global or of an imported static type, or a type
    /// name followed by static then instance fields, properties and nested types) by reflection.
    /// </summary>
    public class ReplExpressionProvider : IReplCommand
    {
        /// <summary>
        /// Value is the runtime object (null for a type target); Type is its runtime type, or the
        /// declared type when Value is null; IsType marks a type whose static members and nested
        /// types the next segment reads.
        /// </summary>
        public readonly struct EvaluatedValue
        {
            public readonly object Value;
            public readonly Type Type;
            public readonly Type DeclaredType;
            public readonly bool IsType;

            public EvaluatedValue(object value, Type type, Type declaredType, bool isType)
            {
                Value = value;
                Type = type;
                DeclaredType = declaredType;
                IsType = isType;
            }
        }

        /// <summary>Types found by full name; they may live in a collectible Hotfix assembly.</summary>
        private static readonly ConcurrentDictionary<string, Type> s_Types = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Also the prefix length that Run cuts from the input.
        /// </summary>
        public string Name => "!";

        /// <summary>
        /// Without this, ResolveType keeps returning Types cached from an earlier Hotfix assembly,
        /// because GetOrAdd never revisits a key it already holds.
        /// </summary>
        public static void ResetCollectibleCaches()
        {
            s_Types.Clear();
        }

        public ETTask Run(ReplContext context, ReplOptions options, string input)
        {
            // Non-public members are read only in the ReflectionNonPublic work mode; for the input
            // "!a.b" the expression is "a.b".
            return RunExpression(context, options, input.Substring(Name.Length), options.WorkMode == ReplWorkMode.ReflectionNonPublic);
        }

        public async ETTask RunExpression(ReplContext context, ReplOptions options, string expression, bool includeNonPublic)
        {
            EvaluatedValue evaluated = await EvaluateValue(context, options, expression, includeNonPublic);
            // A type result prints the Type itself, since its Value is null.
            context.Print(options.Writer, evaluated.IsType ? evaluated.Type : evaluated.Value);
        }

        public void Collect(StringBuilder builder)
        {
            builder.AppendLine("! 反射表达式：!变量.成员、!类型.静态成员.成员、!字面量");
        }

        public static ETTask<EvaluatedValue> EvaluateValue(ReplContext context, ReplOptions options, string expression, bool includeNonPublic)
        {
            expression = expression.Trim();
            // A limit of 0 or less turns the check off; with a limit of 200, a 201-character
            // trimmed expression throws.
            if (options.MaxExpressionLength > 0 && expression.Length > options.MaxExpressionLength)
            {
                throw new ReplDiagnosticException($"REPL表达式长度{expression.Length}超过限制{options.MaxExpressionLength}。");
            }
            // Evaluation is synchronous, so the returned task is already completed.
            return ETTask.FromResult(Evaluate(context, expression, includeNonPublic));
        }

        private static EvaluatedValue Evaluate(ReplContext context, string expression, bool includeNonPublic)
        {
            // A leading quote, bracket, brace, minus sign or digit, or exactly true, false or
            // null, marks a literal; anything else is treated as a member path.
            if (expression.Length > 0 && (expression[0] == '"' || expression[0] == '[' || expression[0] == '{' ||
                                          expression[0] == '-' || char.IsDigit(expression[0]) ||
                                          expression == "true" || expression == "false" || expression == "null"))
            {
                object literal = AReplCommandProvider.ParseArgument(expression);
                // A null literal has no type, so both of its types stay null.
                return new EvaluatedValue(literal, literal?.GetType(), literal?.GetType(), false);
            }

            string[] parts = expression.Split('.').Select(part => part.Trim()).ToArray();
            // Each segment must be an identifier (a letter or underscore, then letters, digits or
            // underscores), so "a..b", "a.1b" and "a[0]" are all rejected.
            if (parts.Any(part => part.Length == 0 || !(char.IsLetter(part[0]) || part[0] == '_') || !part.All(c => char.IsLetterOrDigit(c) || c == '_')))
            {
                throw new ReplDiagnosticException($"反射表达式仅支持字面量与以点分隔的成员访问：{expression}");
            }

            EvaluatedValue current = default;
            // The index of the first segment still to read after the head is resolved.
            int next = 1;
            // The head is looked up in order: session variable, then global member, then imported
            // static types, and the first match wins. A variable holding null keeps its declared
            // type.
            if (context.TryGetVariable(parts[0], out object value, out Type declaredType))
            {
                current = new EvaluatedValue(value, value?.GetType() ?? declaredType, declaredType, false);
            }
            else if (!(context.GlobalType != null && TryGetMember(new EvaluatedValue(context.Global, context.GlobalType, context.GlobalType, false), parts[0], includeNonPublic, out current)) &&
                     !context.ImportedStaticTypes.Any(type => TryGetMember(new EvaluatedValue(null, type, type, true), parts[0], includeNonPublic, out current)))
            {
                Type type = null;
                // The longest prefix is tried first: for "A.B.C" the loop tries "A.B.C", then
                // "A.B", then "A". The decrement runs once more after a match, so a match on "A.B"
                // leaves next at 1.
                for (next = parts.Length; next > 0 && type == null; next--)
                {
                    type = ResolveType(context, string.Join(".", parts, 0, next));
                }
                if (type == null)
                {
                    throw new ReplDiagnosticException($"当前REPL上下文中不存在名称：{parts[0]}");
                }
                // Brings next back to the matched segment count (2 for "A.B"), so reading resumes
                // after the type name.
                next++;
                current = new EvaluatedValue(null, type, type, true);
            }

            for (; next < parts.Length; next++)
            {
                // A null instance has no members to read; a type target reads static members
                // without needing an instance.
                if (!current.IsType && current.Value == null)
                {
                    throw new NullReferenceException($"反射表达式 {string.Join(".", parts, 0, next)} 的值为空，无法读取成员 {parts[next]}。");
                }
                if (!TryGetMember(current, parts[next], includeNonPublic, out current))
                {
                    // The exception names the path read so far and the segment that was not found.
                    throw new MissingMemberException(string.Join(".", parts, 0, next), parts[next]);
                }
            }
            return current;
        }

        private static bool TryGetMember(EvaluatedValue target, string name, bool includeNonPublic, out EvaluatedValue member)
        {
            // For an instance, the runtime type is searched, so members of a derived type are
            // found even when the declared type lacks them.
            Type type = target.IsType ? target.Type : target.Value?.GetType() ?? target.Type;
            // FlattenHierarchy lets a type target also see inherited static members.
            BindingFlags flags = (target.IsType ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance) |
                                 BindingFlags.Public | (includeNonPublic ? BindingFlags.NonPublic : BindingFlags.Default);
            // Fields are tried first, then properties, then nested types. Name matching is
            // case-sensitive.
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
            {
                object value = field.GetValue(target.Value);
                member = new EvaluatedValue(value, value?.GetType() ?? field.FieldType, field.FieldType, false);
                return true;
            }

            // Only properties without index parameters and with a getter count; in public mode
            // GetGetMethod(false) leaves out properties whose getter is non-public.
            PropertyInfo property = type.GetProperties(flags).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0 && p.GetGetMethod(includeNonPublic) != null);
            if (property != null)
            {
                object value;
                try
                {
                    value = property.GetValue(target.Value);
                }
                catch (TargetInvocationException e)
                {
                    // Unwraps the getter's own exception so that the reported cause is not the
                    // reflection wrapper.
                    throw new InvalidOperationException($"读取成员 {name} 时发生异常。", e.InnerException ?? e);
                }
                member = new EvaluatedValue(value, value?.GetType() ?? property.PropertyType, property.PropertyType, false);
                return true;
            }

            // Nested types can be reached only from a type, never from an instance.
            Type nested = target.IsType ? type.GetNestedType(name, BindingFlags.Public | (includeNonPublic ? BindingFlags.NonPublic : BindingFlags.Default)) : null;
            member = nested != null ? new EvaluatedValue(null, nested, nested, true) : default;
            return nested != null;
        }

        private static Type ResolveType(ReplContext context, string name)
        {
            // An alias takes precedence over any real type with the same name.
            if (context.TryGetTypeAlias(name, out Type alias))
            {
                return alias;
            }
            // The name is tried as given first, then with each imported namespace prefixed in
            // order; the first hit wins.
            foreach (string fullName in new[] { name }.Concat(context.ImportedNamespaces.Select(ns => ns + "." + name)))
            {
                // Among assemblies that define the full name, the last one found wins. A miss is
                // cached as null, so a type loaded later under that name stays unresolved until
                // ResetCollectibleCaches runs.
                Type type = s_Types.GetOrAdd(fullName, key => Assemblies().Select(assembly => assembly.GetType(key)).LastOrDefault(found => found != null));
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Extension methods of the static classes in the imported namespaces whose first parameter
        /// takes the type.
        /// </summary>
        public static IEnumerable<MethodInfo> GetApplicableExtensionMethods(ReplContext context, Type type, bool nonPublic)
        {
            IReadOnlySet<string> namespaces = context.ImportedNamespaceSet;
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : BindingFlags.Default);
            // Extension holders are non-nested, non-generic static classes (both sealed and
            // abstract) in an imported namespace; a class in the global namespace matches only if
            // "" is imported.
            return Assemblies()
                .SelectMany(GetTypes)
                .Where(holder => holder.IsSealed && holder.IsAbstract && !holder.IsNested && !holder.IsGenericType && namespaces.Contains(holder.Namespace ?? ""))
                .SelectMany(holder => holder.GetMethods(flags))
                .Where(method => method.IsDefined(typeof(ExtensionAttribute), false))
                .Where(method =>
                {
                    Type first = method.GetParameters()[0].ParameterType;
                    // A first parameter declared on a base type or interface of type is accepted,
                    // and a generic first parameter is accepted without checking its constraints.
                    return first.IsGenericParameter || first.IsAssignableFrom(type);
                });
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the types that did load are still searched.
                return e.Types.Where(type => type != null);
            }
        }

        /// <summary>The loaded assemblies, of the Hotfix only the current one.</summary>
        private static IEnumerable<Assembly> Assemblies()
        {
            Assembly hotfix = Game.EventSystem.Get("ETHotfix");
            // Among collectible assemblies, only the one that is the current Hotfix is included;
            // all others are skipped.
            return AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsCollectible || assembly == hotfix);
        }
    }
}
