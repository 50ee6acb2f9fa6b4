// Stand-in for WPF's PresentationFramework, which Mono lacks: the interfaces that compiled XAML designers and
// value converters implement, so that 003's Assembly-Install can list an activity assembly's types. Nothing
// here draws (WPF does not run under Mono).
using System.Globalization;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Data
{
    /// <summary>Converts a bound value.</summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace System.Windows.Markup
{
    /// <summary>Connects the event setters of styles in compiled XAML.</summary>
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
