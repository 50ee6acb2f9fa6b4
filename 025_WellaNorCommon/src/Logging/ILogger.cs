/*
 * Declares a four-level logging contract (info, error, trace and debug) whose methods share one
 * calling convention. Each takes a params array whose first element is a composite format string
 * and whose remaining elements fill its numbered placeholders, as the doc comments describe.
 */
using System;

namespace WellaNor.Common.Logging
{
    /// <summary>
    /// Because the parameter is params object[], a string[] passed alone binds as the whole array,
    /// so LogInfo(new[] { "Started {0}", "job" }) yields "Started job". Under the String.Format
    /// convention the doc comments describe, literal braces must be written as {{ and }}. A
    /// placeholder such as {1} with only one argument after the format raises FormatException, and
    /// a call with only the format works only if that format contains no placeholders.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Only objects[0] is logged. It represents the format and the rest of the objects
        /// are placed in lieu of tokens.
        /// Example:
        /// String message = “Message String {0} is sequential, {1} is random”
        /// objects[0] = message;
        /// objects[1] = “orderly”
        /// objects[2] = “haphazard”
        /// 
        /// The resulting log string:
        /// “Message String orderly is sequential, haphazard is random”
        /// 
        /// </summary>
        /// <param name="objects">The result of String.Format() using objects[0] as
        ///           the format and the rest of the array.</param>
        void LogInfo(params object[] objects);

        /// <summary>
        /// Only objects[0] is logged. It represents the format and the rest of the objects
        /// are placed in lieu of tokens.
        /// Example:
        /// String message = “Message String {0} is sequential, {1} is random”
        /// objects[0] = message;
        /// objects[1] = “orderly”
        /// objects[2] = “haphazard”
        /// 
        /// The resulting log string:
        /// “Message String orderly is sequential, haphazard is random”
        /// 
        /// </summary>
        /// <param name="objects">The result of String.Format() using objects[0] as
        ///           the format and the rest of the array.</param>
        void LogError(params object[] objects);

        /// <summary>
        /// Only objects[0] is logged. It represents the format and the rest of the objects
        /// are placed in lieu of tokens.
        /// Example:
        /// String message = “Message String {0} is sequential, {1} is random”
        /// objects[0] = message;
        /// objects[1] = “orderly”
        /// objects[2] = “haphazard”
        /// 
        /// The resulting log string:
        /// “Message String orderly is sequential, haphazard is random”
        /// 
        /// </summary>
        /// <param name="objects">The result of String.Format() using objects[0] as
        ///           the format and the rest of the array.</param>
        void LogTrace(params object[] objects);

        /// <summary>
        /// Only objects[0] is logged. It represents the format and the rest of the objects
        /// are placed in lieu of tokens.
        /// Example:
        /// String message = “Message String {0} is sequential, {1} is random”
        /// objects[0] = message;
        /// objects[1] = “orderly”
        /// objects[2] = “haphazard”
        /// 
        /// The resulting log string:
        /// “Message String orderly is sequential, haphazard is random”
        /// 
        /// </summary>
        /// <param name="objects">The result of String.Format() using objects[0] as
        ///           the format and the rest of the array.</param>
        void LogDebug(params object[] objects);
    }
}
