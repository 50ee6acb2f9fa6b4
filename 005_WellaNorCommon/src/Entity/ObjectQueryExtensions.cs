using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Data.Objects;
using System.Linq;
using System.IO;
using System.Text;

namespace WellaNor.Common.Entity
{
    /// <summary>
    /// ObjectQuery extensions
    /// </summary>
    public static class ObjectQueryExtensions
    {
        private const string IncludeOnlyMembersAndCalls = "Include only members and calls.";
        private const string IncludeMustHaveMembers = "Include expression must have members.";

        /// <summary>
        /// Adds an IQueryable Include method -- which keeps the strings (elements) in the expression
        /// and generates a string directly-able with Include.
        /// </summary>
        /// <typeparam name="T">Type of expression</typeparam>
        /// <param name="query">query string</param>
        /// <param name="includeExpression">ST expression</param>
        /// <returns>Object Query instance with ST expressions</returns>
        public static ObjectQuery<T> Include<T>(this ObjectQuery<T> query, Expression<Func<T, object>> includeExpression)
        {
            // Builds a dotted path from the innermost member outward, so o => o.Customer.Address
            // yields "Customer.Address".
            if (includeExpression == null)
            {
                throw new ArgumentNullException("includeExpression");
            }

            if (includeExpression.Body == null)
            {
                throw new InvalidOperationException(IncludeMustHaveMembers);
            }

            var sb = new StringBuilder();
            var nextNode = includeExpression.Body;

            while (nextNode != null && nextNode.NodeType != ExpressionType.Parameter)
            {
                switch (nextNode.NodeType)
                {
                    case ExpressionType.Call:
                        // Sometimes the expression contains multiple expressions, we want the first expression that is a member call
                        // rather than one that is a constant.
                        var methodCall = (MethodCallExpression)nextNode;
                        // For calls such as Select, the receiver or the first member or convert
                        // argument continues the walk; a lambda argument is skipped, so the path
                        // covers only members before the call. If nothing matches, nextNode
                        // becomes null and the loop ends.
                        nextNode = methodCall.Object ??
                           methodCall.Arguments.Where(ex => ex.NodeType == ExpressionType.MemberAccess ||
                                                       ex.NodeType == ExpressionType.Convert).FirstOrDefault();
                        break;
                    // Boxing conversions from value-type members to object are unwrapped so the
                    // member beneath them is still reached.
                    case ExpressionType.Convert:
                        var unaryExpression = (UnaryExpression)nextNode;
                        nextNode = unaryExpression.Operand;
                        break;
                    case ExpressionType.MemberAccess:
                        // Each member is prepended, because the walk runs from the last member
                        // back to the parameter.
                        if (sb.Length != 0)
                        {
                            sb.Insert(0, '.');
                        }
                        var expr = (MemberExpression)nextNode;
                        sb.Insert(0, expr.Member.Name);
                        nextNode = expr.Expression;
                        break;
                    default:
                        throw new InvalidOperationException(IncludeOnlyMembersAndCalls);
                }
            }

            // An empty path is passed through when the body is the parameter itself or when a call
            // yields no members.
            query = query.Include(sb.ToString());
            return query;
        }

        /// <summary>
        /// Clone an object using DataContractSerializer.
        /// </summary>
        /// <typeparam name="T">The type of object to clone.</typeparam>
        /// <param name="source">The object to clone.</param>
        /// <returns>The cloned object.</returns>
        public static T Clone<T>(this T source)
        {
            // T and the types it references must be serializable by DataContractSerializer,
            // otherwise WriteObject throws. The result is a deep copy with no shared references.
            var serializer = new DataContractSerializer(typeof(T));

            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, source);
                // The stream is rewound before reading, otherwise ReadObject would start at the
                // end of the data.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
