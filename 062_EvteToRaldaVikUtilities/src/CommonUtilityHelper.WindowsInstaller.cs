namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using WindowsInstaller;

    /// <summary>
    /// Reads Windows Installer packages through the installer's automation objects.
    /// </summary>
    public static partial class CommonUtilityHelper
    {
        /// <summary>
        /// Gets a value from the Property table of a Windows Installer package.
        /// </summary>
        /// <param name="filePath">The path to the .msi file.</param>
        /// <param name="propertyName">The property name, e.g. ProductVersion.</param>
        /// <returns>The property value, or null when the package does not define it.</returns>
        public static string GetWindowsInstallerPropertyValue(string filePath, string propertyName)
        {
            // Throws when the Windows Installer automation server is not registered.
            Type installerType = Type.GetTypeFromProgID(Constants.WindowsInstallerTypeName, true);
            object installer = Activator.CreateInstance(installerType);
            try
            {
                // Open mode 0 is msiOpenDatabaseModeReadOnly.
                var database = (Database)installerType.InvokeMember("OpenDatabase", BindingFlags.InvokeMethod, null, installer, new object[] { filePath, 0 });
                View view = database.OpenView(Constants.WindowsInstallerPropertyQuery.FormatString(propertyName));
                try
                {
                    view.Execute();
                    Record record = view.Fetch();

                    // The Property table has the columns Property and Value.
                    return record == null ? null : record[2];
                }
                finally
                {
                    view.Close();
                    Marshal.FinalReleaseComObject(view);
                    Marshal.FinalReleaseComObject(database);
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(installer);
            }
        }
    }
}
