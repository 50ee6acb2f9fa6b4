// Stand-in for Kendo UI for ASP.NET MVC (Kendo.Mvc): the [DataSourceRequest] binder that reads a grid's
// request (page, pageSize, sort "Name-asc~Date-desc", group, filter "Name~eq~'a'~and~(Size~gt~5~or~Size~lt~1)"),
// and the results that carry the model state's errors back to the grid.
namespace Kendo.Mvc.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Web.Mvc;

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class DataSourceRequestAttribute : CustomModelBinderAttribute
    {
        public override IModelBinder GetBinder()
        {
            return new DataSourceRequestModelBinder();
        }
    }

    public class DataSourceRequestModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            Func<string, string> value = key =>
            {
                var result = bindingContext.ValueProvider.GetValue(key);
                return result == null ? null : result.AttemptedValue;
            };
            var request = new DataSourceRequest();
            int number;
            if (int.TryParse(value("page"), out number))
            {
                request.Page = number;
            }
            if (int.TryParse(value("pageSize"), out number))
            {
                request.PageSize = number;
            }
            request.Sorts = ParseSorts<SortDescriptor>(value("sort"));
            request.Groups = ParseSorts<GroupDescriptor>(value("group"));
            // Unlike Kendo's binder, which also reads the "aggregate" value into the request's
            // aggregates, this one reads no aggregates, and the stub request has nowhere to hold
            // them.
            var filter = value("filter");
            if (!string.IsNullOrEmpty(filter))
            {
                request.Filters.Add(new FilterParser(filter).Parse());
            }
            return request;
        }

        private static IList<T> ParseSorts<T>(string text) where T : SortDescriptor, new()
        {
            return (text ?? string.Empty).Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries).Select(part =>
            {
                var dash = part.LastIndexOf('-');
                return new T
                {
                    Member = dash < 0 ? part : part.Substring(0, dash),
                    SortDirection = dash >= 0 && part.Substring(dash + 1) == "desc" ? ListSortDirection.Descending : ListSortDirection.Ascending,
                };
            }).ToList();
        }
    }

    /// <summary>
    /// Reads the filter text: or-terms of and-terms of "member~operator~value" or a parenthesised filter.
    /// </summary>
    internal class FilterParser
    {
        private static readonly Dictionary<string, FilterOperator> Operators = new Dictionary<string, FilterOperator>(StringComparer.OrdinalIgnoreCase)
        {
            { "eq", FilterOperator.IsEqualTo }, { "neq", FilterOperator.IsNotEqualTo }, { "lt", FilterOperator.IsLessThan },
            { "lte", FilterOperator.IsLessThanOrEqualTo }, { "gt", FilterOperator.IsGreaterThan }, { "gte", FilterOperator.IsGreaterThanOrEqualTo },
            { "startswith", FilterOperator.StartsWith }, { "endswith", FilterOperator.EndsWith }, { "contains", FilterOperator.Contains },
            { "doesnotcontain", FilterOperator.DoesNotContain }, { "isnull", FilterOperator.IsNull }, { "isnotnull", FilterOperator.IsNotNull },
        };

        private readonly List<object> tokens = new List<object>();
        private int position;

        public FilterParser(string text)
        {
            for (int i = 0; i < text.Length;)
            {
                var c = text[i];
                if (c == '~')
                {
                    i++;
                }
                else if (c == '(' || c == ')')
                {
                    tokens.Add(c);
                    i++;
                }
                else if (c == '\'' || text.IndexOf("datetime'", i, StringComparison.Ordinal) == i)
                {
                    var isDate = c != '\'';
                    i += isDate ? 9 : 1;
                    var value = new StringBuilder();
                    while (i < text.Length && !(text[i] == '\'' && (i + 1 == text.Length || text[i + 1] != '\'')))
                    {
                        value.Append(text[i]);
                        i += text[i] == '\'' ? 2 : 1;
                    }
                    i++;
                    tokens.Add(isDate ? (object)ParseDate(value.ToString()) : value.ToString());
                }
                else
                {
                    var start = i;
                    while (i < text.Length && text[i] != '~' && text[i] != ')')
                    {
                        i++;
                    }
                    tokens.Add(new Word(text.Substring(start, i - start)));
                }
            }
        }

        public IFilterDescriptor Parse()
        {
            return this.Combine(FilterCompositionLogicalOperator.Or, () => this.Combine(FilterCompositionLogicalOperator.And, this.Primary));
        }

        private IFilterDescriptor Combine(FilterCompositionLogicalOperator logicalOperator, Func<IFilterDescriptor> next)
        {
            var first = next();
            var composite = new CompositeFilterDescriptor { LogicalOperator = logicalOperator };
            composite.FilterDescriptors.Add(first);
            var keyword = logicalOperator == FilterCompositionLogicalOperator.And ? "and" : "or";
            while (position < tokens.Count && tokens[position] is Word && ((Word)tokens[position]).Text == keyword)
            {
                position++;
                composite.FilterDescriptors.Add(next());
            }
            return composite.FilterDescriptors.Count == 1 ? first : composite;
        }

        private IFilterDescriptor Primary()
        {
            if (tokens[position] is char && (char)tokens[position] == '(')
            {
                position++;
                var inner = this.Parse();
                position++;
                return inner;
            }

            var member = ((Word)tokens[position++]).Text;
            var filterOperator = Operators[((Word)tokens[position++]).Text];
            object value = null;
            if (filterOperator != FilterOperator.IsNull && filterOperator != FilterOperator.IsNotNull)
            {
                var token = tokens[position++];
                value = token is Word ? ((Word)token).Value() : token;
            }
            return new FilterDescriptor(member, filterOperator, value);
        }

        private static DateTime ParseDate(string text)
        {
            // Kendo writes times with dashes: 2020-03-04T13-30-00.
            return DateTime.ParseExact(text, new[] { "yyyy-MM-ddTHH-mm-ss", "yyyy-MM-ddTHH-mm-ss.fff", "yyyy-MM-ddTHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        private class Word
        {
            public Word(string text)
            {
                this.Text = text;
            }

            public string Text { get; private set; }

            public object Value()
            {
                bool flag;
                decimal number;
                if (bool.TryParse(this.Text, out flag))
                {
                    return flag;
                }
                if (this.Text == "null")
                {
                    return null;
                }
                return decimal.TryParse(this.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? (object)number : this.Text;
            }
        }
    }
}

namespace Kendo.Mvc.Extensions
{
    using System.Collections;
    using System.Linq;
    using System.Web.Mvc;
    using Kendo.Mvc.UI;

    public static class ModelStateExtensions
    {
        public static DataSourceResult ToDataSourceResult(this ModelStateDictionary modelState)
        {
            return new DataSourceResult { Errors = modelState.SerializeErrors() };
        }

        /// <summary>
        /// The errors by field, as the grid reads them: { "Name": { errors: ["..."] } }; null when there are none.
        /// </summary>
        public static object SerializeErrors(this ModelStateDictionary modelState)
        {
            var errors = modelState.Where(entry => entry.Value.Errors.Any()).ToDictionary(
                entry => entry.Key,
                entry => (object)new { errors = entry.Value.Errors.Select(e => e.ErrorMessage).ToArray() });
            return errors.Any() ? errors : null;
        }
    }

    public static partial class QueryableExtensions
    {
        public static DataSourceResult ToDataSourceResult(this IEnumerable enumerable, DataSourceRequest request, ModelStateDictionary modelState)
        {
            var result = enumerable.ToDataSourceResult(request);
            result.Errors = modelState.SerializeErrors();
            return result;
        }
    }
}
