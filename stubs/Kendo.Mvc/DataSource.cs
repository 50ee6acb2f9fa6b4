// Stand-in for Kendo UI for ASP.NET MVC (Kendo.Mvc): the grid's data source request and result, the
// group of a grouped result, and ToDataSourceResult, which filters, counts, sorts, pages and groups
// a query as the grid asked.
namespace Kendo.Mvc.UI
{
    using System.Collections;
    using System.Collections.Generic;

    public class DataSourceRequest
    {
        public DataSourceRequest()
        {
            this.Page = 1;
            this.Sorts = new List<SortDescriptor>();
            this.Filters = new List<IFilterDescriptor>();
            this.Groups = new List<GroupDescriptor>();
        }

        public int Page { get; set; }

        public int PageSize { get; set; }

        public IList<SortDescriptor> Sorts { get; set; }

        public IList<IFilterDescriptor> Filters { get; set; }

        public IList<GroupDescriptor> Groups { get; set; }
    }

    /// <summary>
    /// Kendo's result also carries AggregateResults; this stub has no such member, so no aggregates
    /// reach the grid.
    /// </summary>
    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }

        public int Total { get; set; }

        public object Errors { get; set; }
    }
}

namespace Kendo.Mvc.Infrastructure
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public interface IGroup
    {
        object Key { get; }

        string Member { get; }

        int ItemCount { get; }

        bool HasSubgroups { get; }

        IEnumerable Items { get; set; }

        IEnumerable<IGroup> Subgroups { get; }
    }

    public class Group : IGroup
    {
        public object Key { get; set; }

        public string Member { get; set; }

        public int ItemCount { get; set; }

        public bool HasSubgroups { get; set; }

        public IEnumerable Items { get; set; }

        public IEnumerable<IGroup> Subgroups
        {
            get { return this.HasSubgroups ? this.Items.Cast<IGroup>() : Enumerable.Empty<IGroup>(); }
        }
    }
}

namespace Kendo.Mvc.Extensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using Kendo.Mvc.Infrastructure;
    using Kendo.Mvc.UI;

    public static partial class QueryableExtensions
    {
        public static DataSourceResult ToDataSourceResult(this IEnumerable enumerable, DataSourceRequest request)
        {
            return enumerable.AsQueryable().ToDataSourceResult(request);
        }

        /// <summary>
        /// Filters the query, counts the matches, sorts (groups first), takes the requested page and
        /// groups its items.
        /// </summary>
        public static DataSourceResult ToDataSourceResult(this IQueryable queryable, DataSourceRequest request)
        {
            var itemType = queryable.ElementType;
            var query = queryable;
            if (request.Filters != null && request.Filters.Any())
            {
                query = Call(query, "Where", ExpressionBuilder.Lambda(itemType, request.Filters));
            }

            var total = query.Provider.Execute<int>(Expression.Call(typeof(Queryable), "Count", new[] { itemType }, query.Expression));

            var sorts = (request.Groups ?? new List<GroupDescriptor>()).Cast<SortDescriptor>()
                .Concat(request.Sorts ?? new List<SortDescriptor>()).ToList();
            var first = true;
            foreach (var sort in sorts)
            {
                var parameter = Expression.Parameter(itemType, "item");
                var key = Expression.Lambda(MemberPath.Access(parameter, sort.Member), parameter);
                var method = (first ? "OrderBy" : "ThenBy") + (sort.SortDirection == ListSortDirection.Descending ? "Descending" : string.Empty);
                query = query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, new[] { itemType, key.ReturnType }, query.Expression, Expression.Quote(key)));
                first = false;
            }

            if (request.PageSize > 0)
            {
                var skip = Math.Max(request.Page - 1, 0) * request.PageSize;
                if (skip > 0)
                {
                    query = Call(query, "Skip", skip);
                }

                query = Call(query, "Take", request.PageSize);
            }

            var list = new List<object>();
            foreach (var item in query) list.Add(item);
            IEnumerable data = list;
            if (request.Groups != null && request.Groups.Any())
            {
                data = GroupBy(data.Cast<object>(), itemType, request.Groups, 0);
            }

            return new DataSourceResult { Data = data, Total = total };
        }

        private static IQueryable Call(IQueryable query, string method, object argument)
        {
            var argumentExpression = argument is LambdaExpression ? (Expression)Expression.Quote((LambdaExpression)argument) : Expression.Constant(argument);
            return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, new[] { query.ElementType }, query.Expression, argumentExpression));
        }

        private static List<IGroup> GroupBy(IEnumerable<object> items, Type itemType, IList<GroupDescriptor> groups, int level)
        {
            var parameter = Expression.Parameter(typeof(object), "item");
            var key = Expression.Lambda<Func<object, object>>(
                Expression.Convert(MemberPath.Access(Expression.Convert(parameter, itemType), groups[level].Member), typeof(object)), parameter).Compile();
            var last = level == groups.Count - 1;
            return items.GroupBy(key).Select(g => (IGroup)new Group
            {
                Key = g.Key,
                Member = groups[level].Member,
                ItemCount = g.Count(),
                HasSubgroups = !last,
                Items = last ? (IEnumerable)g.ToList() : GroupBy(g, itemType, groups, level + 1),
            }).ToList();
        }
    }
}
