/*
 * Maps a bound boolean to bold font weight when true. False, null or any non-boolean value gives
 * normal weight, and converting back is not supported.
 */
namespace WellaNor.Cdk.Tooling.Converters
{
	using System;
	using System.Windows;
	using System.Windows.Data;

	public class BooleanToBoldFontWeightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value != null)
			{
				try
				{
					// A boxed value of another type makes this cast throw, and the handler below
					// returns normal weight.
					var boolValue = (bool)value;

					return boolValue ? FontWeights.Bold : FontWeights.Normal;
				}
				catch (InvalidCastException)
				{
					return FontWeights.Normal;
				}
			}
			return FontWeights.Normal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
