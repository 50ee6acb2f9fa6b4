// Stands in for DevExpress.Xpf.Core (DXWindow, DXMessageBox, DXSplashScreen, ISplashScreen) and maps the
// DevExpress XAML namespaces onto this assembly; plain WPF windows and message boxes underneath.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/ribbon", "DevExpress.Xpf.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Core
{
    /// <summary>A themed window; here a plain WPF window.</summary>
    public class DXWindow : Window
    {
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }

    /// <summary>What a splash window offers to the splash screen manager.</summary>
    public interface ISplashScreen
    {
        void Progress(double value);

        void CloseSplashScreen();

        void SetProgressState(bool isIndeterminate);
    }

    /// <summary>Shows one splash window at a time and closes it on request.</summary>
    public static class DXSplashScreen
    {
        private static Window splash;

        public static void Show<T>() where T : Window, ISplashScreen, new()
        {
            Close();
            splash = new T();
            ((ISplashScreen)splash).SetProgressState(true);
            splash.Show();
        }

        public static void Close()
        {
            var window = splash;
            splash = null;
            if (window != null)
            {
                ((ISplashScreen)window).CloseSplashScreen();
            }
        }
    }
}
