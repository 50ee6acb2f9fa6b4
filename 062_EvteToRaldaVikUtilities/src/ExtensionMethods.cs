namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides common extension methods.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Formats the string using invariant culture.
        /// </summary>
        /// <param name="value">The string to format.</param>
        /// <param name="args">The parameters to insert in the formatted string.</param>
        /// <returns>The string formatted using invariant culture.</returns>
        public static string FormatString(this string value, params object[] args)
        {
            // The invariant culture keeps numbers and dates in the same form on every machine, so
            // "{0}" with 1.5 gives "1.5" even where the system culture would write "1,5".
            return FormatString(value, CultureInfo.InvariantCulture, args);
        }

        /// <summary>
        /// Formats the specified string using the specified culture info.
        /// </summary>
        /// <param name="value">The string to format.</param>
        /// <param name="cultureInfo">The culture info.</param>
        /// <param name="args">The parameters to insert in the formatted string.</param>
        /// <returns>The string formatted using the specified culture info.</returns>
        public static string FormatString(this string value, CultureInfo cultureInfo, params object[] args)
        {
            // string.Format throws FormatException when a placeholder index is at least
            // args.Length, so "{1}" with one argument fails.
            return string.Format(cultureInfo, value, args);
        }

        /// <summary>
        /// Remove substrings.
        /// </summary>
        /// <param name="value">The String where substrings should be removed.</param>
        /// <param name="substrings">The substrings that will be removed.</param>
        /// <returns>The string with removed substrings or the original value.</returns>
        public static string RemoveSubstrings(this string value, params string[] substrings)
        {
            // A null or empty input is returned unchanged, so callers may pass null without a
            // guard.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var destValue = value;
            // Each substring is a regular expression pattern, not literal text, so characters such
            // as "." or "(" keep their regex meaning; the patterns apply in the given order, each
            // to the output of the one before.
            foreach (var substring in substrings)
            {
                if (!string.IsNullOrEmpty(substring))
                {
                    // Each match is replaced with nothing, so "a b" with the pattern "\s" gives
                    // "ab".
                    destValue = Regex.Replace(destValue, substring, string.Empty, RegexOptions.CultureInvariant);
                }
            }

            return destValue;
        }

        /// <summary>
        /// Removes new lines.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A string without new lines.</returns>
        public static string RemoveNewLines(this string value)
        {
            // The first pattern removes real line breaks, and "\r\n" is tried before "\r" so a
            // Windows break counts as one match. The second removes the two-character escaped
            // forms, a backslash followed by r or n, as they appear in serialized text.
            return RemoveSubstrings(value, @"(\r\n|\r|\n)", @"(\\r|\\n)");
        }

        /// <summary>
        /// Removes all spaces from the string.
        /// </summary>
        /// <param name="value">The string to remove spaces from.</param>
        /// <returns>The string without spaces.</returns>
        public static string RemoveSpaces(this string value)
        {
            // Every run of whitespace, tabs and line breaks included, is removed, so "a \t b"
            // becomes "ab".
            return RemoveSubstrings(value, @"\s+");
        }

        /// <summary>
        /// Splits the string using the specified delimiters and then removes duplicated entries.
        /// </summary>
        /// <param name="value">The string that needs to be splitted.</param>
        /// <param name="delimiters">The delimiters to use.</param>
        /// <returns>An IList of unique string values.</returns>
        public static IList<string> SplitDistinct(this string value, params string[] delimiters)
        {
            // Distinct runs before the whitespace filter and compares case-sensitively, so "a,A,a"
            // gives ["a","A"] and entries that are only whitespace are dropped afterwards. Order
            // of first appearance is kept.
            return value.Split(delimiters, StringSplitOptions.RemoveEmptyEntries)
                .Distinct()
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToList();
        }

        /// <summary>
        /// Converts the specified DateTime value to log timestamp.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>DateTime for the specified value in format used across log messages.</returns>
        public static string ToLogTimestamp(this DateTime value)
        {
            // Both stamps come from the same value. A DateTime of Kind Unspecified is treated as
            // local by ToUniversalTime, and the local stamp prints the value as stored without
            // converting.
            var dateTimeUTC = value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var dateTimeLocal = value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            // Format the date and time as UTC:{0} LOCAL:{1}
            return "[UTC:{0} Local:{1}]".FormatString(dateTimeUTC, dateTimeLocal);
        }

        /// <summary>
        /// Appends the strings using the specified separator.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="separator">The separator.</param>
        /// <param name="valuesToAppend">The values to append.</param>
        /// <returns>The appended strings using the specified separator.</returns>
        public static string AppendStrings(this string value, string separator, params string[] valuesToAppend)
        {
            // The first value is placed ahead of the appended values, so "a".AppendStrings(",",
            // "b", "c") gives "a,b,c". Null entries are joined as empty strings.
            var values = new string[] { value };
            values = values.Concat(valuesToAppend).ToArray();

            return string.Join(separator, values);
        }

        /// <summary>
        /// Determines whether the specified value is the same as compared value, ignoring cases.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="valueToCompare">The value to compare.</param>
        /// <returns>True if the strings are same, false otherwise.</returns>
        public static bool EqualsIgnoringCase(this string value, string valueToCompare)
        {
            // An ordinal comparison ignores culture rules, so the result is the same on every
            // system; a null receiver throws NullReferenceException.
            return value.Equals(valueToCompare, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends the line and formats the message, using invariant culture.
        /// </summary>
        /// <param name="builder">The StringBuilder.</param>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        public static void AppendLineFormat(this StringBuilder builder, string message, params object[] parameters)
        {
            // The message is a composite format string, so literal braces in it must be doubled.
            builder.AppendLine(message.FormatString(parameters));
        }

        /// <summary>
        /// Appends the lines.
        /// </summary>
        /// <param name="builder">The StringBuilder.</param>
        /// <param name="lines">The lines.</param>
        public static void AppendLines(this StringBuilder builder, params string[] lines)
        {
            // lines that were null and empty should be skipped
            foreach (var line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    builder.AppendLine(line);
                }
            }
        }

        /// <summary>
        /// Lists all of the inner messages for the specified exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>A list of error messages.</returns>
        public static IEnumerable<string> ListInnerMessages(this Exception exception)
        {
            // Nothing is yielded for a null exception. Messages come depth-first: the outer
            // message, then each inner chain in full before the next sibling.
            if (exception != null)
            {
                var outerMessage = exception.Message;
                yield return outerMessage;

                // Handle AggregateException appropriately by traversing through it
                IEnumerable<Exception> innerExceptions = Enumerable.Empty<Exception>();
                // An AggregateException with inner exceptions is walked through all of them, not
                // only InnerException, which holds just the first.
                if (exception is AggregateException &&
                   ((exception as AggregateException).InnerExceptions.Any()))
                {
                    innerExceptions = (exception as AggregateException).InnerExceptions;
                }
                else if (exception.InnerException != null)
                {
                    // A non-aggregate exception continues down its single InnerException chain.
                    innerExceptions = new Exception[] { exception.InnerException };
                }

                foreach (var innerException in innerExceptions)
                {
                    foreach(var message in innerException.ListInnerMessages())
                    {
                        yield return message;
                    }
                }
            }
        }
        /// <summary>
        /// Extension method that either adds an object conditionally or not to a collection.
        /// </summary>
        /// <param name="collection">The collection to append object to.</param>
        /// <param name="callback">A callback that defines what will be added.</param>
        /// <param name="condition">A flag that defines whether the callback function will be called.
        /// This is to allow doing: list.AddIf(() => new something, false); which will call the add callback
        /// method only if the condition is true.</param>
        /// <typeparam name="T">The type of the collection objects.</typeparam>
        public static void AddIf<T>(this ICollection<T> collection, Func<T> callback, bool condition)
        {
            // The callback runs only when the condition is true, so the value is never built when
            // it is not added.
            if (condition)
            {
                collection.Add(callback());
            }
        }

        /// <summary>
        /// Adds or overrides the specified key and its value into dictionary.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="dictionary">The dictionary to operate upon.</param>
        /// <param name="key">The key to add to dictionary.</param>
        /// <param name="value">The value to add to dictionary.</param>
        public static void AddOrOverride<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // Assigning to an existing key replaces its value, and Add is used only for a new key,
            // so a duplicate key never throws.
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Gets the member name.
        /// </summary>
        /// <typeparam name="THolderType">The type of the holder type.</typeparam>
        /// <param name="holderObject">The holder object.</param>
        /// <param name="memberSelector">The member selector.</param>
        /// <returns>Name of the member as key string.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static string GetMemberName<THolderType>(
            this THolderType holderObject,
            Expression<Func<THolderType, object>> memberSelector)
        {
            // The holder object is used only for type inference and the null check; the name comes
            // from the expression alone.
            if (holderObject == null)
            {
                throw new ArgumentNullException("holderObject");
            }

            return GetMemberName(memberSelector.Body);
        }

        /// <summary>
        /// Calls the specified action if it is not null.
        /// </summary>
        /// <typeparam name="T">The type of the param.</typeparam>
        /// <param name="action">The action.</param>
        /// <param name="parameter">The parameter.</param>
        public static void Call<T>(this Action<T> action, T parameter)
        {
            // A null action is skipped without error.
            if (action != null)
            {
                action(parameter);
            }
        }

        /// <summary>
        /// Waits till the task is completed of max timeout period.
        /// </summary>
        /// <typeparam name="TResult">The type of the task result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>
        /// <see cref="System.Boolean"/> value specifying whether task is completed on time.
        /// </returns>
        public static async Task<bool> WaitAsync<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            // The token cancels the delay once the task finishes first, so the timer is not left
            // running.
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                // WhenAny does not throw when the given task faults; it only reports which task
                // finished first.
                var completed = await Task.WhenAny(task, Task.Delay(timeout, cancellationTokenSource.Token))
                    .ConfigureAwait(false);
                if (completed == task)
                {
                    cancellationTokenSource.Cancel();
                    // Awaiting the finished task rethrows its exception, so a faulted or cancelled
                    // task surfaces here and does not return true.
                    await task.ConfigureAwait(false);
                    return true;
                }
                else
                {
                    // On timeout the task is left running and is not cancelled.
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the name of the member from selector.
        /// </summary>
        /// <param name="memberSelector">The member selector.</param>
        /// <returns>member selector as string</returns>
        private static string GetMemberName(Expression memberSelector)
        {
            if (memberSelector == null)
            {
                throw new ArgumentNullException("memberSelector");
            }

            MemberExpression memberExpression = memberSelector as MemberExpression;
            if (memberExpression == null)
            {
                UnaryExpression unaryExpression = memberSelector as UnaryExpression;
                // A value-type property boxed to object appears as a Convert node around the
                // member access, so the node is unwrapped here.
                if (unaryExpression != null && unaryExpression.NodeType == ExpressionType.Convert)
                {
                    memberExpression = unaryExpression.Operand as MemberExpression;
                }
            }

            // Only properties are accepted; fields and method calls end in ArgumentException.
            if (memberExpression != null && memberExpression.Member.MemberType == MemberTypes.Property)
            {
                return memberExpression.Member.Name;
            }

            throw new ArgumentException(Strings.InvalidMemberExpressionMessage.FormatString(memberSelector.ToString()), "memberSelector");
        }
    }
}
