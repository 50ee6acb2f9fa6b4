namespace WellaNor.Cdk.Tooling
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using WellaNor.Common.Utils;

	/// <summary>
	/// Writes rows as a text table on the console: a header line, a dashed line under it, then one
	/// line per row; each column is as wide as its widest value or its header.
	/// </summary>
	/// <typeparam name="T">The row type.</typeparam>
	public class Table<T>
	{
		private const string ColumnSeparator = "  ";

		public Table()
		{
			Columns = new List<Column<T>>();
		}

		public IList<Column<T>> Columns { get; private set; }

		public void Draw(IEnumerable<T> rows)
		{
			if (rows == null)
			{
				throw new ArgumentNullException("rows");
			}

			var cells = rows.Select(row => Columns.Select(column => column.GetData(row) ?? string.Empty).ToArray()).ToList();
			var widths = Columns.Select((column, index) => cells.Select(line => line[index].Length).Concat(new[] { column.Header.Length }).Max()).ToArray();

			WriteLine(Columns.Select(column => column.Header).ToArray(), widths);
			WriteLine(widths.Select(width => new string('-', width)).ToArray(), widths);
			foreach (var line in cells)
			{
				WriteLine(line, widths);
			}
		}

		private static void WriteLine(string[] values, int[] widths)
		{
			Console.WriteLine(string.Join(ColumnSeparator, values.Select((value, index) => value.PadRight(widths[index]))).TrimEnd());
		}
	}
}
