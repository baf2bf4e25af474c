namespace Alrano.Logging.Log4Net
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using log4net;

    /// <summary>
    ///     Provides extension methods on <see langword="interface" /> <see cref="ILog" />.
    ///     <note>
    ///         The extension's method name must match a member of the <see langword="interface" />
    ///         being extended.
    ///     </note>
    /// </summary>
    public static class ILogExtensions
    {
        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Debug(Object)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Debug(this ILog log, string message, bool includeStackTrace)
        {
            // Every overload passes 1 to GetRedactedStackTraceSafe, so the trace begins at the
            // code that called this extension rather than at the extension itself.
            if (includeStackTrace)
            {
                // A null log is skipped, but the message and stack trace are formatted before that
                // check happens.
                log?.Debug(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty));
            }
            else
            {
                log?.Debug(message);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Debug(Object, Exception)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="exception">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Debug(this ILog log, string message, Exception exception, bool includeStackTrace)
        {
            // Same layout as the message-only overload, with the exception handed to log4net as a
            // separate argument.
            if (includeStackTrace)
            {
                log?.Debug(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty),
                    exception);
            }
            else
            {
                log?.Debug(message, exception);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Error(Object)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Error(this ILog log, string message, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty));
            }
            else
            {
                log?.Error(message);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Error(Object, Exception)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="exception">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Error(this ILog log, string message, Exception exception, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty),
                    exception);
            }
            else
            {
                log?.Error(message, exception);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Fatal(Object)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Fatal(this ILog log, string message, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Fatal(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty));
            }
            else
            {
                log?.Fatal(message);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Fatal(Object, Exception)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="exception">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Fatal(this ILog log, string message, Exception exception, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Fatal(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty),
                    exception);
            }
            else
            {
                log?.Fatal(message, exception);
            }
        }

        /// <summary>
        ///     Provides <see cref="P:Environment.StackTrace" /> after removing the specified number of calls.
        ///     <note>
        ///         If <paramref name="callsToRemove" /> is greater than or equal to the number of
        ///         <see cref="P:Environment.StackTrace" /> lines, and empty string is returned.
        ///         <value>0 if base method should be the first line.</value>
        ///         <value>1 if calling method should be the first line.</value>
        ///     </note>
        /// </summary>
        /// <param name="callsToRemove">
        ///     The number of calls to be dropped from the head of the
        ///     <see cref="P:Environment.StackTrace" />.
        /// </param>
        /// <returns>An instance of <see langword="string" />.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     If <paramref name="callsToRemove" /> is negative.
        /// </exception>
        public static string GetRedactedStackTrace(int callsToRemove)
        {
            // A negative count is rejected here; GetRedactedStackTraceSafe turns this exception
            // into text instead of letting it escape.
            if (callsToRemove < 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(callsToRemove),
                    Properties.InternalStrings.NonNegativeNumberRequired);
            }

            // Environment.StackTrace is split on the platform newline, with empty entries kept so
            // that the line count stays equal to the number of frames printed.
            var stackTrace = Environment.StackTrace.Split(
                new[]
                {
                    Environment.NewLine
                },
                StringSplitOptions.None);

            // The leading dot makes the search match a method name as it follows its type name, so
            // a frame whose name merely ends in the same text is less likely to be picked.
            var ourName = "." + MethodBase.GetCurrentMethod()?.Name;

            if (!string.IsNullOrEmpty(ourName))
            {
                // The first frame naming this method marks where the caller's frames begin; every
                // frame before it belongs to the runtime's own stack capture.
                var ourOffset = Array.FindIndex(stackTrace, method => method != null && method.Contains(ourName));

                if (-1 != ourOffset)
                {
                    // Moving one past our own frame makes an input of 0 start the trace at the
                    // direct caller of this method.
                    ++ourOffset;

                    // The guard keeps the sum from overflowing int; if it would overflow,
                    // callsToRemove is left as passed and only the frames it counts are dropped.
                    if (int.MaxValue - ourOffset > callsToRemove)
                    {
                        callsToRemove += ourOffset;
                    }
                }
            }

            // A count that reaches or passes the number of lines returns an empty string rather
            // than letting string.Join throw.
            if (callsToRemove >= stackTrace.Length)
            {
                return string.Empty;
            }

            // For example, with 10 lines, our frame found at index 2 and an input of 2, the count
            // becomes 5 and lines 5 to 9 are joined.
            return string.Join(Environment.NewLine, stackTrace, callsToRemove, stackTrace.Length - callsToRemove);
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Info(Object)" />.
        /// </summary>
        /// <param name="log">Instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Info(this ILog log, string message, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Info(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty));
            }
            else
            {
                log?.Info(message);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Info(Object, Exception)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="exception">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Info(this ILog log, string message, Exception exception, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Info(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty),
                    exception);
            }
            else
            {
                log?.Info(message, exception);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Warn(Object)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Warn(this ILog log, string message, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Warn(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty));
            }
            else
            {
                log?.Warn(message);
            }
        }

        /// <summary>
        ///     Adds <see cref="M:Environment.StackTrace" /> output to <see cref="M:ILog.Warn(Object, Exception)" />.
        /// </summary>
        /// <param name="log">Required instance of <see langword="interface" /> <see name="ILog" />.</param>
        /// <param name="message">Optional text might be null.</param>
        /// <param name="exception">Optional text might be null.</param>
        /// <param name="includeStackTrace">Requires text to be logged on it's own line.</param>
        public static void Warn(this ILog log, string message, Exception exception, bool includeStackTrace)
        {
            if (includeStackTrace)
            {
                log?.Warn(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_LoggingStackTrace,
                        message,
                        Environment.NewLine,
                        GetRedactedStackTraceSafe(1) ?? string.Empty),
                    exception);
            }
            else
            {
                log?.Warn(message, exception);
            }
        }

        /// <summary>
        ///     Errors on the side of safety (tracing a method call is better than crashing).
        ///     <note>
        ///         This method should never throw an exception.
        ///     </note>
        /// </summary>
        /// <param name="callsToRemove">Required positive number.</param>
        /// <returns>An instance of <see langword="string" />.</returns>
        private static string GetRedactedStackTraceSafe(int callsToRemove)
        {
            try
            {
                // Zero and negative counts are answered with an explanatory message in place of a
                // trace, so a logging call never fails on its argument.
                if (0 >= callsToRemove)
                {
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_GetRedactedStackTraceSafe_ArgumentOutOfRange,
                        Properties.InternalStrings.NonNegativeNumberRequired,
                        nameof(callsToRemove));
                }

                // int.MaxValue is refused because adding one below would overflow.
                if (int.MaxValue == callsToRemove)
                {
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.InternalStrings.ILogExtensions_GetRedactedStackTraceSafe_ArgumentOutOfRangeIntMaxValue,
                        nameof(callsToRemove));
                }

                // The extra one also removes this method's own frame, so the count passed in
                // refers only to frames above it.
                return GetRedactedStackTrace(callsToRemove + 1);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Only ArgumentOutOfRangeException is caught; any other exception still reaches
                // the caller.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    Properties.InternalStrings.ILogExtensions_GetRedactedStackTraceSafe_ArgumentOutOfRangeNoVariable,
                    ex);
            }
        }
    }
}
