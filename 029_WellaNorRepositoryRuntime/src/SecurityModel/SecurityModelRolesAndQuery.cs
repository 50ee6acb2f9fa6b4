namespace WellaNor.Repository.Runtime.SecurityModel
{
    using System;
    using System.Collections.Generic;
    using System.Data.Metadata.Edm;
    using System.Data.Services;
    using System.Linq.Expressions;
    using System.Linq;

    /// <summary>
    /// Provided to enable testing of my code
    /// </summary>
    [System.Data.Services.Common.DataServiceKey("Name", "ScopeName", "ApplicationName")]
    public class RoleAssignment
    {
        /// <summary>
        /// Together with ScopeName and ApplicationName this forms the OData key, so two assignments
        /// may share a Name only across different scopes or applications.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ScopeId is not part of the key; rows are told apart by ScopeName, not by this id.
        /// </summary>
        public string ScopeId { get; set; }
        public string ScopeName { get; set; }
        public string ApplicationName { get; set; }
        public string TaskData { get; set; }

        public virtual RoleDefinition RoleDefinition { get; set; }
        public virtual IEnumerable<Identity> Identities { get; set; }
    }

    /// <summary>
    /// Provided to enable testing of my code
    /// </summary>
    [System.Data.Services.Common.DataServiceKey("Name", "ApplicationName")]
    public class RoleDefinition
    {
	    /// <summary>
	    /// An explicit parameterless constructor keeps the type constructible by the data service
	    /// and proxy materialization.
	    /// </summary>
	    public RoleDefinition()
	    {
	    }
	  
        /// <summary>
        /// Name plus ApplicationName is the OData key, so role names need only be unique within one
        /// application.
        /// </summary>
        public string Name { get; set; }
        public string ApplicationName { get; set; }
        public string CafeRoleId { get; set; }

        public virtual IEnumerable<TaskDefinition> TaskDefinitions { get; set; }
    }

    /// <summary>
    /// Provided to enable testing of my code
    /// </summary>
    [System.Data.Services.Common.DataServiceKey("Name", "ApplicationName")]
    public class Scope
    {
        /// <summary>
        /// Id is not part of the key; Name plus ApplicationName identifies a scope.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string ApplicationName { get; set; }

        public virtual IEnumerable<RoleAssignment> RoleAssignments { get; set; }
    }


    /// <summary>
    /// A wrapper of IQueryable&lt;T&gt; that fixes problems with some of the OData linq conversions,
    /// such as MapQueryOptions and Take.
    /// </summary>
    /// <typeparam name="T">The query item type</typeparam>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class SecurityModelQuery<T> : IQueryable<T>
    {
        private SecurityModelContext context;
        private IQueryable<T> query;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="context">The owning context</param>
        public SecurityModelQuery(SecurityModelContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.context = context;
            // The underlying query is captured once here; every IQueryable member and both
            // enumerators read from it, so this wrapper never builds a new expression of its own.
            this.query = context.GetQuery<T>();
        }

        /// <summary>
        /// Gets the type of element that will be returned by the query expression.
        /// </summary>
        Type IQueryable.ElementType
        {
            get { return this.query.ElementType; }
        }

        /// <summary>
        /// Gets the originating expression tree of the current query.
        /// </summary>
        Expression IQueryable.Expression
        {
            get { return this.query.Expression; }
        }

        /// <summary>
        /// Gets the LINQ query provider of the current query.
        /// </summary>
        IQueryProvider IQueryable.Provider
        {
            get { return this.query.Provider; }
        }

        /// <summary>
        /// Returns the query as an enumerator.
        /// </summary>
        /// <returns>An equivalent IEnumerator</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.query.GetEnumerator();
        }

        /// <summary>
        /// Returns the query as a generic enumerator.
        /// </summary>
        /// <returns>An equivalent IEnumerator of T</returns>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Enumerating runs the captured query as is; expansions apply only through Expand.
            return this.query.GetEnumerator();
        }

        /// <summary>
        /// This is here because the version of the server tools doing the lambda parsing 
        /// do not currently support linq-to-odata expansion, so we build a custom one so 
        /// that this case doesn't get optimized away as synchronous.
        /// </summary>
        /// <param name="expandLambda"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "ExpandMustHaveMembers")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "ExpandOnlyMembersAndCalls")]
        public IEnumerable<T> Expand(Expression<Func<T, object>> expandLambda)
        {
            // A null lambda is rejected before any segment is built, so no partial expansion
            // reaches the context.
            if (expandLambda == null)
            {
                throw new ArgumentNullException("expandLambda");
            }

            if (expandLambda.Body == null)
            {
                throw new InvalidOperationException("ExpandMustHaveMembers");
            }

            // The context takes a list of segment collections, but one lambda yields exactly one
            // path, so this list always holds a single entry.
            List<ExpandSegmentCollection> lambdaExpandSegmentCollection = new List<ExpandSegmentCollection>();
            ExpandSegmentCollection expandSegmentCollection = new ExpandSegmentCollection();
            Expression expr = expandLambda.Body;

            // While we haven't hit our base parameter, drill down
            while (expr != null && expr.NodeType != ExpressionType.Parameter)
            {
                switch (expr.NodeType)
                {
                    // Hit a member (most likely a to-many) expansion
                    case ExpressionType.MemberAccess:
                        MemberExpression member = (MemberExpression)expr;
                        expandSegmentCollection.Insert(0, new ExpandSegment(member.Member.Name, null));
                        expr = member.Expression;
                        break;
                    // Drill down to an argument -- ex: Include(t=>t.Item.First()), return t.Item;
                    case ExpressionType.Call:
                        MethodCallExpression method = (MethodCallExpression)expr;
                        Expression methodTarget = method.Object;
                        // Static extension calls such as First() have no target object, so the
                        // source has to be found among the arguments.
                        if (methodTarget == null)
                        {
                            // Find a FirstOrDefault argument that is a member though
                            methodTarget = (from ex in method.Arguments
                                            where (ex.NodeType == ExpressionType.MemberAccess ||
                                                   ex.NodeType == ExpressionType.Convert)
                                            select ex).FirstOrDefault();
                        }

                        // If no argument is a member access or conversion, expr becomes null and
                        // the loop ends with whatever segments have been gathered so far.
                        expr = methodTarget;
                        break;
                    // Drill down -- ex Include(t=>(Object)t.Item)
                    case ExpressionType.Convert:
                        UnaryExpression call = (UnaryExpression)expr;
                        expr = call.Operand;
                        break;
                    default:
                        // Any other node, such as a constant or an indexer, stops the expansion
                        // rather than silently dropping part of the path.
                        throw new InvalidOperationException("ExpandOnlyMembersAndCalls");
                }
            }

            lambdaExpandSegmentCollection.Add(expandSegmentCollection);
            // OfType filters the expanded results back down to T, since ApplyExpansions is not
            // shown to return a typed sequence.
            return this.context.ApplyExpansions(this.query, lambdaExpandSegmentCollection).OfType<T>();
        }
    }

}
