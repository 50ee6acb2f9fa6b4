using System;
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;

namespace WellaNor.Repository
{
    /// <summary>
    /// The base of every generated repository model client context: a data service context that
    /// also takes the navigation property of a link or load as a lambda, attaches an entity only
    /// when it is not tracked yet, and hands out its entity sets as <see cref="RepositoryServiceQuery{T}"/>.
    /// </summary>
    public class RepositoryServiceContext : DataServiceContext
    {
        public RepositoryServiceContext(Uri serviceRoot)
            : base(serviceRoot)
        {
            // A client entity class carries only the members its callers use, so properties the
            // service sends beyond those are skipped rather than failing the read.
            this.IgnoreMissingProperties = true;

            // Invokes (DataServiceContextExtensions.ExecuteInvoke) take the context's timeout, in
            // seconds, as their request timeout, so it starts at the HTTP default of 100 seconds
            // rather than 0, which would time out at once.
            this.Timeout = 100;
        }

        /// <summary>
        /// Creates the query over an entity set.
        /// </summary>
        public new RepositoryServiceQuery<T> CreateQuery<T>(string entitySetName)
        {
            return new RepositoryServiceQuery<T>(this, entitySetName);
        }

        internal DataServiceQuery<T> CreateDataServiceQuery<T>(string entitySetName)
        {
            return base.CreateQuery<T>(entitySetName);
        }

        /// <summary>
        /// Attaches the entity to the given entity set unless the context already tracks it.
        /// </summary>
        public void AttachIfNeeded(string entitySetName, object entity)
        {
            if (this.GetEntityDescriptor(entity) == null)
            {
                this.AttachTo(entitySetName, entity);
            }
        }

        /// <summary>
        /// Returns the name of the entity set whose elements are of the given type, or null when the
        /// context has none.
        /// </summary>
        public string GetEntitySetFromType(Type entityType)
        {
            var queryType = typeof(RepositoryServiceQuery<>).MakeGenericType(entityType);
            var property = this.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == queryType && p.GetIndexParameters().Length == 0);
            return property == null ? null : ((RepositoryServiceQuery)property.GetValue(this, null)).EntitySetName;
        }

        public void SetLink<TSource>(TSource source, Expression<Func<TSource, object>> sourceProperty, object target)
        {
            this.SetLink(source, GetPropertyName(sourceProperty), target);
        }

        public void AddLink<TSource>(TSource source, Expression<Func<TSource, object>> sourceProperty, object target)
        {
            this.AddLink(source, GetPropertyName(sourceProperty), target);
        }

        public void DeleteLink<TSource>(TSource source, Expression<Func<TSource, object>> sourceProperty, object target)
        {
            this.DeleteLink(source, GetPropertyName(sourceProperty), target);
        }

        public QueryOperationResponse LoadProperty<TSource>(TSource entity, Expression<Func<TSource, object>> property)
        {
            return this.LoadProperty(entity, GetPropertyName(property));
        }

        private static string GetPropertyName(LambdaExpression property)
        {
            var body = property.Body;
            while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
            {
                body = ((UnaryExpression)body).Operand;
            }

            var member = body as MemberExpression;
            if (member == null || member.Expression != property.Parameters[0])
            {
                throw new ArgumentException("The expression must name a property of the entity, as in e => e.Property.", "property");
            }

            return member.Member.Name;
        }
    }
}
