using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using DevExpress.Xpf.Core;
using WellaNor.Cdk.Tooling.Services;
using WellaNor.Cdk.Tooling.View;
using WellaNor.Common.Entity;
using WellaNor.Common.Parsing;
using Unity;

namespace WellaNor.Cdk.Tooling {
    /// <summary>
    /// Entry point. With arguments the tool runs in console mode: every available command is
    /// registered with the parser, the chosen one runs and its result is the exit code. Without
    /// arguments it opens the design center, which the licence must permit.
    /// </summary>
    internal static class Program {
        [STAThread]
        private static int Main(string[] args) {
            EntityResources.Register();
            IUnityContainer container = new UnityContainer();
            new Bootstrapper(container).ConfigureContainer(false);
            var licensingService = container.Resolve<ILicensingService>();

            if (args == null || args.Length == 0) {
                if (!licensingService.IsActionPermitted(LicensingService.DesignCenterAction)) {
                    var refusal = string.Format(CultureInfo.CurrentCulture, ApplicationResources.Licensing_FeatureNotLicensed, ApplicationResources.Licensing_DesignCenter);
                    if (licensingService.LicenseMessage != refusal)
                        Console.WriteLine(licensingService.LicenseMessage);
                    Console.WriteLine(refusal);
                    return 1;
                }

                return RunDesignCenter();
            }

            var parser = new CommandLineParser();
            parser.SubCommands.AddRange(licensingService.AvailableCommands);

            int returnCode;
            try {
                // Parse has to occur before running the command
                parser.Parse(args);
                returnCode = parser.ExecuteSubCommand();
            }
            catch (CommandParseException e) {
                parser.WriteError(e.Message);
                returnCode = 1;
            }
            catch (Exception e) {
                parser.WriteError(string.Format(CultureInfo.CurrentCulture, ApplicationResources.CommandLine_CommandFailed, e));
                returnCode = 1;
            }

            if (returnCode == 0)
                parser.WriteSuccess(ApplicationResources.CommandLine_Success);

            return returnCode;
        }

        /// <summary>
        /// Kept apart from Main so that the console mode never loads the WPF and designer assemblies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int RunDesignCenter() {
            var application = new Application();
            DXSplashScreen.Show<SplashScreenView>();

            IUnityContainer container = new UnityContainer();
            new Bootstrapper(container).ConfigureContainer(true);

            var view = container.Resolve<DesignCenterView>();
            application.MainWindow = view;
            return application.Run(view);
        }
    }
}
