namespace WellaNor.Setup.Base.CommandLine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// This class can be used for simple command-line parsing...
    /// </summary>
    public static class CommandLineHandler
    {
        /// <summary>
        /// Attempts to initialize the command-line
        /// </summary>
        /// <param name="args">The arguments to parse</param>
        /// <param name="commandLine">A CommandLineInfo object that contains
        /// all properties that are to be used for assignment.</param>
        /// <param name="errorMessage">The error message that is filled in if
        /// problem is encountered.</param>
        /// <returns>True if the command-line was initialized, false otherwise.</returns>
        public static bool TryParseOptions(
            string[] args,
            object commandLine,
            out string errorMessage)
        {
            // Starts false so that an empty argument list reports failure.
            Boolean returnValue = false;
            errorMessage = null;
            PropertyInfo property = null;

            // Arguments not starting with '/' are skipped without error, so "/s extra" parses as
            // just /s.
            foreach (string arg in args)
            {
                // is the argument an option?
                if (!String.IsNullOrEmpty(arg) && arg[0] == '/')
                {
                    // The name is matched ignoring case, so "/HELP" and "/help" both set Help; a
                    // bare "/" looks up an empty name and is reported as unsupported.
                    string optionName;

                    // split into option name value pair
                    string[] parts = arg.Split(new char[] { ':' }, 2);

                    // remove the leading '/' from the option name
                    optionName = parts[0].Remove(0, 1);

                    // does member exist?
                    property = commandLine.GetType()
                        .GetProperty(
                            optionName,
                            BindingFlags.IgnoreCase |
                            BindingFlags.Instance |
                            BindingFlags.Public);

                    // member exists, fill it in with the supplied value
                    if (property != null)
                    {
                        // bool options don't require a value. The user just
                        // needs to supply the option name on the command-line.
                        // test to see if the data type is a bool, we have to
                        // assign the value to the object.
                        if (property.PropertyType == typeof(Boolean))
                        {
                            // A bool option is set to true even when a value is given, so
                            // "/s:false" still turns silent mode on.
                            property.SetValue(commandLine, true, null);
                            returnValue = errorMessage == null;
                        }
                        // test to see if the data type is a string, we have
                        // to assign the value to the object.
                        else if (property.PropertyType == typeof(String))
                        {
                            // if we split the string into a name value pair and
                            // there is no value then produce an error message
                            // and return false
                            if (parts.Length < 2 ||
                                (parts.Length == 2 && String.IsNullOrEmpty(parts[1])))
                            {
                                returnValue = false;
                                errorMessage = String.Format(
                                    CultureInfo.CurrentCulture,
                                    "Error: Option '{0}' requires a value.",
                                    optionName);
                            }
                            else
                            {
                                // Splitting on the first ':' only keeps later colons in the value,
                                // so "/p:C:\a.txt" stores "C:\a.txt".
                                property.SetValue(commandLine, parts[1], null);
                                returnValue = errorMessage == null;
                            }
                        }
                        else
                        {
                            // Only bool and string properties can be filled; any other public
                            // property type is reported here.
                            returnValue = false;
                            errorMessage = String.Format(
                                CultureInfo.CurrentCulture,
                                "Error: Data type '{0}' on '{1}' is not supported", 
                                property.PropertyType,
                                commandLine.GetType());
                        }
                    }
                    else
                    {
                        returnValue = false;
                        errorMessage = String.Format(
                                CultureInfo.CurrentCulture,
                                "Error: Option '{0}' is not supported.",
                                optionName);
                    }
                }
            }

            // The result stays false once any option fails, even if later options are valid, and
            // an earlier error message is kept or overwritten by later failures. With no
            // arguments, or none starting with '/', this
            // returns false with a null message.
            return returnValue;
        }
    }
}
