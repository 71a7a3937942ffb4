/*
 * Implements the REPL's built-in "#" commands: hotfix load-context status and switches, reflection
 * queries on session variables and expressions (fields, properties, methods, extensions, one
 * member, type), REPL mode, limits and help, session status and cancellation, and session
 * variables. ParseCommandArguments turns the raw argument text into values. It builds a
 * per-position ParameterParsePlan from every overload of the command that accepts the given
 * argument count, and caches it by command name and count. It first tries cheap parses (strings,
 * JSON-like literals, bare variable names). At the first argument that needs it, it switches to
 * async expression evaluation for the rest. The reflection commands then normalise their target
 * through ResolveTarget into an ObjectTarget before listing or reading members.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ETModel
{
    public class ReplBuiltinCommands : AReplCommandProvider
    {
        /// <summary>
        /// Cached parse plans keyed by command name (case-insensitive) and argument count.
        /// Concurrent because commands may be parsed from several REPL contexts at once.
        /// </summary>
        private readonly ConcurrentDictionary<CommandArgumentPlanKey, ParameterParsePlan[]> m_ParameterParsePlans =
            new ConcurrentDictionary<CommandArgumentPlanKey, ParameterParsePlan[]>();

        public override string Name { get { return "#"; } }

        /// <summary>
        /// With no argument, reports the current hotfix load-context status without the detailed
        /// form used by "detail" and "gc".
        /// </summary>
        [ReplCommand("hotfixalc", Immediate = true)]
        public HotfixLoadContextStatus HotfixLoadContext()
        {
            return DllHelper.GetHotfixLoadContextStatus(false);
        }

        [ReplCommand("hotfixalc", Immediate = true)]
        public HotfixLoadContextStatus HotfixLoadContext(string operation)
        {
            // Operation names are matched case-insensitively. "status", "pdb" and "embedded" with
            // no value all fall back to the plain status, so "pdb" or "embedded" alone acts as a
            // query.
            if (string.Equals(operation, "status", StringComparison.OrdinalIgnoreCase))
            {
                return HotfixLoadContext();
            }

            if (string.Equals(operation, "gc", StringComparison.OrdinalIgnoreCase))
            {
                return DllHelper.GetDetailedHotfixLoadContextStatus(true);
            }

            if (string.Equals(operation, "compact", StringComparison.OrdinalIgnoreCase))
            {
                return DllHelper.GetCompactHotfixLoadContextStatus();
            }

            if (string.Equals(operation, "detail", StringComparison.OrdinalIgnoreCase))
            {
                return DllHelper.GetDetailedHotfixLoadContextStatus(false);
            }

            if (string.Equals(operation, "pdb", StringComparison.OrdinalIgnoreCase))
            {
                return HotfixLoadContext();
            }

            if (string.Equals(operation, "embedded", StringComparison.OrdinalIgnoreCase))
            {
                return HotfixLoadContext();
            }

            // Any operation not listed above ends here, and the message names the accepted words.
            throw new ArgumentException($"不支持的Hotfix ALC操作：{operation}，仅支持status、detail、gc、compact、pdb或embedded。", nameof(operation));
        }

        [ReplCommand("hotfixalc", Immediate = true)]
        public HotfixLoadContextStatus HotfixLoadContext(string operation, string value)
        {
            // Only the two switchable settings take a value; everything else is rejected before
            // the value is even looked at.
            bool isPdb = string.Equals(operation, "pdb", StringComparison.OrdinalIgnoreCase);
            bool isEmbedded = string.Equals(operation, "embedded", StringComparison.OrdinalIgnoreCase);
            if (!isPdb && !isEmbedded)
            {
                throw new ArgumentException($"不支持的Hotfix ALC设置操作：{operation}，仅支持pdb或embedded。", nameof(operation));
            }

            bool enabled;
            // Accepts on/true/1 and off/false/0. The words are case-insensitive and the digits are
            // exact. For example, "ON" enables, "0" disables and "yes" throws.
            if (string.Equals(value, "on", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value, "1", StringComparison.Ordinal))
            {
                enabled = true;
            }
            else if (string.Equals(value, "off", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(value, "0", StringComparison.Ordinal))
            {
                enabled = false;
            }
            else
            {
                throw new ArgumentException($"不支持的Hotfix开关值：{value}，仅支持on或off。", nameof(value));
            }

            if (isPdb)
            {
                DllHelper.SetHotfixPdbLoading(enabled);
            }
            else
            {
                DllHelper.SetHotfixEmbeddedPdb(enabled);
            }

            // Returns the plain status after the change, so the caller sees the setting as it now
            // stands.
            return HotfixLoadContext();
        }

        /// <summary>
        /// Splits the argument text, looks up the plan for this command and count, then parses each
        /// piece synchronously for as long as it can. A null split result is passed back as a null
        /// argument array.
        /// </summary>
        protected override ETTask<object[]> ParseCommandArguments(ReplContext context, ReplOptions options, string commandName, string arguments)
        {
            List<string> argumentTexts = SplitArgumentTexts(arguments);
            if (argumentTexts == null)
            {
                return ETTask.FromResult<object[]>(null, false);
            }

            // The plans array has one entry per argument, so plans[index] lines up with
            // argumentTexts[index].
            ParameterParsePlan[] plans = GetParameterParsePlans(commandName, argumentTexts.Count);
            object[] values = new object[argumentTexts.Count];
            for (int index = 0; index < argumentTexts.Count; index++)
            {
                if (!TryParseBuiltinArgument(context, argumentTexts[index], plans[index], out values[index]))
                {
                    // From the first argument that needs real evaluation, the rest moves to the
                    // async path. Values already filled in the same array are kept, not parsed
                    // again.
                    return ParseBuiltinArgumentsAsync(context, options, argumentTexts, plans, values, index);
                }
            }

            return ETTask.FromResult<object[]>(values, false);
        }

        /// <summary>
        /// Evaluates the argument at startIndex as an expression, then walks the remaining
        /// arguments in order. Each one still tries the cheap parse first and only awaits
        /// evaluation when that fails, so the arguments are evaluated left to right.
        /// </summary>
        private async ETTask<object[]> ParseBuiltinArgumentsAsync(ReplContext context, ReplOptions options, IReadOnlyList<string> arguments, IReadOnlyList<ParameterParsePlan> plans, object[] values, int startIndex)
        {
            values[startIndex] = await ParseExpressionArgumentAsync(context, options, arguments[startIndex], plans[startIndex]);
            for (int index = startIndex + 1; index < arguments.Count; index++)
            {
                if (TryParseBuiltinArgument(context, arguments[index], plans[index], out values[index]))
                {
                    continue;
                }

                values[index] = await ParseExpressionArgumentAsync(context, options, arguments[index], plans[index]);
            }

            return values;
        }

        /// <summary>
        /// Returns true when the argument could be turned into a value without evaluating an
        /// expression. The checks run in order: the all-string plan, then a literal, then a bare
        /// identifier. Anything else returns false so the caller evaluates it.
        /// </summary>
        private static bool TryParseBuiltinArgument(ReplContext context, string argument, ParameterParsePlan plan, out object value)
        {
            // When every candidate overload takes a string here, the text is used almost verbatim:
            // trimmed, with the word null and quoted forms handled by ParseFlexibleString.
            if (plan.AllString)
            {
                value = ParseFlexibleString(argument);
                return true;
            }
            // Literal check comes before the identifier check, so true, false and null never get
            // looked up as variable names.
            if (LooksLikeJsonLiteral(argument))
            {
                value = ParseArgument(argument);
                return true;
            }
            if (!IsSimpleIdentifier(argument))
            {
                value = null;
                return false;
            }

            // An identifier that is not a session variable is passed as its own text when some
            // overload accepts a string here. Otherwise it returns false and is evaluated as an
            // expression.
            if (!context.TryGetVariable(argument, out object variableValue, out Type variableType))
            {
                value = plan.ContainsString ? argument : null;
                return plan.ContainsString;
            }

            // The runtime type prefers the actual value's type and falls back to the variable's
            // declared type when the value is null. The declared type falls back the other way
            // round.
            Type runtimeType = variableValue?.GetType() ?? variableType;
            ReplExpressionProvider.EvaluatedValue evaluated = new ReplExpressionProvider.EvaluatedValue(
                variableValue, runtimeType, variableType ?? variableValue?.GetType(), false);
            value = ToCommandArgument(argument, evaluated, plan);
            return true;
        }

        private async ETTask<object> ParseExpressionArgumentAsync(ReplContext context, ReplOptions options, string argument, ParameterParsePlan plan)
        {
            // Non-public members are visible to the evaluator only in ReflectionNonPublic work
            // mode.
            var evaluated = await ReplExpressionProvider.EvaluateValue(context, options, argument, options.WorkMode == ReplWorkMode.ReflectionNonPublic);
            return ToCommandArgument(argument, evaluated, plan);
        }

        /// <summary>
        /// When every candidate overload takes object at this position, the evaluated result is
        /// wrapped with its source text so ResolveTarget can still see the type information.
        /// Otherwise a type expression yields the Type itself and anything else yields the plain
        /// value.
        /// </summary>
        private static object ToCommandArgument(string argument, ReplExpressionProvider.EvaluatedValue evaluated, ParameterParsePlan plan)
        {
            if (plan.AllObject)
            {
                return new ExpressionCommandArgument(argument, evaluated);
            }
            return evaluated.IsType ? evaluated.Type : evaluated.Value;
        }

        /// <summary>
        /// Returns a cached plan when one exists; otherwise it builds one and caches it only when
        /// some overload matched.
        /// </summary>
        private ParameterParsePlan[] GetParameterParsePlans(string commandName, int argumentCount)
        {
            CommandArgumentPlanKey key = new CommandArgumentPlanKey(commandName, argumentCount);
            if (m_ParameterParsePlans.TryGetValue(key, out ParameterParsePlan[] plans))
            {
                return plans;
            }

            plans = BuildParameterParsePlans(commandName, argumentCount, out bool cacheable);
            // GetOrAdd keeps whichever plan was stored first if two threads build the same key
            // concurrently. Both plans come from the same overloads, so either is equivalent.
            return cacheable
                ? m_ParameterParsePlans.GetOrAdd(key, plans)
                : plans;
        }

        /// <summary>
        /// For each argument position, collects the distinct parameter types at that position
        /// across every overload of the command that accepts argumentCount arguments. For example,
        /// overloads f(string) and f(object) give {string, object} at index 0, so ContainsString is
        /// true and both All flags are false.
        /// </summary>
        private ParameterParsePlan[] BuildParameterParsePlans(string commandName, int argumentCount, out bool cacheable)
        {
            MethodInvoker[] methods = m_LazyCommands[commandName].Where(method => method.AcceptsArgumentCount(argumentCount)).ToArray();
            // With no matching overload, every position gets an empty type set whose flags are all
            // false. Such a plan is still returned, but it is not cached.
            cacheable = methods.Length > 0;
            ParameterParsePlan[] plans = new ParameterParsePlan[argumentCount];
            for (int index = 0; index < argumentCount; index++)
            {
                Type[] parameterTypes = methods
                    .Select(method => method.GetParameterType(index))
                    .Distinct()
                    .ToArray();
                plans[index] = new ParameterParsePlan(parameterTypes);
            }
            return plans;
        }

        /// <summary>
        /// Cache key whose equality and hash both use ordinal case-insensitive comparison of the
        /// name. This keeps "Fields" and "fields" with the same count in one entry.
        /// </summary>
        private readonly struct CommandArgumentPlanKey : IEquatable<CommandArgumentPlanKey>
        {
            private readonly string m_CommandName;
            private readonly int m_ArgumentCount;

            public CommandArgumentPlanKey(string commandName, int argumentCount)
            {
                m_CommandName = commandName;
                m_ArgumentCount = argumentCount;
            }

            public bool Equals(CommandArgumentPlanKey other)
            {
                return m_ArgumentCount == other.m_ArgumentCount &&
                       StringComparer.OrdinalIgnoreCase.Equals(m_CommandName, other.m_CommandName);
            }

            public override bool Equals(object obj)
            {
                return obj is CommandArgumentPlanKey other && Equals(other);
            }

            public override int GetHashCode()
            {
                // The hash uses the same case-insensitive comparer as Equals, which hashing
                // requires to stay consistent.
                return HashCode.Combine(StringComparer.OrdinalIgnoreCase.GetHashCode(m_CommandName), m_ArgumentCount);
            }
        }

        /// <summary>
        /// Summary of the candidate parameter types at one argument position, which decides how
        /// TryParseBuiltinArgument and ToCommandArgument treat the text.
        /// </summary>
        private readonly struct ParameterParsePlan
        {
            public readonly bool AllString;
            public readonly bool AllObject;
            public readonly bool ContainsString;

            public ParameterParsePlan(IReadOnlyCollection<Type> parameterTypes)
            {
                // The Count guard matters because All returns true on an empty set. Without it, a
                // position with no candidate overload would be treated as all-string and
                // all-object.
                AllString = parameterTypes.Count > 0 && parameterTypes.All(type => type == typeof(string));
                AllObject = parameterTypes.Count > 0 && parameterTypes.All(type => type == typeof(object));
                ContainsString = parameterTypes.Contains(typeof(string));
            }
        }

        /// <summary>
        /// Carries an evaluated expression into a command parameter of type object together with
        /// the text it came from. ResolveTarget uses that text as the target's display name.
        /// </summary>
        private sealed class ExpressionCommandArgument
        {
            public readonly string Expression;
            public readonly ReplExpressionProvider.EvaluatedValue Value;

            public ExpressionCommandArgument(string expression, ReplExpressionProvider.EvaluatedValue value)
            {
                Expression = expression;
                Value = value;
            }
        }

        /// <summary>
        /// Trimmed text "null" becomes a null argument, and text starting with a double quote goes
        /// through ParseArgument. Anything else is the trimmed text itself, for example "  abc "
        /// becomes "abc".
        /// </summary>
        private static object ParseFlexibleString(string argument)
        {
            argument = argument.Trim();
            if (argument == "null")
            {
                return null;
            }

            return argument.StartsWith("\"", StringComparison.Ordinal)
                ? ParseArgument(argument)
                : argument;
        }

        /// <summary>
        /// Only the first character and three exact words are checked. So "-x" or "1abc" are also
        /// routed to ParseArgument, which decides whether they are valid.
        /// </summary>
        private static bool LooksLikeJsonLiteral(string argument)
        {
            if (argument.Length == 0)
            {
                return false;
            }

            char first = argument[0];
            return first == '"' ||
                   first == '[' ||
                   first == '{' ||
                   first == '-' ||
                   char.IsDigit(first) ||
                   argument == "true" ||
                   argument == "false" ||
                   argument == "null";
        }

        /// <summary>
        /// Accepts a letter or underscore, then letters, digits or underscores. For example, "_x1"
        /// passes, while "a.b", "x[0]" and an empty string fail and go to expression evaluation.
        /// </summary>
        private static bool IsSimpleIdentifier(string value)
        {
            if (string.IsNullOrEmpty(value) || (!char.IsLetter(value[0]) && value[0] != '_'))
            {
                return false;
            }

            for (int index = 1; index < value.Length; index++)
            {
                char character = value[index];
                if (!char.IsLetterOrDigit(character) && character != '_')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the fields of the resolved target whose names match the wildcard pattern. The
        /// nonPublic switch requires the non-public work mode.
        /// </summary>
        [ReplCommand("fields")]
        public void ObjectFields(ExecutionContext context, object target, string pattern = "*", bool nonPublic = false)
        {
            ObjectTarget reflectionTarget = ResolveTarget(context, target, nonPublic);
            PrintFields(context, reflectionTarget, pattern, nonPublic);
        }

        /// <summary>
        /// Walks the type and each base type separately with DeclaredOnly. This way, non-public
        /// fields declared on base types are listed too and each field appears once under its
        /// declaring type. Sorting uses the whole formatted line, so entries group by their leading
        /// access word.
        /// </summary>
        private static void PrintFields(ExecutionContext context, ObjectTarget target, string pattern, bool nonPublic)
        {
            string[] fields = EnumerateTypes(target.Type)
                .SelectMany(type => type.GetFields(GetBindingFlags(target, nonPublic) | BindingFlags.DeclaredOnly))
                .Where(field => MatchPattern(field.Name, pattern))
                .Select(FormatField)
                .OrderBy(value => value, StringComparer.Ordinal)
                .ToArray();
            context.Print(FormatMembers(target, "字段", fields));
        }

        [ReplCommand("properties")]
        public void ObjectProperties(ExecutionContext context, object target, string pattern = "*", bool nonPublic = false)
        {
            ObjectTarget reflectionTarget = ResolveTarget(context, target, nonPublic);
            PrintProperties(context, reflectionTarget, pattern, nonPublic);
        }

        /// <summary>
        /// Uses the same per-level walk as PrintFields. Indexers are included and shown with their
        /// index parameters.
        /// </summary>
        private static void PrintProperties(ExecutionContext context, ObjectTarget target, string pattern, bool nonPublic)
        {
            string[] properties = EnumerateTypes(target.Type)
                .SelectMany(type => type.GetProperties(GetBindingFlags(target, nonPublic) | BindingFlags.DeclaredOnly))
                .Where(property => MatchPattern(property.Name, pattern))
                .Select(property => FormatProperty(property, nonPublic))
                .OrderBy(value => value, StringComparer.Ordinal)
                .ToArray();
            context.Print(FormatMembers(target, "属性", properties));
        }

        [ReplCommand("methods")]
        public void ObjectMethods(ExecutionContext context, object target, string pattern = "*", bool nonPublic = false)
        {
            ObjectTarget reflectionTarget = ResolveTarget(context, target, nonPublic);
            PrintMethods(context, reflectionTarget, pattern, nonPublic);
        }

        /// <summary>
        /// IsSpecialName filters out compiler-generated methods such as property and event
        /// accessors and operator methods, which would otherwise duplicate the property listing.
        /// </summary>
        private static void PrintMethods(ExecutionContext context, ObjectTarget target, string pattern, bool nonPublic)
        {
            string[] methods = EnumerateTypes(target.Type)
                .SelectMany(type => type.GetMethods(GetBindingFlags(target, nonPublic) | BindingFlags.DeclaredOnly))
                .Where(method => !method.IsSpecialName && MatchPattern(method.Name, pattern))
                .Select(FormatMethod)
                .OrderBy(value => value, StringComparer.Ordinal)
                .ToArray();
            context.Print(FormatMembers(target, "方法", methods));
        }

        [ReplCommand("extensions")]
        public void ObjectExtensionMethods(ExecutionContext context, object target, string pattern = "*", bool nonPublic = false)
        {
            ObjectTarget reflectionTarget = ResolveTarget(context, target, nonPublic);
            // Extension methods are found by ReplExpressionProvider for the target's type, not by
            // walking the type chain, and are then filtered and sorted like the other listings.
            string[] extensions = ReplExpressionProvider.GetApplicableExtensionMethods(context.Context, reflectionTarget.Type, nonPublic)
                .Where(method => MatchPattern(method.Name, pattern))
                .Select(FormatExtensionMethod)
                .OrderBy(value => value, StringComparer.Ordinal)
                .ToArray();
            context.Print(FormatMembers(reflectionTarget, "扩展方法", extensions));
        }

        [ReplCommand("member")]
        public void ObjectMember(ExecutionContext context, object target, string member, bool nonPublic = false)
        {
            ObjectTarget reflectionTarget = ResolveTarget(context, target, nonPublic);
            PrintMember(context, reflectionTarget, member, nonPublic);
        }

        /// <summary>
        /// Reads one named field or non-indexed property, searching from the most derived type
        /// towards the base. At each level a field wins over a property, and the first hit is
        /// printed.
        /// </summary>
        private static void PrintMember(ExecutionContext context, ObjectTarget target, string member, bool nonPublic)
        {
            // An instance target with a null value cannot be read, so this check fails early
            // rather than inside reflection.
            EnsureReadableTarget(target);
            BindingFlags bindingFlags = GetBindingFlags(target, nonPublic) | BindingFlags.DeclaredOnly;
            foreach (Type type in EnumerateTypes(target.Type))
            {
                FieldInfo field = type.GetField(member, bindingFlags);
                if (field != null)
                {
                    context.Print(field.GetValue(target.Value));
                    return;
                }

                // Filters by name and skips indexers, which would need index arguments to read.
                PropertyInfo property = type.GetProperties(bindingFlags).FirstOrDefault(value => value.Name == member && value.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    MethodInfo getMethod = property.GetGetMethod(nonPublic);
                    if (getMethod == null)
                    {
                        throw new InvalidOperationException($"成员 {member} 不可读取。");
                    }
                    // Exceptions thrown by the getter arrive wrapped by reflection; the inner
                    // exception is rethrown as the cause so the message shows what the getter
                    // actually threw.
                    try
                    {
                        context.Print(getMethod.Invoke(target.Value, null));
                    }
                    catch (TargetInvocationException exception)
                    {
                        throw new InvalidOperationException($"读取成员 {member} 时发生异常。", exception.InnerException ?? exception);
                    }
                    return;
                }
            }
            // Reached only when no level of the type chain declares a matching field or readable
            // property under the current binding flags.
            throw new MissingMemberException(target.Type.FullName, member);
        }

        [ReplCommand("type")]
        public void ObjectType(ExecutionContext context, object target)
        {
            ObjectTarget reflectionTarget = ResolveTarget(context, target, false);
            PrintType(context, reflectionTarget);
        }

        /// <summary>
        /// For a static target the value is a Type object, so its runtime type is reported as Type.
        /// For an instance target with a null value, the runtime type prints as "null".
        /// </summary>
        private static void PrintType(ExecutionContext context, ObjectTarget target)
        {
            Type runtimeType = target.IsStatic ? typeof(Type) : target.Value?.GetType();
            context.Print($"目标={target.DisplayName}，声明类型={FormatType(target.DeclaredType)}，" +
                          $"运行时类型={FormatType(runtimeType)}，目标类型={FormatType(target.Type)}，" +
                          $"静态目标={target.IsStatic}");
        }

        /// <summary>
        /// Normalises the four accepted target shapes into an ObjectTarget: an evaluated
        /// expression, a session variable name, a Type, or a plain object. A Type value in any of
        /// them makes a static target on that type, so the static members of the type are listed.
        /// </summary>
        private static ObjectTarget ResolveTarget(ExecutionContext context, object target, bool nonPublic)
        {
            EnsureNonPublicAccess(context, nonPublic);
            if (target is ExpressionCommandArgument expressionArgument)
            {
                var evaluated = expressionArgument.Value;
                if (evaluated.IsType)
                {
                    return new ObjectTarget(expressionArgument.Expression, null, evaluated.Type, evaluated.DeclaredType ?? evaluated.Type, true);
                }
                if (evaluated.Value is Type typeValue)
                {
                    return new ObjectTarget(expressionArgument.Expression, null, typeValue, evaluated.DeclaredType ?? typeof(Type), true);
                }
                // The actual value's type wins over the declared type, so a variable declared as a
                // base type is reflected as the derived type it holds.
                Type valueType = evaluated.Value?.GetType() ?? evaluated.DeclaredType ?? evaluated.Type;
                if (valueType == null)
                {
                    throw new InvalidOperationException($"表达式 {expressionArgument.Expression} 没有可用于反射的类型信息。");
                }
                return new ObjectTarget(expressionArgument.Expression, evaluated.Value, valueType, evaluated.DeclaredType ?? valueType, false);
            }
            if (target is string name)
            {
                // A string target is always read as a session variable name, never as an
                // expression, and an unknown name throws.
                if (!context.Context.TryGetVariable(name, out object variableValue, out Type variableType))
                {
                    throw new KeyNotFoundException($"REPL会话变量 {name} 不存在。");
                }
                if (variableValue is Type typeValue)
                {
                    return new ObjectTarget(name, null, typeValue, variableType ?? typeof(Type), true);
                }
                Type valueType = variableValue?.GetType() ?? variableType;
                if (valueType == null)
                {
                    throw new InvalidOperationException($"REPL会话变量 {name} 没有可用于反射的类型信息。");
                }
                return new ObjectTarget(name, variableValue, valueType, variableType ?? valueType, false);
            }
            if (target is Type type)
            {
                return new ObjectTarget(type.FullName, null, type, typeof(Type), true);
            }
            // A bare null carries no type to reflect on, unlike a null expression or variable that
            // still has a declared type.
            if (target == null)
            {
                throw new InvalidOperationException("直接传入的null目标没有可用于反射的类型信息。");
            }
            Type runtimeType = target.GetType();
            return new ObjectTarget(runtimeType.FullName, target, runtimeType, runtimeType, false);
        }

        /// <summary>
        /// Requesting non-public members outside ReflectionNonPublic mode throws; the message tells
        /// the user how to switch modes.
        /// </summary>
        private static void EnsureNonPublicAccess(ExecutionContext context, bool nonPublic)
        {
            if (nonPublic && context.WorkMode != ReplWorkMode.ReflectionNonPublic)
            {
                throw new InvalidOperationException("查询非公开成员前请使用#replmode(2)切换到非公开反射模式。");
            }
        }

        private static void EnsureReadableTarget(ObjectTarget target)
        {
            if (!target.IsStatic && target.Value == null)
            {
                throw new NullReferenceException($"REPL查询目标 {target.DisplayName} 的值为空，无法读取实例成员。");
            }
        }

        /// <summary>
        /// Static and instance lookups are exclusive: a static target lists only static members and
        /// an instance target only instance members.
        /// </summary>
        private static BindingFlags GetBindingFlags(ObjectTarget target, bool nonPublic)
        {
            BindingFlags bindingFlags = target.IsStatic ? BindingFlags.Static : BindingFlags.Instance;
            bindingFlags |= BindingFlags.Public;
            if (nonPublic)
            {
                bindingFlags |= BindingFlags.NonPublic;
            }
            return bindingFlags;
        }

        /// <summary>
        /// Yields the type and then its base types, stopping before System.Object so Object's own
        /// members are left out. For an interface, BaseType is null, so only the interface itself
        /// is yielded.
        /// </summary>
        private static IEnumerable<Type> EnumerateTypes(Type type)
        {
            for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                yield return current;
            }
        }

        /// <summary>
        /// What the reflection commands act on. Value is null for static targets, and Type is the
        /// type whose members are listed.
        /// </summary>
        private readonly struct ObjectTarget
        {
            public readonly string DisplayName;
            public readonly object Value;
            public readonly Type Type;
            public readonly Type DeclaredType;
            public readonly bool IsStatic;

            public ObjectTarget(string displayName, object value, Type type, Type declaredType, bool isStatic)
            {
                DisplayName = displayName;
                Value = value;
                Type = type;
                DeclaredType = declaredType;
                IsStatic = isStatic;
            }
        }

        private static string FormatField(FieldInfo field)
        {
            // IsLiteral marks a const field and IsInitOnly a readonly one; a const field is also
            // static, so both words can appear.
            string modifier = field.IsLiteral ? "const " : field.IsInitOnly ? "readonly " : string.Empty;
            return $"{FormatAccess(field)} {(field.IsStatic ? "static " : string.Empty)}{modifier}{FormatType(field.FieldType)} {FormatType(field.DeclaringType)}.{field.Name}";
        }

        /// <summary>
        /// Shows whichever accessors GetGetMethod or GetSetMethod return. Non-public accessors are
        /// included only when nonPublic is set, so without it a property with a private setter
        /// shows only its getter.
        /// </summary>
        private static string FormatProperty(PropertyInfo property, bool nonPublic)
        {
            MethodInfo getMethod = property.GetGetMethod(nonPublic);
            MethodInfo setMethod = property.GetSetMethod(nonPublic);
            MethodInfo accessor = getMethod ?? setMethod;
            ParameterInfo[] indexParameters = property.GetIndexParameters();
            string signature = indexParameters.Length == 0
                ? property.Name
                : $"{property.Name}[{string.Join(", ", indexParameters.Select(FormatParameter))}]";
            List<string> accessors = new List<string>(2);
            if (getMethod != null)
            {
                accessors.Add($"{FormatAccess(getMethod)} get;");
            }
            if (setMethod != null)
            {
                accessors.Add($"{FormatAccess(setMethod)} set;");
            }
            // Whether the property is static is taken from whichever accessor exists, since
            // PropertyInfo itself has no static flag.
            return $"{(accessor?.IsStatic == true ? "static " : string.Empty)}{FormatType(property.PropertyType)} {FormatType(property.DeclaringType)}.{signature} {{ {string.Join(" ", accessors)} }}";
        }

        private static string FormatMethod(MethodInfo method)
        {
            // Generic method definitions show their type parameter names, for example
            // "Get<T>(...)".
            string typeParameters = method.IsGenericMethodDefinition
                ? "<" + string.Join(", ", method.GetGenericArguments().Select(type => type.Name)) + ">"
                : string.Empty;
            string parameters = string.Join(", ", method.GetParameters().Select(FormatParameter));
            return $"{FormatAccess(method)} {(method.IsStatic ? "static " : string.Empty)}{FormatType(method.ReturnType)} {FormatType(method.DeclaringType)}.{method.Name}{typeParameters}({parameters})";
        }

        private static string FormatExtensionMethod(MethodInfo method)
        {
            string typeParameters = method.IsGenericMethodDefinition
                ? "<" + string.Join(", ", method.GetGenericArguments().Select(type => type.Name)) + ">"
                : string.Empty;
            ParameterInfo[] parameters = method.GetParameters();
            // Marks the first parameter with "this", as in the C# extension method declaration.
            string displayParameters = string.Join(", ", parameters.Select((parameter, index) =>
                (index == 0 ? "this " : string.Empty) + FormatParameter(parameter)));
            return $"{FormatAccess(method)} static {FormatType(method.ReturnType)} {FormatType(method.DeclaringType)}.{method.Name}{typeParameters}({displayParameters})";
        }

        private static string FormatParameter(ParameterInfo parameter)
        {
            Type type = parameter.ParameterType;
            // ParamArrayAttribute marks a params parameter. A by-ref type is out, in or ref
            // depending on the parameter flags.
            string modifier = parameter.IsDefined(typeof(ParamArrayAttribute), false)
                ? "params "
                : type.IsByRef
                    ? parameter.IsOut ? "out " : parameter.IsIn ? "in " : "ref "
                    : string.Empty;
            // By-ref types appear as "T&"; the element type is used so the output reads "ref
            // System.Int32 x".
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            string defaultValue = parameter.HasDefaultValue ? $" = {FormatValue(parameter.DefaultValue)}" : string.Empty;
            return $"{modifier}{FormatType(type)} {parameter.Name}{defaultValue}";
        }

        /// <summary>
        /// Maps CLR accessibility to C# keywords: FamilyOrAssembly is protected internal,
        /// FamilyAndAssembly is private protected, and anything not matched is private.
        /// </summary>
        private static string FormatAccess(FieldInfo field)
        {
            if (field.IsPublic)
            {
                return "public";
            }
            if (field.IsFamilyOrAssembly)
            {
                return "protected internal";
            }
            if (field.IsFamilyAndAssembly)
            {
                return "private protected";
            }
            if (field.IsFamily)
            {
                return "protected";
            }
            if (field.IsAssembly)
            {
                return "internal";
            }
            return "private";
        }

        /// <summary>
        /// Same mapping as the field overload, applied to methods and property accessors.
        /// </summary>
        private static string FormatAccess(MethodBase method)
        {
            if (method.IsPublic)
            {
                return "public";
            }
            if (method.IsFamilyOrAssembly)
            {
                return "protected internal";
            }
            if (method.IsFamilyAndAssembly)
            {
                return "private protected";
            }
            if (method.IsFamily)
            {
                return "protected";
            }
            if (method.IsAssembly)
            {
                return "internal";
            }
            return "private";
        }

        /// <summary>
        /// Produces C#-like names. "System.Int32[,]" comes from rank 2, which gives one comma.
        /// "System.Collections.Generic.List&lt;System.Int32&gt;" comes from dropping the backtick
        /// arity suffix and recursing into the type arguments.
        /// </summary>
        private static string FormatType(Type type)
        {
            if (type == null)
            {
                return "null";
            }
            if (type.IsArray)
            {
                return FormatType(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }
            if (!type.IsGenericType)
            {
                // Generic type parameters have no FullName, so their short name such as "T" is
                // used.
                return type.FullName ?? type.Name;
            }

            string definitionName = type.GetGenericTypeDefinition().FullName ?? type.Name;
            int genericMarkerIndex = definitionName.IndexOf('`');
            if (genericMarkerIndex >= 0)
            {
                definitionName = definitionName.Substring(0, genericMarkerIndex);
            }
            return definitionName + "<" + string.Join(", ", type.GetGenericArguments().Select(FormatType)) + ">";
        }

        /// <summary>
        /// Used for default parameter values, with strings in double quotes and chars in single
        /// quotes; other values use ToString.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string text)
            {
                return $"\"{text}\"";
            }
            if (value is char character)
            {
                return $"'{character}'";
            }
            if (value is bool boolean)
            {
                return boolean ? "true" : "false";
            }
            return value.ToString();
        }

        /// <summary>
        /// Case-insensitive wildcard match where '*' matches any run and '?' one character. On a
        /// mismatch it backtracks to the last '*' and lets it absorb one more character. For
        /// example, "*Name" against "GetName" skips "Get" and then matches the rest. A null or
        /// empty pattern matches everything.
        /// </summary>
        private static bool MatchPattern(string value, string pattern)
        {
            if (string.IsNullOrEmpty(pattern) || pattern == "*")
            {
                return true;
            }

            int valueIndex = 0;
            int patternIndex = 0;
            int lastWildcardIndex = -1;
            int wildcardValueIndex = 0;

            while (valueIndex < value.Length)
            {
                if (patternIndex < pattern.Length && (pattern[patternIndex] == '?' || char.ToUpperInvariant(pattern[patternIndex]) == char.ToUpperInvariant(value[valueIndex])))
                {
                    patternIndex++;
                    valueIndex++;
                }
                else if (patternIndex < pattern.Length && pattern[patternIndex] == '*')
                {
                    lastWildcardIndex = patternIndex++;
                    wildcardValueIndex = valueIndex;
                }
                else if (lastWildcardIndex >= 0)
                {
                    patternIndex = lastWildcardIndex + 1;
                    valueIndex = ++wildcardValueIndex;
                }
                else
                {
                    return false;
                }
            }

            // Trailing stars can match nothing, so "Get*" matches "Get" once they are skipped.
            while (patternIndex < pattern.Length && pattern[patternIndex] == '*')
            {
                patternIndex++;
            }
            return patternIndex == pattern.Length;
        }

        /// <summary>
        /// One header line with the target, its type and the count, then one member per line.
        /// TrimEnd drops the final line break.
        /// </summary>
        private static string FormatMembers(ObjectTarget target, string kind, IReadOnlyCollection<string> members)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine($"目标={target.DisplayName}，类型={FormatType(target.Type)}，{kind}数={members.Count}");
            foreach (string member in members)
            {
                builder.AppendLine(member);
            }
            return builder.ToString().TrimEnd();
        }

        [ReplCommand("repld")]
        public void ReplDisable(ExecutionContext context)
        {
            context.Disable = true;
            // The printed state is read back from the flag after setting it.
            context.Print("是否开启REPL脚本：" + (context.Disable ? "关闭" : "开启"));
        }

        [ReplCommand("reple")]
        public void ReplEnable(ExecutionContext context)
        {
            context.Disable = false;
            // When the work mode is not Default, the printed notice adds that Roslyn scripts run
            // only after switching back to Default.
            string modeNotice = context.WorkMode == ReplWorkMode.Default
                ? string.Empty
                : $"；当前模式为{context.WorkMode}，切回Default后才可执行Roslyn脚本";
            context.Print("是否开启REPL脚本：" + (context.Disable ? "关闭" : "开启") + modeNotice);
        }

        [ReplCommand("replmode")]
        public ReplWorkMode GetReplMode(ExecutionContext context)
        {
            return context.WorkMode;
        }

        [ReplCommand("replmode")]
        public ReplWorkMode SetReplMode(ExecutionContext context, int mode)
        {
            // Rejects any integer that is not a defined ReplWorkMode value before casting, since a
            // cast alone would accept any number.
            if (!Enum.IsDefined(typeof(ReplWorkMode), mode))
            {
                throw new ArgumentOutOfRangeException(nameof(mode), mode, "REPL工作模式仅支持0、1、2。");
            }
            ReplWorkMode workMode = (ReplWorkMode)mode;
            context.WorkMode = workMode;
            return workMode;
        }

        [ReplCommand("repllimits")]
        public string GetReplLimits(ExecutionContext context)
        {
            return FormatLimits(context.Options);
        }

        [ReplCommand("repllimits")]
        public string SetReplLimits(ExecutionContext context, int maxOutputLength, int maxOutputCollectionElements, int maxOutputDepth, int maxCollectionElements)
        {
            // All four limits are validated before any is assigned, so one negative value leaves
            // every limit unchanged.
            ValidateLimit(maxOutputLength, nameof(maxOutputLength));
            ValidateLimit(maxOutputCollectionElements, nameof(maxOutputCollectionElements));
            ValidateLimit(maxOutputDepth, nameof(maxOutputDepth));
            ValidateLimit(maxCollectionElements, nameof(maxCollectionElements));
            context.Options.MaxOutputLength = maxOutputLength;
            context.Options.MaxOutputCollectionElements = maxOutputCollectionElements;
            context.Options.MaxOutputDepth = maxOutputDepth;
            context.Options.MaxCollectionElements = maxCollectionElements;
            return FormatLimits(context.Options);
        }

        private static void ValidateLimit(int value, string name)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(name, value, "REPL诊断限制必须大于等于0，0表示不限制。");
            }
        }

        private static string FormatLimits(ReplOptions options)
        {
            return $"REPL限制：输出字符={FormatLimit(options.MaxOutputLength)}，" +
                   $"输出元素={FormatLimit(options.MaxOutputCollectionElements)}，" +
                   $"输出深度={FormatLimit(options.MaxOutputDepth)}，" +
                   $"表达式集合元素={FormatLimit(options.MaxCollectionElements)}";
        }

        /// <summary>
        /// Zero or less is shown as unlimited, matching the rule that 0 disables a limit.
        /// </summary>
        private static string FormatLimit(int value)
        {
            return value > 0 ? value.ToString() : "不限制";
        }

        [ReplCommand("replh")]
        public void ReplHelp(ExecutionContext context)
        {
            context.Help("*");
        }

        [ReplCommand("replstatus", Immediate = true)]
        public ReplSessionStatus ReplStatus(ExecutionContext context)
        {
            // Reports the current context's status for the current work mode.
            return context.Context.GetStatus(context.WorkMode);
        }

        [ReplCommand("replstatus", Immediate = true)]
        public ReplSessionStatus ReplStatus(ExecutionContext context, string name)
        {
            // A named context is looked up in the registry and reported through the GetStatus
            // overload that takes no work mode.
            return GetContext(name).GetStatus();
        }

        [ReplCommand("replcontexts", Immediate = true)]
        public ReplSessionStatus[] ReplContexts()
        {
            // Slot 0 holds the shared context, followed by each context in ReplContext.All, hence
            // the extra element.
            ReplContext[] contexts = ReplContext.All;
            ReplSessionStatus[] statuses = new ReplSessionStatus[contexts.Length + 1];
            statuses[0] = ReplContext.Shared.GetStatus();
            for (int index = 0; index < contexts.Length; index++)
            {
                statuses[index + 1] = contexts[index].GetStatus();
            }
            return statuses;
        }

        [ReplCommand("replcancel", Immediate = true)]
        public void ReplCancel(ExecutionContext context)
        {
            // Cancellation is only requested; the message reports whether there was a running
            // command to request it on.
            bool canceled = context.Context.CancelCurrent();
            context.Print(canceled ? "已请求取消当前REPL指令。" : "当前没有可取消的REPL指令。");
        }

        [ReplCommand("replcancel", Immediate = true)]
        public void ReplCancel(ExecutionContext context, string name)
        {
            bool canceled = GetContext(name).CancelCurrent();
            context.Print(canceled ? $"已请求取消REPL上下文 {name} 的当前指令。" : $"REPL上下文 {name} 当前没有可取消的指令。");
        }

        private static ReplContext GetContext(string name)
        {
            // Unknown context names throw instead of returning null, so both named commands fail
            // with a clear message.
            if (!ReplContext.TryGet(name, out ReplContext replContext))
            {
                throw new KeyNotFoundException($"不存在REPL上下文 {name}。");
            }
            return replContext;
        }

        [ReplCommand("get")]
        public object GetVariable(ExecutionContext context, string name)
        {
            return context.Context.GetVariable(name);
        }

        [ReplCommand("del")]
        public void DelVariable(ExecutionContext context, string name)
        {
            context.Context.DelVariable(name);
        }

        [ReplCommand("clear")]
        public void ClearVariable(ExecutionContext context)
        {
            context.Context.ClearVariable();
        }

        [ReplCommand("keys")]
        public IEnumerable<string> GetVariableKeys(ExecutionContext context)
        {
            return context.Context.Variables.Keys;
        }
    }
}
