/*
 * Holds a deferred query over repository rows of one type and returns them projected into another
 * type. Filters, sorts, navigation expansions and paging are recorded as state and only applied
 * when data is read. Enumeration builds the query in a fixed order (expansions, filters, sorts,
 * then paging), runs it, maps each row through the selector in memory and caches the list until a
 * setting changes. RefreshCount must be called separately to fill TotalCount. ToDataSourceResult
 * is a second read path for Kendo grids: it rewrites date filters, applies expansions and recorded
 * filters, lets Kendo do the request's paging, sorting and grouping, then projects the rows or
 * groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kendo.Mvc.UI;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Repository;
using System.Linq.Expressions;
using Kendo.Mvc.Extensions;
using WellaNor.Web.Common.Utilities;
using Kendo.Mvc;
using Kendo.Mvc.Infrastructure;

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// T is the item type callers receive and TBase is the row type the query returns. Recorded
    /// sorts, filters and expansions are expression trees over TBase, so a generic overload whose
    /// entity type is not TBase records nothing.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class ServerBackedCollection<T, TBase>:IServerBackedCollection<T>, IEnumerable
    {
        /// <summary>
        /// Starts with no filters, sorts or expansions and with paging off. The selector turns each
        /// fetched TBase row into a T.
        /// </summary>
        public ServerBackedCollection(
          IQueryable<TBase> query,
          Func<TBase, T> selector) : this()
        {
            this.query = query;
            this.selector = selector;
            this.evaluated = null;
        }
        /// <summary>
        /// Called directly only by Project, which sets query and selector itself. It sets PageSize
        /// to Int32.MaxValue, the value ApplyPaging treats as paging switched off.
        /// </summary>
        protected ServerBackedCollection()
        {
            this.sortProperties = new List<KeyValuePair<LambdaExpression, bool>>();
            this.filterValues = new List<Expression<Func<TBase, bool>>>();
            this.expansions = new List<LambdaExpression>();

            this.PageSize = Int32.MaxValue;
        }

        private IQueryable<TBase> query;
        /// <summary>
        /// Caches the last materialized page. Null means it is rebuilt on the next enumeration,
        /// which is why every mutator sets it back to null.
        /// </summary>
        private IList<T> evaluated;
        private Func<TBase, T> selector;

        private int pageSize;
        public int PageSize
        {
            get { return this.pageSize; }
            set
            {
                // Only a real change clears the cache, so assigning the same size again keeps the
                // fetched page.
                if (this.pageSize != value)
                {
                    this.pageSize = value;
                    this.evaluated = null;
                }
            }
        }

        private int pageIndex;
        public int PageIndex
        {
            get { return this.pageIndex; }
            set
            {
                // The index is zero-based; AddRequest converts the request's page number to it.
                if (this.pageIndex != value)
                {
                    this.pageIndex = value;
                    this.evaluated = null;
                }
            }
        }

        /// <summary>
        /// Only RefreshCount sets this, so enumeration leaves it unchanged.
        /// </summary>
        public int TotalCount { get; private set; }

        /// <summary>
        /// Each entry pairs a key selector over TBase with true for descending, and list order is
        /// sort precedence.
        /// </summary>
        private List<KeyValuePair<LambdaExpression, bool>> sortProperties;
        /// <summary>
        /// All filters must hold, because ApplyFilter chains one Where per entry.
        /// </summary>
        private List<Expression<Func<TBase, bool>>> filterValues;
        private List<LambdaExpression> expansions;

        public IEnumerator GetEnumerator()
        {
            if (this.evaluated == null)
            {
                // Expansions come first so the cast in ApplyExpansions sees the query as given.
                // Paging comes last so Skip and Take act on the filtered, sorted rows.
                var processedQuery = this.query;

                processedQuery = this.ApplyExpansions(processedQuery);

                processedQuery = this.ApplyFilter(processedQuery);

                processedQuery = this.ApplySort(processedQuery);

                processedQuery = this.ApplyPaging(processedQuery);

                // The first ToList runs the query. The selector is a delegate rather than an
                // expression, so it is then applied in memory to the fetched rows.
                this.evaluated = processedQuery
                     .ToList()
                     .Select(this.selector)
                     .ToList();
            }

            return this.evaluated.GetEnumerator();
        }

        public void RefreshCount()
        {
            // Only the recorded filters are applied, without expansions, sorting or paging, so
            // TotalCount is the number of matches across all pages. Call this again after changing
            // filters.
            var processedQuery = this.query;

            processedQuery = this.ApplyFilter(processedQuery);

            this.TotalCount = processedQuery.Count();
        }

        public void AddRequest(DataSourceRequest request)
        {
            // Sorts and groups in the request are not read, and filters accumulate across calls.
            if (request != null)
            {
                if (request.Filters != null && request.Filters.Any())
                {
                     // Kendo's ExpressionBuilder turns the descriptor tree into one predicate over
                     // TBase.
                     this.filterValues.Add(ExpressionBuilder.Expression<TBase>(request.Filters));
                }

                // A page size of 0 becomes 10, and the 1-based page becomes a 0-based index. For
                // example, Page 3 with PageSize 20 gives PageIndex 2, which later means Skip 40
                // and Take 20.
                this.PageSize = request.PageSize == 0 ? 10 : request.PageSize;
                this.PageIndex = request.Page - 1;
            }
        }

        /// <summary>
        /// Records the key selector without checking its parameter type, so it must take a TBase,
        /// since ApplySort applies it to the TBase query.
        /// </summary>
        public IServerBackedCollection<T> Sort(LambdaExpression propertyExpression, bool isDescending)
        {
            this.evaluated = null;
            this.sortProperties.Add(new KeyValuePair<LambdaExpression, bool>(propertyExpression, isDescending));

            return this;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> Sort<TProperty>(Expression<Func<T, TProperty>> propertyExpression, bool isDescending = false)
        {
            // Passes T as the entity type, so the sort is recorded only when T and TBase are the
            // same type.
            return this.Sort<T, TProperty>(propertyExpression, isDescending);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> Sort<TEntity, TProperty>(Expression<Func<TEntity, TProperty>> propertyExpression, bool isDescending)
        {
            this.evaluated = null;

            // A different entity type is ignored without error, although the cache has already
            // been cleared.
            if (typeof(TEntity) == typeof(TBase))
            {
                return this.Sort((LambdaExpression)propertyExpression, isDescending);
            }

            return this;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> Filter(Expression<Func<T, bool>> filterExpression)
        {
            // Passes T as the entity type, so the filter is recorded only when T and TBase are the
            // same type.
            return this.Filter<T>(filterExpression);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> Filter<TEntity>(Expression<Func<TEntity, bool>> filterExpression)
        {
            this.evaluated = null;

            if (typeof(TEntity) == typeof(TBase))
            {
                // Rebuilding the lambda from the original body and parameters only retypes the
                // delegate. This is valid because TEntity has just been checked to be TBase.
                this.filterValues.Add(
                   Expression.Lambda<Func<TBase, bool>>(
                       filterExpression.Body,
                       filterExpression.Parameters));

            }

            return this;
        }
        
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> Expand(Expression<Func<T,object>> propertyExpression)
        {
            // Passes T as the entity type, so the expansion is recorded only when T is TBase.
            return this.Expand<T>(propertyExpression);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> Expand<TEntity>(Expression<Func<TEntity, object>> propertyExpression)
        {
            this.evaluated = null;

            if (typeof(TEntity) == typeof(TBase))
            {
                // Recorded expansions only take effect when the underlying query is a
                // RepositoryServiceQuery.
                this.expansions.Add(propertyExpression);
            }

            return this;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<TNew> Project<TNew>(Func<T,TNew> projectFunction)
        {
            // The new collection shares the query, and its selector runs this collection's
            // selector and then projectFunction. Sorts, filters and expansions are copied into new
            // lists, so later changes to either collection do not affect the other. Paging,
            // TotalCount and cached results are not copied, so the new collection starts unpaged
            // on page 0.
            var newCollection = new ServerBackedCollection<TNew, TBase>();
            newCollection.query = this.query;
            newCollection.selector = tBase => projectFunction(this.selector(tBase));
            newCollection.sortProperties.AddRange(this.sortProperties);
            newCollection.filterValues.AddRange(this.filterValues);
            newCollection.expansions.AddRange(this.expansions);
            return newCollection;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IServerBackedCollection<T> RemoveFilter<TEntity>(Expression<Func<TEntity, bool>> filterExpression)
        {
            this.evaluated = null;

            // The == operator compares Body and Parameters by reference, so only a filter built
            // from that same expression instance is removed. An identical-looking lambda written
            // again does not match, and TEntity is not checked.
            this.filterValues
                .Where(e => e.Body == filterExpression.Body && e.Parameters == filterExpression.Parameters)
                .ToList()
                .ForEach(fv => this.filterValues.Remove(fv));

            return this;
        }

        public IServerBackedCollection<T> RemoveSort(LambdaExpression propertyExpression)
        {
            this.evaluated = null;

            // Matches by reference, so only sorts recorded with this very LambdaExpression
            // instance are removed.
            var matchingSorts = this.sortProperties
                .Where(kvp => kvp.Key == propertyExpression)
                .ToList();

            foreach (var sortProperty in matchingSorts)
            {
                this.sortProperties.Remove(sortProperty);
            }

            return this;
        }

        #region Dynamic Linq

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="lambda")]
        public IServerBackedCollection<T> Filter(string predicate)
        {
            return this;
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "filterDescriptor")]
        public IServerBackedCollection<T> Filter(IList<IFilterDescriptor> filters)
        {
            foreach (var filterDescriptor in filters)
            {
            }
            return this;
        }

        public IServerBackedCollection<T> Sort(string sortExpression)
        {
            // Expects a property name and a direction, so "Name desc" gives Name, sorted
            // descending. Any second word other than exactly "asc" counts as descending, and a
            // string without a space adds no sort.
            var split = sortExpression.Split(' ');

            if (split.Length >= 2)
            {
                var propertyName = split[0];
                var isDescending = split[1] != "asc";

                // The key is built over T and recorded through the Sort overload that does not
                // check the parameter type.
                var lambda = propertyName.ToPropertyExpression<T>();
                return this.Sort(lambda, isDescending);
            }

            return this;
        }
        #endregion Dynamic Linq

        public DataSourceResult ToDataSourceResult(DataSourceRequest request)
        {
            // Unlike enumeration, this path ignores recorded sorts, PageSize and PageIndex. Kendo
            // applies the request's own paging, sorting and grouping instead. The request must not
            // be null, and its Filters are rewritten in place before Kendo reads them.
            if (request.Filters != null)
            {
                ProcessFilterDescriptors(request.Filters);
            }
            var processedQuery = this.query;

            processedQuery = this.ApplyExpansions(processedQuery);

            processedQuery = this.ApplyFilter(processedQuery);

            // Kendo runs the query here, so Data holds either TBase rows or groups of them.
            var result = processedQuery.ToDataSourceResult(request);

            // Project the TBase to an actual T
            if (typeof(TBase) != typeof(T))
            {
                // The element type distinguishes a grouped result, whose items are IGroup, from a
                // flat list of rows.
                var itemType = result.Data.AsQueryable().ElementType;

                if(typeof(IGroup).IsAssignableFrom(itemType))
                {
                    result.Data.OfType<IGroup>().ToList()
                        .ForEach(g => DoGroupProjection(g));
                }
                else
                {
                    result.Data = result.Data.OfType<TBase>().Select(tBase => this.selector(tBase)).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Rewrites date filters in place and recurses into composites, so that eq and ne cover a
        /// 24-hour window starting at the filter value rather than one instant. For a value V, eq
        /// becomes V &lt;= x &lt; V + 1 day and ne becomes x &lt; V or x &gt;= V + 1 day. Other
        /// operators and non-date values are left alone.
        /// </summary>
        private static void ProcessFilterDescriptors(IList<IFilterDescriptor> filters)
        {
            if (filters == null)
            {
                return;
            }
            
            for (int i = 0; i < filters.Count; i++)
            {

                var composite = filters[i] as CompositeFilterDescriptor;

                if (composite != null)
                {
                    ProcessFilterDescriptors(composite.FilterDescriptors);
                }
                else
                {
                    var filter = filters[i] as FilterDescriptor;

                    //Addresses the issue of not returning any results when filtering for a dateTime using the 'eq' operator
                    if (filter != null && filter.Value is DateTime)
                    {
                        var filterDateTime = (DateTime)filter.Value;
                        var filterDateTimeIncrement = filterDateTime.AddDays(1);
                        // == operator, requires descriptors
                        if (filter.Operator == FilterOperator.IsEqualTo)
                        {
                            var compositeFilter = new CompositeFilterDescriptor();
                            compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.And;
                            compositeFilter.FilterDescriptors.Add(new FilterDescriptor(filter.Member, FilterOperator.IsGreaterThanOrEqualTo, filterDateTime));
                            compositeFilter.FilterDescriptors.Add(new FilterDescriptor(filter.Member, FilterOperator.IsLessThan, filterDateTimeIncrement));

                            // Inserting at i pushes the original to i + 1 before it is removed, so
                            // the composite ends up at i and the loop moves past it without
                            // revisiting it.
                            filters.Insert(i, compositeFilter);
                            filters.Remove(filter);
                        }
                        // != operator, requires descriptors
                        else if (filter.Operator == FilterOperator.IsNotEqualTo)
                        {
                            var compositeFilter = new CompositeFilterDescriptor();
                            // a value outside the day window falls on one side or the other, so OR the two conditions
                            compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.Or;
                            compositeFilter.FilterDescriptors.Add(new FilterDescriptor(filter.Member, FilterOperator.IsLessThan,       filterDateTime));
                            compositeFilter.FilterDescriptors.Add(new FilterDescriptor(filter.Member, FilterOperator.IsGreaterThanOrEqualTo, filterDateTimeIncrement));

                            filters.Insert(i, compositeFilter);
                            filters.Remove(filter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recurses down to the leaf groups and maps their TBase items through the selector. A
        /// group with subgroups has its Items replaced by the list of its already projected
        /// subgroups.
        /// </summary>
        private void DoGroupProjection(IGroup group)
        {
            if (group.HasSubgroups)
            {
                foreach (var subGroup in group.Subgroups)
                {
                    DoGroupProjection(subGroup);
                }

                group.Items = group.Subgroups.ToList();
            }
            else
            {
                group.Items = group.Items.OfType<TBase>().Select(tBase => this.selector(tBase)).ToList();
            }
        }

        private IQueryable<TBase> ApplyFilter(IQueryable<TBase> processedQuery)
        {
            // With no recorded filters, the query is returned unchanged.
            var newQuery = processedQuery;

            foreach (var filterValue in this.filterValues)
            {
                newQuery = newQuery.Where(filterValue);
            }

            return newQuery;
        }

        private IQueryable<TBase> ApplySort(IQueryable<TBase> processedQuery)
        {
            // The first recorded sort becomes OrderBy or OrderByDescending and later ones become
            // ThenBy or ThenByDescending, so earlier sorts take precedence.
            var isFirst = true;

            var newQuery = processedQuery;

            foreach (var sortDescriptor in this.sortProperties)
            {
                var propertyExpression = sortDescriptor.Key;
                var isDescending = sortDescriptor.Value;

                if (isFirst)
                {
                    newQuery = isDescending
                            ? newQuery.OrderByDescending(propertyExpression)
                            : newQuery.OrderBy(propertyExpression);
                    isFirst = false;
                }
                else
                {
                    // If the query is not an IOrderedQueryable of TBase, this later sort is
                    // skipped.
                    var orderedQuery = newQuery as IOrderedQueryable<TBase>;

                    if (orderedQuery != null)
                    {
                        newQuery = isDescending
                                ? orderedQuery.ThenByDescending(propertyExpression)
                                : orderedQuery.ThenBy(propertyExpression);
                    }
                }
            }

            return newQuery;
        }

        private IQueryable<TBase> ApplyExpansions(IQueryable<TBase> processedQuery)
        {
            // Any query other than the repository's own query type is returned unchanged, and the
            // recorded expansions are then ignored.
            var expandableQuery = processedQuery as RepositoryServiceQuery<TBase>;

            if (expandableQuery != null)
            {
                foreach (var lambda in this.expansions)
                {
                    // The cast holds because Expand only records expressions whose entity type is
                    // TBase.
                    expandableQuery = expandableQuery.Expand((Expression<Func<TBase, object>>)lambda);
                }

                return expandableQuery;
            }

            return processedQuery;
        }

        private IQueryable<TBase> ApplyPaging(IQueryable<TBase> processedQuery)
        {
            // Int32.MaxValue, the default, means unpaged. Otherwise PageIndex 2 with PageSize 10
            // skips 20 rows and takes 10.
            if (this.PageSize == Int32.MaxValue)
            {
                return processedQuery;
            }

            return processedQuery.Skip(this.PageIndex * this.PageSize).Take(this.PageSize);
        }

        public T FirstOrDefault()
        {
            // Builds or reuses the whole current page and returns its first item, or the default
            // of T when the page is empty.
            return this.ToEnumerable().FirstOrDefault();
        }

        public IEnumerable<T> ToEnumerable()
        {
            // Cast drives the non-generic GetEnumerator, so this shares its cache and its page.
            return this.Cast<T>();
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<T> ToList()
        {
            return this.ToEnumerable().ToList();
        }
    }
}
