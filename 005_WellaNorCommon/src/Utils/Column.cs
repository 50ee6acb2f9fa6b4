using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Defines a column of data for use with formatting data as tabular text.
    /// </summary>
    /// <typeparam name="T">The type of the values of this column</typeparam>
    public class Column<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Column{T}"/> class.
        /// </summary>
        /// <param name="header">The header text to display above the values in this column.</param>
        /// <param name="dataSelector">A lambda expression describing how to select the value of this column from the row data.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Column(string header, Expression<Func<T, string>> dataSelector)
        {
            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            if (dataSelector == null)
            {
                throw new ArgumentNullException("dataSelector");
            }

            Header = header;
            // The expression is compiled once here, and later reads call the delegate.
            GetData = dataSelector.Compile();
        }

        /// <summary>
        /// Gets the header text to display above the values in this column.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Gets a delegate that selects the text data for this column from an object of type <typeparamref name="T"/>.
        /// </summary>
        /// <remarks>
        /// Since <see cref="TableFormatter{T}"/> doesn't have access to lambda expressions, but Linq does,
        /// this column allows the user to define it as an expression for client usability, but provides a
        /// delegate for <see cref="TableFormatter{T}"/> to use in calculation and rendering.
        /// </remarks>
        public Func<T, string> GetData { get; private set; }

        /// <summary>
        /// Gets the maximum width of any data in this column, or the width of the header if it is longer.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Initializes internal state that requires awareness of all of the rows
        /// </summary>
        /// <param name="values">The values that will be rendered in the column</param>
        internal void Initialize(IEnumerable<T> values)
        {
            // For an empty set of rows, the width is the header length alone.
            if (values.Any())
            {
                IQueryable<T> allData = values.AsQueryable();

                // Generate an expression that maps the type of this column to an int, specifically the width (length)
                // of the value of this column
                ParameterExpression datum = Expression.Parameter(typeof(T), "data");
                // The generated lambda is x => this.GetData(x).Length. A row whose selector
                // returns null throws here.
                Expression<Func<T, int>> getLengthLambda = Expression.Lambda<Func<T, int>>(
                    Expression.Property(
                        Expression.Invoke(
                            Expression.Property(Expression.Constant(this, typeof(Column<T>)), "GetData"),
                            datum),
                        "Length"),
                    datum);

                // Initialize the Width
                Width = Math.Max(allData.Max(getLengthLambda), Header.Length);
            }
            else
            {
                Width = Header.Length;
            }
        }
    }
}
