/*
 * Dispatches REPL input to a provider's own public methods. Run splits the text after the provider
 * name into a command name and argument text, parses the arguments into values, then tries every
 * overload of that name and calls the one that binds best. CommandTable scans and groups the
 * methods by name on first lookup, and MethodInvoker handles counting, converting, scoring and
 * invoking for one method. IsImmediate reuses the same split and lookup without parsing arguments,
 * and Collect lists every overload for help.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    /// <summary>
    /// A REPL provider whose commands are its public methods: input "Name" + "command(arg, ...)"
    /// (or "command arg, ..."). A method's command name is its ReplCommand name, else its own name,
    /// compared without regard to case; an ExecutionContext first parameter is filled in, not typed.
    /// The overload taking the argument count whose parameters fit the values best is called, and a
    /// result other than void is printed (an ETTask is awaited first).
    /// </summary>
    public abstract class AReplCommandProvider : IReplCommand, IReplImmediateCommandMatcher
    {
        /// <summary>
        /// SplitInput drops Name.Length characters from the front of the input without comparing
        /// them, so input handed to Run or IsImmediate is expected to begin with this name.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>The commands by name, read from the provider's methods on first use.</summary>
        protected readonly CommandTable m_LazyCommands;

        protected AReplCommandProvider()
        {
            // Only the runtime type is stored here, so the reflection scan covers the subclass's
            // methods and waits until the first lookup.
            m_LazyCommands = new CommandTable(this.GetType());
        }

        public bool IsImmediate(string input)
        {
            // Argument text is neither parsed nor checked here, so input can count as immediate
            // and still fail later in Run.
            return SplitInput(input, out string commandName, out _) && m_LazyCommands[commandName].Any(method => method.Immediate);
        }

        public async ETTask Run(ReplContext context, ReplOptions options, string input)
        {
            // Fails when no letter, digit or underscore follows the provider name, as in "db (1)".
            if (!SplitInput(input, out string commandName, out string arguments))
            {
                throw new ReplDiagnosticException($"无法解析REPL指令：{input}");
            }

            // An unknown name gives an empty sequence from the lookup rather than an exception,
            // hence the length check.
            MethodInvoker[] methods = m_LazyCommands[commandName].ToArray();
            if (methods.Length == 0)
            {
                throw new ReplDiagnosticException($"未知的REPL指令：{this.Name}{commandName}");
            }

            // Arguments are parsed once, before any overload is tried, so every overload is scored
            // against the same values.
            object[] values = await ParseCommandArguments(context, options, commandName, arguments);
            if (values == null)
            {
                throw new ReplDiagnosticException($"REPL指令参数格式错误：{arguments}");
            }

            ExecutionContext executionContext = new ExecutionContext(context, options);
            MethodInvoker best = null;
            object[] bestArguments = null;
            // Starting below zero lets an overload scoring 0 (no arguments, or only defaults)
            // still win. Because the test is strictly greater, the earliest overload in lookup
            // order keeps a tie.
            int bestScore = -1;
            foreach (MethodInvoker method in methods)
            {
                // Example: the value 5 parses to a long, so Foo(long) scores 2, Foo(int) scores 1
                // after conversion, and Foo(string) fails to bind. Foo(long) is called.
                if (method.TryBind(executionContext, values, out object[] bound, out int score) && score > bestScore)
                {
                    best = method;
                    bestArguments = bound;
                    bestScore = score;
                }
            }

            if (best == null)
            {
                throw new ReplDiagnosticException($"REPL指令{this.Name}{commandName}没有接受参数({arguments})的重载。");
            }

            // Invoke rethrows the command's own exception, not the reflection wrapper, so callers
            // see the real error.
            object result = best.Invoke(this, bestArguments);
            // Void and ETVoid commands print nothing.
            if (best.ReturnType == typeof(void) || best.ReturnType == typeof(ETVoid))
            {
                return;
            }

            // A returned task goes to the context's Print, and that call is awaited, so Run does
            // not finish before the command's task does.
            if (result is ETTask task)
            {
                await context.Print(options.Writer, task);
                return;
            }

            context.Print(options.Writer, result);
        }

        public void Collect(StringBuilder builder)
        {
            builder.AppendLine($"{this.Name} 指令：");
            // Overloads are sorted by ordinal name, and each is shown with the provider name
            // prefixed. The ExecutionContext parameter is left out of the listing because it is
            // not in m_Parameters.
            foreach (MethodInvoker method in m_LazyCommands.All.OrderBy(method => method.Name, StringComparer.Ordinal))
            {
                builder.AppendLine($"  {this.Name}{method}");
            }
        }

        /// <summary>
        /// Turns the argument text into values, one for each comma-separated argument (a JSON
        /// literal, else the text itself); null when the text does not split.
        /// </summary>
        protected virtual ETTask<object[]> ParseCommandArguments(ReplContext context, ReplOptions options, string commandName, string arguments)
        {
            // A null from the splitter becomes a null array through ?., which Run reports as a
            // format error.
            List<string> argumentTexts = SplitArgumentTexts(arguments);
            return ETTask.FromResult(argumentTexts?.Select(text =>
            {
                try
                {
                    return ParseArgument(text);
                }
                catch (ReplDiagnosticException)
                {
                    // Text that is not a JSON literal is kept as the raw string. For example,
                    // "hello, 3" gives the values "hello" and 3L.
                    return text;
                }
            }).ToArray());
        }

        /// <summary>
        /// Splits at the commas outside quotes and brackets; null for unbalanced text or an empty
        /// argument.
        /// </summary>
        protected static List<string> SplitArgumentTexts(string arguments)
        {
            List<string> result = new List<string>();
            if (string.IsNullOrWhiteSpace(arguments))
            {
                // Blank text means zero arguments: an empty list, not null.
                return result;
            }

            // depth counts open brackets of all three kinds together, and quote holds the open
            // quote character, or '\0' outside quotes.
            int depth = 0;
            int start = 0;
            char quote = '\0';
            for (int index = 0; index < arguments.Length; index++)
            {
                char character = arguments[index];
                if (quote != '\0')
                {
                    if (character == '\\')
                    {
                        // A backslash inside quotes skips the next character, so an escaped quote
                        // does not end the string.
                        index++;
                    }
                    else if (character == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (character == '"' || character == '\'')
                {
                    quote = character;
                }
                else if (character == '(' || character == '[' || character == '{')
                {
                    depth++;
                }
                else if ((character == ')' || character == ']' || character == '}') && --depth < 0)
                {
                    // A closer with no opener, as in "a)", rejects the text at once.
                    return null;
                }
                else if (character == ',' && depth == 0)
                {
                    // Only commas at depth 0 outside quotes split, so "[1,2], 'x,y'" gives two
                    // arguments.
                    result.Add(arguments.Substring(start, index - start).Trim());
                    start = index + 1;
                }
            }

            // An unclosed quote or bracket at the end rejects the whole text.
            if (quote != '\0' || depth != 0)
            {
                return null;
            }

            result.Add(arguments.Substring(start).Trim());
            // An empty piece, as in "1,,2" or the trailing comma of "1,", makes the result null.
            return result.Any(string.IsNullOrEmpty) ? null : result;
        }

        /// <summary>
        /// Reads a JSON literal: a string, number, bool or null gives its value, an array or
        /// object stays a JToken (converted to the parameter type when bound).
        /// </summary>
        protected internal static object ParseArgument(string argument)
        {
            try
            {
                // DateParseHandling.None keeps date-like strings as plain strings.
                using (JsonTextReader reader = new JsonTextReader(new StringReader(argument)) { DateParseHandling = DateParseHandling.None })
                {
                    JToken token = JToken.ReadFrom(reader);
                    // Read must find nothing after the first token, so trailing text such as "1 2"
                    // is rejected.
                    if (!reader.Read())
                    {
                        // A JValue unwraps to its CLR value (a long, double, string, bool or
                        // null). Arrays and objects stay JTokens.
                        return token is JValue value ? value.Value : token;
                    }
                }
            }
            catch (JsonException)
            {
            }
            // Reached both for malformed JSON and for valid JSON followed by more text.
            throw new ReplDiagnosticException($"不是合法的字面量：{argument}");
        }

        private bool SplitInput(string input, out string commandName, out string arguments)
        {
            // The trim allows spaces between the provider name and the command.
            string rest = input.Substring(this.Name.Length).Trim();
            int length = 0;
            // The command name is the longest leading run of letters, digits and underscores. With
            // Name "db", both "db get(1, 2)" and "db get 1, 2" give command "get" and arguments
            // "1, 2".
            while (length < rest.Length && (char.IsLetterOrDigit(rest[length]) || rest[length] == '_'))
            {
                length++;
            }

            commandName = rest.Substring(0, length);
            rest = rest.Substring(length).Trim();
            // Parentheses are stripped only when they wrap the whole rest. "get (1), 2" keeps
            // "(1), 2" as its argument text.
            bool called = rest.StartsWith("(") && rest.EndsWith(")");
            arguments = called ? rest.Substring(1, rest.Length - 2) : rest;
            // False when no name character follows; both Run and IsImmediate treat that as
            // unparsable input.
            return length > 0;
        }

        /// <summary>
        /// What a command method gets first: the session, its options and its writer.
        /// </summary>
        public struct ExecutionContext
        {
            public readonly ReplContext Context;
            public readonly ReplOptions Options;

            public ExecutionContext(ReplContext context, ReplOptions options)
            {
                this.Context = context;
                this.Options = options;
            }

            public bool Disable
            {
                get { return this.Options.Disable; }
                // Assigning a member of a readonly field compiles only if ReplOptions is a class,
                // so these setters write through to the options object shared with Run.
                set { this.Options.Disable = value; }
            }

            public ReplWorkMode WorkMode
            {
                get { return this.Options.WorkMode; }
                set { this.Options.WorkMode = value; }
            }

            public void Print(object value)
            {
                this.Context.Print(this.Options.Writer, value);
            }

            public void Print(string value)
            {
                this.Context.Print(this.Options.Writer, value);
            }

            public void Help(string pattern)
            {
                // Writes the context's help text for the pattern to the same writer.
                this.Print(this.Context.Help(pattern));
            }
        }

        protected sealed class CommandTable
        {
            /// <summary>
            /// Lazy defers the reflection scan until the indexer or All is first used. In its
            /// default mode, the scan runs once even if several threads use it first at the same
            /// time.
            /// </summary>
            private readonly Lazy<ILookup<string, MethodInvoker>> m_Commands;

            public CommandTable(Type providerType)
            {
                // Only public instance methods declared on a subclass count. The DeclaringType
                // check drops this base's own members and object's methods, IsSpecialName drops
                // property accessors, and open generic methods are dropped. The lookup key is the
                // command name, compared without regard to case.
                m_Commands = new Lazy<ILookup<string, MethodInvoker>>(() => providerType
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(method => !method.IsSpecialName && !method.IsGenericMethodDefinition &&
                                     typeof(AReplCommandProvider).IsAssignableFrom(method.DeclaringType) &&
                                     method.DeclaringType != typeof(AReplCommandProvider))
                    .Select(method => new MethodInvoker(method))
                    .ToLookup(method => method.Name, StringComparer.OrdinalIgnoreCase));
            }

            /// <summary>
            /// A missing name yields an empty sequence.
            /// </summary>
            public IEnumerable<MethodInvoker> this[string name] => m_Commands.Value[name];

            public IEnumerable<MethodInvoker> All => m_Commands.Value.SelectMany(group => group);
        }

        protected sealed class MethodInvoker
        {
            public readonly string Name;
            public readonly bool Immediate;
            private readonly MethodInfo m_Method;
            /// <summary>
            /// The caller-supplied parameters, without a leading ExecutionContext.
            /// </summary>
            private readonly ParameterInfo[] m_Parameters;
            private readonly bool m_TakesContext;
            /// <summary>
            /// With Foo(int a, string b = null) this is 1, so one or two values fit.
            /// </summary>
            private readonly int m_Required;

            public Type ReturnType => m_Method.ReturnType;

            public MethodInvoker(MethodInfo method)
            {
                ReplCommandAttribute attribute = method.GetCustomAttribute<ReplCommandAttribute>();
                this.Name = attribute?.Name ?? method.Name;
                this.Immediate = attribute?.Immediate ?? false;
                m_Method = method;
                ParameterInfo[] parameters = method.GetParameters();
                // Only the first parameter is checked for ExecutionContext. An ExecutionContext in
                // any other position is treated as an ordinary argument.
                m_TakesContext = parameters.Length > 0 && parameters[0].ParameterType == typeof(ExecutionContext);
                m_Parameters = m_TakesContext ? parameters.Skip(1).ToArray() : parameters;
                m_Required = m_Parameters.Count(parameter => !parameter.HasDefaultValue);
            }

            public bool AcceptsArgumentCount(int count)
            {
                return count >= m_Required && count <= m_Parameters.Length;
            }

            public Type GetParameterType(int index)
            {
                return m_Parameters[index].ParameterType;
            }

            /// <summary>
            /// Converts the values to the parameter types; the score counts exact fits double, so
            /// among overloads the closest one wins.
            /// </summary>
            public bool TryBind(ExecutionContext context, object[] values, out object[] arguments, out int score)
            {
                arguments = null;
                score = 0;
                if (!AcceptsArgumentCount(values.Length))
                {
                    return false;
                }

                int offset = m_TakesContext ? 1 : 0;
                // One slot per declared parameter, context included, as MethodInfo.Invoke expects.
                object[] bound = new object[m_Parameters.Length + offset];
                if (m_TakesContext)
                {
                    bound[0] = context;
                }

                for (int index = 0; index < m_Parameters.Length; index++)
                {
                    if (index >= values.Length)
                    {
                        // Values missing from the end take the parameter's default and add nothing
                        // to the score.
                        bound[index + offset] = m_Parameters[index].DefaultValue;
                        continue;
                    }

                    // One failed conversion rejects the whole overload.
                    if (!TryConvert(values[index], m_Parameters[index].ParameterType, out bound[index + offset], out int fit))
                    {
                        return false;
                    }
                    score += fit;
                }

                arguments = bound;
                return true;
            }

            public object Invoke(object target, object[] arguments)
            {
                try
                {
                    return m_Method.Invoke(target, arguments);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    // MethodInfo.Invoke wraps the command's exception in
                    // TargetInvocationException. ExceptionDispatchInfo rethrows the inner one with
                    // its original stack trace; the bare throw after it is only there to satisfy
                    // the compiler.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }

            private static bool TryConvert(object value, Type type, out object result, out int fit)
            {
                result = value;
                // fit is 2 when the value already has the parameter's type. Null and converted
                // values get 1.
                fit = 2;
                if (value == null)
                {
                    fit = 1;
                    // Null binds only to reference types and Nullable<T>.
                    return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
                }

                if (type.IsInstanceOfType(value))
                {
                    return true;
                }

                fit = 1;
                try
                {
                    if (value is JToken token)
                    {
                        // Arrays and objects convert through Json.NET. A mismatch there lands in
                        // the catch below and rejects the overload.
                        result = token.ToObject(type);
                        return true;
                    }

                    Type target = Nullable.GetUnderlyingType(type) ?? type;
                    // Only numeric conversions pass this test. A string never converts (so "5"
                    // does not bind to int), a number never becomes a bool or string, and the
                    // target must be a primitive or enum.
                    if (value is string || value is bool || !(value is IConvertible) || !(target.IsPrimitive || target.IsEnum) || target == typeof(bool))
                    {
                        return false;
                    }

                    // Convert rounds a double to the nearest even integer, so 2.5 gives 2 for an
                    // int parameter. Enum.ToObject accepts any number, including values with no
                    // defined member.
                    result = target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target);
                    return true;
                }
                catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException || e is OverflowException || e is FormatException)
                {
                    // Failures such as 300 for a byte parameter (OverflowException) reject the
                    // overload instead of escaping Run.
                    return false;
                }
            }

            public override string ToString()
            {
                // Prints as Name(Type param, ...), using the command name and CLR type names.
                return $"{this.Name}({string.Join(", ", m_Parameters.Select(parameter => parameter.ParameterType.Name + " " + parameter.Name))})";
            }
        }
    }
}
