using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// HTML helpers for theme stylesheets, select lists, text fallbacks, hidden list boxes, trees
    /// and client ids.
    /// </summary>
    public static class UIExtensions
    {
        public static MvcHtmlString ThemeResources(this HtmlHelper htmlHelper)
        {
            string theme = null;
            var userPreferencesService = DependencyResolver.Current.GetService<IUserPreferencesService>();
            // Without a registered preferences service or a theme, the method returns null and no
            // links are written.
            if (null != userPreferencesService)
            {
                theme = userPreferencesService.Theme;
            }
            
            if ((null != htmlHelper) && !string.IsNullOrEmpty(theme))
            {
                // Build the absolute path to the css we will be inspecting
                var httpContext = htmlHelper.ViewContext.HttpContext;
                string cssPath = UrlHelper.GenerateContentUrl("~/App_Themes/", httpContext);
                cssPath = cssPath + theme + "/";
                var themeDirectory = new System.IO.DirectoryInfo(httpContext.Server.MapPath(cssPath));
                if (null != themeDirectory)
                {
                    // Only top-level .css files in the theme folder are linked, in the order
                    // GetFiles returns them; a missing folder throws here.
                    var themeFilesFound = themeDirectory.GetFiles("*.css", System.IO.SearchOption.TopDirectoryOnly);
                    var links = new StringBuilder();
                    foreach (var themeFile in themeFilesFound)
                    {
                        var tagBuilder = new TagBuilder("link");
                        // In Debug the query value changes on every request so browsers never
                        // reuse a cached stylesheet; otherwise it stays fixed so they can.
                        string path = cssPath + themeFile.Name +
                                      ((AppSettings.EnvironmentConfiguration == "Debug")
                                           ? "?v=" + DateTime.Now.Ticks
                                           : "?v=5.1");
                        tagBuilder.MergeAttribute("type", "text/css");
                        tagBuilder.MergeAttribute("rel", "stylesheet");
                        tagBuilder.MergeAttribute("href", path);
                        links.AppendLine(tagBuilder.ToString(TagRenderMode.SelfClosing));
                    }

                    return MvcHtmlString.Create(links.ToString());
                }
            }

            return null;
        }

        /// <summary>
        /// Converts an IEnumerable into an IEnumerable that can be used as SelectListItem
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<SelectListItem> ToSelectListItems<T>(
            this IEnumerable<T> items,
            Expression<Func<T, string>> textPropertyExpression,
            Expression<Func<T, string>> valuePropertyExpression)
        {
            return ToSelectListItems(items, textPropertyExpression, valuePropertyExpression, false);
        }
        
        /// <summary>
        /// Converts an IEnumerable into an IEnumerable that can be used as SelectListItem
        /// </summary>
        /// <param name="hasEmptyItem">Add an empty item to the select list</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<SelectListItem> ToSelectListItems<T>(
            this IEnumerable<T> items,
            Expression<Func<T, string>> textPropertyExpression,
            Expression<Func<T, string>> valuePropertyExpression,
            bool hasEmptyItem)
        {
            return ToSelectListItems(items, textPropertyExpression, valuePropertyExpression, hasEmptyItem, null);
        }
        
        /// <summary>
        /// Converts an IEnumerable into an IEnumerable that can be used as SelectListItem
        /// </summary>
        /// <param name="hasEmptyItem">Add an empty item to the select list</param>
        /// <param name="selectedValue">Value of the selected item</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<SelectListItem> ToSelectListItems<T>(
            this IEnumerable<T> items,
            Expression<Func<T, string>> textPropertyExpression,
            Expression<Func<T, string>> valuePropertyExpression,
            bool hasEmptyItem,
            string selectedValue)
        {
            // Both expressions are compiled on every call.
            var textPropertyFunc = textPropertyExpression.Compile();
            var valuePropertyFunc = valuePropertyExpression.Compile();

            // Selected is set by exact, case-sensitive comparison with each value; a null items
            // sequence gives an empty list.
            var selectItems = null != items ? items.Select(p =>
            {
                string text = textPropertyFunc(p);
                string value = valuePropertyFunc(p);
                return new SelectListItem
                       {
                           Text = text,
                           Value = value,
                           Selected = (selectedValue == value)
                       };
            }).ToList() : new List<SelectListItem>();
            
            if (hasEmptyItem)
            {
                // The blank entry goes first and is never marked selected.
                selectItems.Insert(0, new SelectListItem {Text = string.Empty, Value = string.Empty});
            }

            return selectItems;
        }

        /// <summary>
        /// This method will grab the value of the property, and then if the property's value is empty, it will return the defaultString.
        /// If the property's value is not empty, it will return that value in a MvcHtmlString. This method is useful for viewing descriptions
        /// in the portal.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static MvcHtmlString TextOrDefaultFor<TModel, TProperty>(
            this HtmlHelper<TModel> htmlHelper,
            Expression<Func<TModel, TProperty>> propertyExpression, string defaultString)
        {
            // Determine the property name
            var metadata = ModelMetadata.FromLambdaExpression(propertyExpression, htmlHelper.ViewData);
            var propertyValue = metadata.Model;

            string text = propertyValue != null ? Convert.ToString(propertyValue, CultureInfo.CurrentCulture) : null;
            // Only the property text is encoded; defaultString is written as raw HTML, so it must
            // already be markup-safe.
            string resultText = string.IsNullOrEmpty(text) ? defaultString : htmlHelper.Encode(text);
            
            return new MvcHtmlString(resultText);
        }

        /// <summary>
        /// This method will grab the value of the property, and then if the property's value is empty, it will return the defaultString.
        /// If the property's value is not empty, it will return the formatted string. E.g. if the value of text1 was "hello" and the format
        /// was "{0} world" then MvcHtmlString would return "hello world"
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static MvcHtmlString FormatTextOrDefaultFor<TModel, TProperty>(
            this HtmlHelper<TModel> htmlHelper,
            Expression<Func<TModel, TProperty>> propertyExpression, string format, string defaultString)
        {
            // Determine the property name
            var metadata = ModelMetadata.FromLambdaExpression(propertyExpression, htmlHelper.ViewData);
            var propertyValue = metadata.Model;

            string text = propertyValue != null ? Convert.ToString(propertyValue, CultureInfo.CurrentCulture) : null;
            string resultText;
            if (string.IsNullOrEmpty(text))
            {
                resultText = defaultString;
            }
            else
            {
                // The format string is not encoded; only the value filled into it is.
                resultText = string.Format(CultureInfo.CurrentCulture, format, htmlHelper.Encode(text));
            }
            return new MvcHtmlString(resultText);
        }

        /// <summary>
        /// This method will display a listbox for a property that operates like a select (user can only select one item) 
        /// Also creates a hidden input with the same name as the listbox so that nothing is submitted to the request.
        /// This allows placeholder requests to be editable without submitting extraneous info to the review request screen.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static MvcHtmlString ListBoxWithHiddenFor<TModel, TProperty>(
            this HtmlHelper<TModel> htmlHelper,
            Expression<Func<TModel, TProperty>> expression,
            IEnumerable<SelectListItem> selectList,
            object htmlAttributes)
        {
            var selectResult = htmlHelper.ListBoxFor(expression, selectList, htmlAttributes);

            // The hidden input has the same name as the list box and an empty value, so a form
            // post still sends that field when nothing in the list is selected.
            var hiddenResult = htmlHelper.Hidden(ExpressionHelper.GetExpressionText(expression), string.Empty);

            return new MvcHtmlString(selectResult.ToHtmlString() + hiddenResult.ToHtmlString());
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public static MvcHtmlString TreeFor<TModel, TItem>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, IEnumerable<TItem>>> rootItemsExpression,
            Expression<Func<TItem, string>> identifierExpression, Expression<Func<TItem, string>> displayExpression, Expression<Func<TItem, IEnumerable<TItem>>> childrenExpression,
            string nodeIdPrefix)
        {
            // Parse Expressions
            var identifierFunc = identifierExpression.Compile();
            var displayFunc = displayExpression.Compile();
            var childrenFunc = childrenExpression.Compile();
            
            // Get Root Items
            var metadata = ModelMetadata.FromLambdaExpression(rootItemsExpression, htmlHelper.ViewData);
            // A model that is not an IEnumerable of TItem is treated like null and renders an
            // empty list.
            var rootItems = metadata.Model as IEnumerable<TItem>;
            
            // Build Tree
            var stringBuilder = new StringBuilder();
            TagBuilder tagBuilder;
            tagBuilder = new TagBuilder("ul");
            // The outer ul is always written, so an empty tree is "<ul></ul>".
            stringBuilder.AppendLine(tagBuilder.ToString(TagRenderMode.StartTag));
            if (rootItems != null)
            {
                foreach (var item in rootItems)
                {
                    AppendTreeNode(stringBuilder, item, identifierFunc, displayFunc, childrenFunc, nodeIdPrefix);
                }
            }
            stringBuilder.AppendLine(tagBuilder.ToString(TagRenderMode.EndTag));

            return new MvcHtmlString(stringBuilder.ToString());
        }
        
        /// <summary>
        /// Gets the client id of a view model property (like ASP.NET MVC's HiddenFor, etc), so that it can be used to
        /// create custom controls within the view
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static MvcHtmlString ClientIdFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper,
            Expression<Func<TModel, TProperty>> expression)
        {
            var propertyName = ExpressionHelper.GetExpressionText(expression);
            var htmlFieldId = htmlHelper.ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldId(propertyName);
            return MvcHtmlString.Create(htmlFieldId);
        }
        
        /// <summary>
        /// Recursive, so the depth of the data sets the stack depth; a cycle in the children never
        /// ends.
        /// </summary>
        private static void AppendTreeNode<TItem>(StringBuilder stringBuilder, TItem item, Func<TItem, string> identifierFunc, Func<TItem, string> displayFunc, Func<TItem, IEnumerable<TItem>> childrenFunc, string nodeIdPrefix)
        {
            TagBuilder tagBuilder;

            // Start li with node-id attribute
            tagBuilder = new TagBuilder("li");
            var identifier = identifierFunc(item);
            tagBuilder.MergeAttribute("node-id", identifier);
            // Element ids are prefix_identifier; identifiers must be unique across the whole tree
            // for the ids to be unique.
            tagBuilder.MergeAttribute("id", string.Format(CultureInfo.CurrentCulture, "{0}_{1}", nodeIdPrefix, identifier));
            stringBuilder.AppendLine(tagBuilder.ToString(TagRenderMode.StartTag));
            
            // Content of li item
            tagBuilder = new TagBuilder("a");
            // SetInnerText encodes the display text.
            tagBuilder.SetInnerText(displayFunc(item));
            stringBuilder.AppendLine(tagBuilder.ToString(TagRenderMode.Normal));

            // Children
            var childItems = childrenFunc(item);
            // Leaf nodes get no nested ul at all rather than an empty one.
            if ((childItems != null) && childItems.Any())
            {
                // Start ul
                tagBuilder = new TagBuilder("ul");
                stringBuilder.AppendLine(tagBuilder.ToString(TagRenderMode.StartTag));

                foreach (var childItem in childItems)
                {
                    AppendTreeNode(stringBuilder, childItem, identifierFunc, displayFunc, childrenFunc, nodeIdPrefix);
                }

                // End ul
                stringBuilder.AppendLine(tagBuilder.ToString(TagRenderMode.EndTag));
            }
        }
    }
}
