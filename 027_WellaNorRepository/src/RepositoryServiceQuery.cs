/*
 * Gives queries over one entity set, with the context and set name kept in an untyped base so code
 * can read the set name without knowing the element type. The generic query wraps a data service
 * query, and its IQueryable members, enumeration and Execute all read through it. Expand,
 * AddQueryOption and IncludeTotalCount each wrap the data service query those calls return in a
 * new instance with the same context and set name. The lambda form of Expand turns the lambda into
 * a slash-separated path and hands it to the string form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;

namespace WellaNor.Repository
{
    /// <summary>
    /// The entity set part of a <see cref="RepositoryServiceQuery{T}"/>, whatever its element type.
    /// </summary>
    public abstract class RepositoryServiceQuery
    {
        protected RepositoryServiceQuery(RepositoryServiceContext context, string entitySetName)
        {
            this.Context = context;
            this.EntitySetName = entitySetName;
        }

        public RepositoryServiceContext Context { get; private set; }

        public string EntitySetName { get; private set; }
    }

    /// <summary>
    /// A query over one entity set of a <see cref="RepositoryServiceContext"/>. It runs through the
    /// data service query it wraps and adds expansions named by lambdas, as in
    /// <c>query.Expand(i => i.Items.First().Owner)</c>.
    /// </summary>
    public class RepositoryServiceQuery<T> : RepositoryServiceQuery, IQueryable<T>
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so each option method builds a new
        /// wrapper instead of changing this one.
        /// </summary>
        private readonly DataServiceQuery<T> query;

        public RepositoryServiceQuery(RepositoryServiceContext context, string entitySetName)
            : this(context, entitySetName, context.CreateDataServiceQuery<T>(entitySetName))
        {
        }

        /// <summary>
        /// Lets the option methods wrap a data service query that is already built, keeping the
        /// same context and set name.
        /// </summary>
        private RepositoryServiceQuery(RepositoryServiceContext context, string entitySetName, DataServiceQuery<T> query)
            : base(context, entitySetName)
        {
            this.query = query;
        }

        public Uri RequestUri
        {
            get { return this.query.RequestUri; }
        }

        public Type ElementType
        {
            get { return this.query.ElementType; }
        }

        public Expression Expression
        {
            get { return this.query.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return this.query.Provider; }
        }

        public RepositoryServiceQuery<T> Expand(string path)
        {
            return new RepositoryServiceQuery<T>(this.Context, this.EntitySetName, this.query.Expand(path));
        }

        public RepositoryServiceQuery<T> Expand<TTarget>(Expression<Func<T, TTarget>> navigationPath)
        {
            // For example, h => h.Items.Select(i => i.Owner) gives "Items/Owner", which reaches
            // the data service client as the $expand path.
            return this.Expand(GetExpandPath(navigationPath.Body, navigationPath.Parameters[0]));
        }

        public RepositoryServiceQuery<T> AddQueryOption(string name, object value)
        {
            return new RepositoryServiceQuery<T>(this.Context, this.EntitySetName, this.query.AddQueryOption(name, value));
        }

        public RepositoryServiceQuery<T> IncludeTotalCount()
        {
            return new RepositoryServiceQuery<T>(this.Context, this.EntitySetName, this.query.IncludeTotalCount());
        }

        /// <summary>
        /// The first element that satisfies the predicate, or the default. The predicate is sent as the
        /// query's filter, since the data service client takes no predicate on FirstOrDefault itself.
        /// </summary>
        public T FirstOrDefault(Expression<Func<T, bool>> predicate)
        {
            // Where puts the predicate into the request's filter before FirstOrDefault runs the
            // query.
            return this.query.Where(predicate).FirstOrDefault();
        }

        public IEnumerable<T> Execute()
        {
            return this.query.Execute();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.query.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public override string ToString()
        {
            return this.query.ToString();
        }

        /// <summary>
        /// Turns a navigation lambda into an expand path: members become segments, and a step into
        /// a collection (First, FirstOrDefault, Single, ... or Select) carries on from its elements,
        /// so <c>h => h.Items.First().Owner</c> gives "Items/Owner".
        /// </summary>
        private static string GetExpandPath(Expression expression, ParameterExpression root)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.Parameter:
                    // Only the lambda's own parameter ends the path. Any other parameter falls
                    // through to the NotSupportedException.
                    if (expression == root)
                    {
                        return string.Empty;
                    }
                    break;

                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                case ExpressionType.TypeAs:
                    // Casts such as (object)h.Owner add no segment.
                    return GetExpandPath(((UnaryExpression)expression).Operand, root);

                case ExpressionType.MemberAccess:
                    var member = (MemberExpression)expression;
                    // Recursion reaches the root before the member name is added, so segments come
                    // out from left to right: h.Items.Owner gives Join(Join("", "Items"), "Owner")
                    // = "Items/Owner".
                    return Join(GetExpandPath(member.Expression, root), member.Member.Name);

                case ExpressionType.Call:
                    var call = (MethodCallExpression)expression;
                    // Only static calls with a source argument, as extension methods are, can
                    // continue the path. Instance calls are rejected.
                    if (call.Object == null && call.Arguments.Count > 0)
                    {
                        var source = GetExpandPath(call.Arguments[0], root);
                        if (call.Method.Name == "Select" && call.Arguments.Count == 2)
                        {
                            // Queryable.Select takes its selector as a quoted lambda while
                            // Enumerable.Select takes it plainly, so quotes are stripped first.
                            // The selector's body is then read from its own parameter.
                            var selector = (LambdaExpression)StripQuotes(call.Arguments[1]);
                            return Join(source, GetExpandPath(selector.Body, selector.Parameters[0]));
                        }

                        // Calls with one argument, such as First() or Single(), and ElementAt(n)
                        // keep the source's path. A predicate overload such as First(x => x.Ok)
                        // has two arguments, so it is rejected.
                        if (call.Arguments.Count == 1 || call.Method.Name == "ElementAt")
                        {
                            return source;
                        }
                    }
                    break;
            }

            throw new NotSupportedException("The expand expression '" + expression + "' is not a navigation path.");
        }

        private static Expression StripQuotes(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Quote)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            return expression;
        }

        private static string Join(string path, string segment)
        {
            // Empty sides drop out: Join("", "Items") = "Items" and Join("Items", "") = "Items".
            return string.IsNullOrEmpty(path) ? segment : string.IsNullOrEmpty(segment) ? path : path + "/" + segment;
        }
    }
}
