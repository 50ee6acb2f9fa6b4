/*
 * Declares a chainable query contract over a sequence of T. The sort, filter, expand and remove
 * methods each return an IServerBackedCollection, so calls can be strung together before results
 * are read through FirstOrDefault, ToEnumerable, ToList or ToDataSourceResult. Paging is set
 * through PageSize and PageIndex, while TotalCount can only be read. Kendo grid requests come in
 * through AddRequest or ToDataSourceResult, and Kendo filter descriptors through Filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// Only the non-generic IEnumerable is inherited, so foreach yields object; ToEnumerable gives
    /// typed access.
    /// </summary>
    public interface IServerBackedCollection<T> : IEnumerable
    {
        int PageSize { get; set; }
        int PageIndex { get; set; }
        int TotalCount { get; }
        void RefreshCount();
        void AddRequest(Kendo.Mvc.UI.DataSourceRequest request);
        IServerBackedCollection<T> Sort(LambdaExpression propertyExpression, bool isDescending);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> Sort<TProperty>(Expression<Func<T, TProperty>> propertyExpression, bool isDescending = false);
        IServerBackedCollection<T> Sort(string sortExpression);
        IServerBackedCollection<T> Filter(IList<Kendo.Mvc.IFilterDescriptor> filters);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> Sort<TEntity, TProperty>(Expression<Func<TEntity, TProperty>> propertyExpression, bool isDescending);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> Filter(Expression<Func<T, bool>> filterExpression);
        IServerBackedCollection<T> Filter(string predicate);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> Filter<TEntity>(Expression<Func<TEntity, bool>> filterExpression);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> Expand(Expression<Func<T, object>> propertyExpression);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> Expand<TEntity>(Expression<Func<TEntity, object>> propertyExpression);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<TNew> Project<TNew>(Func<T, TNew> projectFunction);
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "We need to expose a generic function here to allow for easy lambda expressions to be passed in")]
        IServerBackedCollection<T> RemoveFilter<TEntity>(Expression<Func<TEntity, bool>> filterExpression);
        IServerBackedCollection<T> RemoveSort(LambdaExpression propertyExpression);
        T FirstOrDefault();
        IEnumerable<T> ToEnumerable();
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This Convenience method will return a list that can be modified by the caller, which is acceptable. We will not otherwise store a list")]
        List<T> ToList();
        /// <summary>
        /// Takes the Kendo request directly, where AddRequest returns nothing.
        /// </summary>
        Kendo.Mvc.UI.DataSourceResult ToDataSourceResult(Kendo.Mvc.UI.DataSourceRequest request);
    }
}
