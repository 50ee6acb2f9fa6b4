/*
 * Entry point that chooses between a console mode and the graphical configuration wizard,
 * depending on whether any command-line arguments are present. It first runs shared setup on
 * SelfServiceMainForm: it searches installed features, then initializes common data and logging.
 * With arguments, it parses them into SelfServiceCommandLineInfo and tests the options in a fixed
 * order: parse failure, Help, Property, Feature, the S and R conflict, S, and then R. Every
 * console branch releases the console handles before it returns its exit code.
 */
namespace SelfServiceConfig
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using WellaNor.Setup.Logger;
    using WellaNor.Setup.Helper;
    using SelfServiceConfig.CommandLine;
    using WellaNor.Setup.Base.CommandLine;
    using WellaNor.Setup.Wizard;
    using System.Data.SqlClient;

    /// <summary>
    /// Main Self Service Web Portal application.
    /// </summary>
    static class SelfServiceMainApplication
    {
        /// <summary>
        /// Main entry point of Self Service Web Portal configuration application.
        /// </summary>
        /// <param name="args">The list of command line arguments.</param>
        /// <returns>Zero if configuration is successful. 1 if failed otherwise.</returns>
        [STAThread]
        static int Main(string[] args)
        {
            //Update the install features and properties.
            SelfServiceMainForm.SearchInstalledFeatures();
            SelfServiceMainForm.InitializeCommonData();
            SelfServiceMainForm.InitializeLogging();

            if (args.Length > 0)
            {
                // Console handles are set up before parsing so that parse errors and help text
                // have somewhere to print.
                CommandLineConsoleSetup.InitConsoleHandles();

                string parseOptionError;
                SelfServiceCommandLineInfo commandLineInfo = new SelfServiceCommandLineInfo();
                // A parse failure prints the error message and the help text, then returns 1.
                if (false == CommandLineHandler.TryParseOptions(args, commandLineInfo, out parseOptionError))
                {
                    Console.WriteLine(parseOptionError);
                    commandLineInfo.DisplayHelp();
                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return 1;
                }

                // Help is checked before the Property and Feature listings, so help wins when
                // several of these options are given together.
                if (true == commandLineInfo.Help)
                {
                    commandLineInfo.DisplayHelp();
                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return 0;
                }

                // Property and Feature only print lists taken from
                // SelfServiceConfigurationProperties, one item per line, and return 0 without
                // configuring anything.
                if (true == commandLineInfo.Property)
                {
                    List<string> installPropertyStringList = SelfServiceConfigurationProperties.GetInstallPropertyStringList();

                    foreach (string installProperty in installPropertyStringList)
                    {
                        Console.WriteLine(installProperty);
                    }

                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return 0;
                }

                if (true == commandLineInfo.Feature)
                {
                    List<string> installFeatureStringList = SelfServiceConfigurationProperties.GetInstallFeatureStringList();

                    foreach (string installFeature in installFeatureStringList)
                    {
                        Console.WriteLine(installFeature);
                    }

                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return 0;
                }

                // Silent configuration and removal cannot run together, so setting both prints
                // help and returns 1.
                if (commandLineInfo.S == true && commandLineInfo.R == true)
                {
                    commandLineInfo.DisplayHelp();
                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return 1;
                }

                if (true == commandLineInfo.S)
                {
                    string propertyFilePath = string.Empty;
                    // With no P value, the property file name comes from the
                    // SelfServiceConfigPropertyFile app setting and is resolved against the
                    // executing assembly's folder. For example, bin folder C:\App and setting
                    // props.txt give C:\App\props.txt.
                    if (string.IsNullOrEmpty(commandLineInfo.P))
                    {
                        string applicationBinDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        string configurationFileName = ConfigurationManager.AppSettings["SelfServiceConfigPropertyFile"];
                        propertyFilePath = Path.Combine(applicationBinDirectory, configurationFileName);
                    }
                    else
                    {
                        propertyFilePath = commandLineInfo.P;
                    }

                    // The exit code is whatever console-mode configuration returns.
                    int ret = SelfServiceMainForm.ConfigureSelfServiceInConsoleMode(propertyFilePath);

                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return ret;
                }

                if (true == commandLineInfo.R)
                {
                    // Removal has no default file, so a missing F prints help and returns 1.
                    if (String.IsNullOrEmpty(commandLineInfo.F))
                    {
                        commandLineInfo.DisplayHelp();
                        CommandLineConsoleSetup.ReleaseConsoleHandles();
                        return 1;
                    }

                    int ret = SelfServiceMainForm.RemoveSelfServiceSettingsInConsoleMode(commandLineInfo.F);
                    // A nonzero removal result also shows help, but that result is still passed
                    // back as the exit code.
                    if (0 != ret)
                    {
                        commandLineInfo.DisplayHelp();
                    }

                    CommandLineConsoleSetup.ReleaseConsoleHandles();
                    return ret;
                }
            }
            else
            {
                //Start Self Service configuration wizard tool.
                Application.EnableVisualStyles();
                // This must run before any window is created, and Run blocks until the wizard form
                // closes.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new SelfServiceMainForm());
            }

            // Reached after the wizard closes, or when the arguments parse but select none of the
            // branches above.
            return 0;
        }
    }
}
