/*
 * Turns any object into one line of log text. Values implementing IDiagnosticDisplayText supply
 * their own text. Everything else is walked recursively by a PrettyPrintState created for each
 * call, writing into a StringBuilder taken from and returned to Serializer.Text: strings are
 * quoted and escaped, arrays and enumerables become bracketed lists, dictionaries become nested
 * key/value pairs, and other values use ToString. Three optional limits (output length, total
 * collection elements and nesting depth) each set Truncated when hit, and Format then appends a
 * truncation marker.
 */
using System;
using System.Collections;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// 将 C# 对象、集合和 IDiagnosticDisplayText 转换为适合日志输出的文本。
    /// </summary>
    public class PrettyPrinter
    {
        /// <summary>
        /// Passing zero for all three limits turns every limit off.
        /// </summary>
        public static string Format(object value)
        {
            return Format(value, 0, 0, 0);
        }

        /// <summary>
        /// A limit of zero or less disables that limit; maxCollectionElements counts elements
        /// across the whole output, not per collection.
        /// </summary>
        public static string Format(object value, int maxLength, int maxCollectionElements, int maxDepth)
        {
            // Checked before any other case, so even a collection implementing
            // IDiagnosticDisplayText prints its own text, and only maxLength applies to it.
            if (value is IDiagnosticDisplayText diagnosticText)
            {
                try
                {
                    return FormatDisplayText(diagnosticText.GetDiagnosticDisplayText(), maxLength);
                }
                catch (Exception exception)
                {
                    // A throwing GetDiagnosticDisplayText becomes an inline marker with the
                    // exception type and message, and that marker is length-limited too.
                    return FormatDisplayText($"<诊断文本异常:{exception.GetType().Name}:{exception.Message}>", maxLength);
                }
            }

            // The finally returns the pooled builder even if Write throws; the null check covers
            // the case where ToString(ref builder) has cleared the reference.
            StringBuilder builder = Serializer.Text.Take();
            try
            {
                PrettyPrintState state = new PrettyPrintState(builder, maxLength, maxCollectionElements, maxDepth);
                state.Write(value, 0);
                string text = Serializer.Text.ToString(ref builder);
                // The marker is added after the length cut, so with maxLength 10 the result can be
                // 10 characters plus the marker.
                return state.Truncated ? text + "…（输出已截断）" : text;
            }
            finally
            {
                if (builder != null)
                {
                    Serializer.Text.Recycle(builder);
                }
            }
        }

        /// <summary>
        /// Null text becomes "null"; with maxLength 5, a 12-character text returns its first 5
        /// characters plus the marker.
        /// </summary>
        private static string FormatDisplayText(string text, int maxLength)
        {
            text ??= "null";
            if (maxLength <= 0 || text.Length <= maxLength)
            {
                return text;
            }
            return text.Substring(0, maxLength) + "…（输出已截断）";
        }

        /// <summary>
        /// Holds the builder, limits and counters for a single Format call; it is never reused
        /// across calls.
        /// </summary>
        private sealed class PrettyPrintState
        {
            private readonly StringBuilder m_Builder;
            private readonly int m_MaxLength;
            private readonly int m_MaxCollectionElements;
            private readonly int m_MaxDepth;
            /// <summary>
            /// This count is shared by all nested collections: with a limit of 3, the jagged array
            /// [[1, 2], [3, 4]] counts the outer element, then 1 and 2, and then stops, printing
            /// [[1, 2]].
            /// </summary>
            private int m_CollectionElements;
            /// <summary>
            /// Once set, every later Append and Write does nothing, so closing brackets and quotes
            /// after the cut are not written.
            /// </summary>
            private bool m_LengthLimitReached;
            /// <summary>
            /// Holds the collections currently on the recursion path, compared by reference. A
            /// collection nested inside itself prints a cycle marker, while the same collection
            /// appearing twice side by side prints twice.
            /// </summary>
            private readonly System.Collections.Generic.HashSet<object> m_ActiveObjects =
                new System.Collections.Generic.HashSet<object>(System.Collections.Generic.ReferenceEqualityComparer.Instance);
            public bool Truncated { get; private set; }

            public PrettyPrintState(StringBuilder builder, int maxLength, int maxCollectionElements, int maxDepth)
            {
                this.m_Builder = builder;
                this.m_MaxLength = maxLength;
                this.m_MaxCollectionElements = maxCollectionElements;
                this.m_MaxDepth = maxDepth;
            }

            public void Write(object value, int depth)
            {
                if (m_LengthLimitReached)
                {
                    return;
                }

                // The root is depth 0; with maxDepth 1 the root's elements are written, and their
                // own contents show as "…".
                if (m_MaxDepth > 0 && depth > m_MaxDepth)
                {
                    Truncated = true;
                    Append("…");
                    return;
                }

                switch (value)
                {
                    case null:
                        Append("null");
                        break;
                    case bool booleanValue:
                        Append(booleanValue ? "true" : "false");
                        break;
                    // Placed before the IEnumerable case so strings are quoted instead of being
                    // listed character by character.
                    case string text:
                        WriteString(text);
                        break;
                    // Placed before IEnumerable so a multi-dimensional array prints one bracket
                    // level per dimension instead of a flat list.
                    case Array array:
                        if (!TryEnter(array))
                        {
                            break;
                        }
                        try
                        {
                            // One index vector with one slot per dimension is shared through the
                            // whole recursion and filled in as each dimension is walked.
                            WriteArray(array, 0, new int[array.Rank], depth);
                        }
                        finally
                        {
                            m_ActiveObjects.Remove(array);
                        }
                        break;
                    case IDictionary dictionary:
                        if (!TryEnter(dictionary))
                        {
                            break;
                        }
                        try
                        {
                            WriteDictionary(dictionary, depth);
                        }
                        catch (Exception exception)
                        {
                            WriteFormattingError("枚举", exception);
                        }
                        finally
                        {
                            m_ActiveObjects.Remove(dictionary);
                        }
                        break;
                    case IEnumerable enumerable:
                        if (!TryEnter(enumerable))
                        {
                            break;
                        }
                        try
                        {
                            WriteEnumerable(enumerable, depth);
                        }
                        catch (Exception exception)
                        {
                            WriteFormattingError("枚举", exception);
                        }
                        finally
                        {
                            m_ActiveObjects.Remove(enumerable);
                        }
                        break;
                    default:
                        try
                        {
                            // Covers numbers, chars and plain objects; if ToString returns null or
                            // empty, Append writes nothing.
                            Append(value.ToString());
                        }
                        catch (Exception exception)
                        {
                            WriteFormattingError("ToString", exception);
                        }
                        break;
                }
            }

            /// <summary>
            /// Walks from the lower to the upper bound of each dimension, so arrays not based at
            /// zero work. A 2x2 array prints [[1, 2], [3, 4]], uses 6 element slots (2 rows plus 4
            /// values) and places its values two depth levels below the array itself.
            /// </summary>
            private void WriteArray(Array array, int dimension, int[] indices, int depth)
            {
                if (m_MaxDepth > 0 && depth > m_MaxDepth)
                {
                    Truncated = true;
                    Append("…");
                    return;
                }

                Append("[");
                int lowerBound = array.GetLowerBound(dimension);
                int upperBound = array.GetUpperBound(dimension);
                for (int i = lowerBound; i <= upperBound && !m_LengthLimitReached; i++)
                {
                    if (!ConsumeCollectionElement())
                    {
                        break;
                    }

                    if (i != lowerBound)
                    {
                        Append(", ");
                    }
                    indices[dimension] = i;
                    if (dimension + 1 == array.Rank)
                    {
                        // GetValue is called only at the last dimension, once every slot of
                        // indices is set.
                        Write(array.GetValue(indices), depth + 1);
                    }
                    else
                    {
                        WriteArray(array, dimension + 1, indices, depth + 1);
                    }
                }
                Append("]");
            }

            /// <summary>
            /// Writes "{ { key, value }, { key, value } }"; an empty dictionary gives "{  }". An
            /// exception from GetEnumerator reaches the catch in Write.
            /// </summary>
            private void WriteDictionary(IDictionary dictionary, int depth)
            {
                Append("{ ");
                bool first = true;
                IDictionaryEnumerator enumerator = dictionary.GetEnumerator();
                // The finally disposes enumerators that implement IDisposable, even when the loop
                // stops early on a limit or an error.
                try
                {
                    while (!m_LengthLimitReached)
                    {
                        bool moved;
                        // MoveNext is guarded on its own so a failing enumerator writes an error
                        // marker and ends the loop while the closing brace is still written.
                        try
                        {
                            moved = enumerator.MoveNext();
                        }
                        catch (Exception exception)
                        {
                            WriteFormattingError("枚举", exception);
                            break;
                        }

                        if (!moved)
                        {
                            break;
                        }

                        // The element count is checked before the separator, so hitting the limit
                        // leaves no trailing ", ".
                        if (!ConsumeCollectionElement())
                        {
                            break;
                        }
                        if (!first) Append(", ");
                        first = false;
                        Append("{ ");
                        Write(enumerator.Key, depth + 1);
                        Append(", ");
                        Write(enumerator.Value, depth + 1);
                        Append(" }");
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
                Append(" }");
            }

            /// <summary>
            /// Same loop as WriteDictionary but writes only Current; an empty sequence prints "[]".
            /// </summary>
            private void WriteEnumerable(IEnumerable enumerable, int depth)
            {
                Append("[");
                bool first = true;
                IEnumerator enumerator = enumerable.GetEnumerator();
                try
                {
                    while (!m_LengthLimitReached)
                    {
                        bool moved;
                        try
                        {
                            moved = enumerator.MoveNext();
                        }
                        catch (Exception exception)
                        {
                            WriteFormattingError("枚举", exception);
                            break;
                        }

                        if (!moved)
                        {
                            break;
                        }

                        if (!ConsumeCollectionElement())
                        {
                            break;
                        }
                        if (!first) Append(", ");
                        first = false;
                        Write(enumerator.Current, depth + 1);
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
                Append("]");
            }

            private void WriteFormattingError(string stage, Exception exception)
            {
                Append($"<{stage}异常:{exception.GetType().Name}:{exception.Message}>");
            }

            private void WriteString(string text)
            {
                Append("\"");
                foreach (char character in text)
                {
                    string escaped = character switch
                    {
                        '"' => "\\\"",
                        '\\' => "\\\\",
                        '\r' => "\\r",
                        '\n' => "\\n",
                        '\t' => "\\t",
                        '\0' => "\\0",
                        _ when char.IsControl(character) => $"\\u{(int)character:x4}",
                        _ => character.ToString()
                    };
                    Append(escaped);
                    // Checked after each character so a long string stops as soon as the length
                    // cut happens.
                    if (m_LengthLimitReached)
                    {
                        break;
                    }
                }
                Append("\"");
            }

            /// <summary>
            /// Once the cap is reached it returns false without incrementing, and the caller stops
            /// that collection's loop.
            /// </summary>
            private bool ConsumeCollectionElement()
            {
                if (m_MaxCollectionElements > 0 && m_CollectionElements >= m_MaxCollectionElements)
                {
                    Truncated = true;
                    return false;
                }
                m_CollectionElements++;
                return true;
            }

            /// <summary>
            /// Returns false when the value is already on the recursion path; callers that get true
            /// must remove the value in a finally block.
            /// </summary>
            private bool TryEnter(object value)
            {
                if (m_ActiveObjects.Add(value))
                {
                    return true;
                }

                Append("<循环引用>");
                return false;
            }

            /// <summary>
            /// Null and empty texts are skipped. With maxLength 10, an 8-character builder and text
            /// "abcd", only "ab" is appended and both flags are set; if the builder is already
            /// exactly full, nothing is appended but the limit still trips.
            /// </summary>
            private void Append(string text)
            {
                if (m_LengthLimitReached || string.IsNullOrEmpty(text))
                {
                    return;
                }

                if (m_MaxLength <= 0 || m_Builder.Length + text.Length <= m_MaxLength)
                {
                    m_Builder.Append(text);
                    return;
                }

                int remaining = m_MaxLength - m_Builder.Length;
                if (remaining > 0)
                {
                    m_Builder.Append(text, 0, remaining);
                }
                Truncated = true;
                m_LengthLimitReached = true;
            }
        }
    }
}
