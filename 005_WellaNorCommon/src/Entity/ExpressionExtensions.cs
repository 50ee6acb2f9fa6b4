/*
 * Translates a LINQ expression tree into a T-SQL text fragment by recursing on each node's type.
 * Addition, constants, equality, lambdas, member access and OR are handled; any other node type
 * throws NotImplementedException. Member access on the lambda parameter becomes a bracketed column
 * name, while other member access, such as a captured variable, is evaluated at run time by
 * GetMemberValue and inlined as a quoted literal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace WellaNor.Common.Entity
{
    /// <summary>
    /// Extensions for expressions
    /// </summary>
    public static class ExpressionExtensions
    {
        /// <summary>
        /// Converts an expression to a string that SQL can work with
        /// </summary>
        /// <param name="expression">Expression to convert</param>
        /// <returns>A string that SQL can work with</returns>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public static string ToMSSqlString(this Expression expression)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.Add:
                    var addExpression = expression as BinaryExpression;
                    return ToMSSqlString(addExpression.Left) + " + " + ToMSSqlString(addExpression.Right);
                case ExpressionType.Constant:
                    var constantExpression = expression as ConstantExpression;
                    if (constantExpression.Type == typeof(string))
                    {
                        // String constants become Unicode literals with single quotes doubled, so
                        // O'Brien becomes N'O''Brien'.
                        return "N'" + constantExpression.Value.ToString().Replace("'", "''") + "'";
                    }
                    else
                    {
                        // Non-string values are written unquoted from their ToString text, so 5
                        // becomes 5.
                        return constantExpression.Value.ToString();
                    }
                case ExpressionType.Equal:
                    var equalExpression = expression as BinaryExpression;
                    // Only a null constant on the right is recognised, so x.Name == null becomes
                    // [Name] IS NULL, while a null on the left falls through to the = branch.
                    if (equalExpression.Right != null && equalExpression.Right.NodeType == ExpressionType.Constant && equalExpression.Right.ToString() == "null")
                    {
                        return ToMSSqlString(equalExpression.Left) + " IS NULL";
                    }
                    else
                    {
                        return ToMSSqlString(equalExpression.Left) + " = " + ToMSSqlString(equalExpression.Right);
                    }
                case ExpressionType.Lambda:
                    var lambdaExpression = expression as LambdaExpression;
                    return ToMSSqlString(lambdaExpression.Body);
                case ExpressionType.MemberAccess:
                    var memberAccessExpression = expression as MemberExpression;
                    // A member read directly from the lambda parameter, as in x.Name, maps to the
                    // column [Name].
                    if(memberAccessExpression.Expression.NodeType == ExpressionType.Parameter)
                    {
                        return "[" + memberAccessExpression.Member.Name + "]";
                    }
                    else
                    {
                        return GetMemberValue(memberAccessExpression);
                    }
                case ExpressionType.OrElse:
                    var orElseExpression = expression as BinaryExpression;
                    return ToMSSqlString(orElseExpression.Left) + " OR " + ToMSSqlString(orElseExpression.Right);
                default:
                    // The message names both the CLR expression type and the node type to show
                    // which construct is missing.
                    throw new NotImplementedException(expression.GetType().ToString() + " " + expression.NodeType.ToString());
            }
        }

        private static string GetMemberValue(Expression member)
        {
            // Boxing to object lets value-type members be read through one Func<object> signature.
            var objectMember = Expression.Convert(member, typeof(object));
            var getterLambda = Expression.Lambda<Func<object>>(objectMember);
            var getter = getterLambda.Compile();
            var memberValue = getter();
            if (memberValue == null)
            {
                // A null value throws here instead of being rendered as NULL.
                throw new NotImplementedException("Member expression evaluated to null value is not supported for locking.");
            }
            // The value is single-quoted with inner quotes doubled, without the N prefix used for
            // string constants.
            return "'" + getter().ToString().Replace("'", "''") + "'";
        }
    }
}
