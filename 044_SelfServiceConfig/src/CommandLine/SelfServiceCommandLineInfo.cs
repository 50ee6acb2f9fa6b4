/*
 * Prints the tool's command-line help to the console by overriding the base class's DisplayHelp.
 * Every line is a localized string looked up by key in the SelfServiceConfigResource resource
 * manager, so changing the wording means editing resources rather than code.
 */
using System;
using System.Text;
using System.Globalization;

namespace SelfServiceConfig.CommandLine
{
    /// <summary>
    /// This class extends the CommandLineInfo base class for all the supported options.
    /// </summary>
    public partial class SelfServiceCommandLineInfo : WellaNor.Setup.Base.CommandLine.CommandLineInfo
    {
        public override void DisplayHelp()
        {
            // Writing Environment.NewLine through WriteLine emits two line breaks, so each call
            // leaves two empty lines between entries.
            Console.WriteLine(Environment.NewLine);
            // If a key is missing, GetString returns null and string.Format prints an empty slot,
            // so only the leading tabs appear.
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerConfigurationToolCopyRightText")));
            Console.WriteLine(Environment.NewLine);
            // Tab counts set visual nesting: section headers use two or three tabs, while option
            // descriptions use one.
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerOptionHeader")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t\t\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerRequiredOptionHeader")));
            Console.WriteLine(Environment.NewLine);
            // The silent option is the only entry listed under the required header.
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerSilentOption")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t\t\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerOptionalOptionHeader")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerPropertyOption")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerOptionalOptionNoteText")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerConfigurationSample")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerOtherOptionHeader")));
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerShowFeatureOption")));
            Console.WriteLine(Environment.NewLine);
            // The show-property description is the last line, with no trailing blank lines.
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "\t{0}", SelfServiceConfigResource.ResourceManager.GetString("CommandLineHandlerShowPropertyOption")));
        }
    }

}
