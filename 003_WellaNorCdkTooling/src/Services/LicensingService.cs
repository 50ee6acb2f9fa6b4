using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using WellaNor.Cdk.Tooling.Commands;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.ManagementModel;
using Unity;

namespace WellaNor.Cdk.Tooling.Services {
    /// <summary>
    /// Licensing of the tool. The command-line commands (the development kit) are its basic
    /// functions, open at every level; the graphical design center needs the Licensed level. The
    /// licence is the LicenseKey stored in the repository's management model (the configured
    /// "repositoryAddress"), read once on first use: with no key the install is Unlicensed. A stored
    /// key is checked by the management model's own validation (its ValidateLicenseKeyRequest
    /// service operation): a key it returns is Licensed, a key it refuses LicensedInvalid.
    /// </summary>
    public class LicensingService : ILicensingService {
        /// <summary>The action of opening the graphical design center.</summary>
        public const string DesignCenterAction = "DesignCenter";

        private readonly IUnityContainer container;
        private LicensingLevel licensingLevel;
        private LicenseKey licenseKey;
        private string licenseMessage;
        private bool loaded;
        private ReadOnlyCollection<CommandLineSubCommand> availableCommands;

        public LicensingService(IUnityContainer container) {
            if (container == null)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public LicensingLevel LicensingLevel {
            get {
                Load();
                return licensingLevel;
            }
        }

        public LicenseKey LicenseKey {
            get {
                Load();
                return licenseKey;
            }
        }

        public string LicenseMessage {
            get {
                Load();
                return licenseMessage;
            }
        }

        /// <summary>
        /// Every command-line command, built through the container.
        /// </summary>
        public ReadOnlyCollection<CommandLineSubCommand> AvailableCommands {
            get {
                if (availableCommands == null) {
                    availableCommands = new ReadOnlyCollection<CommandLineSubCommand>(new List<CommandLineSubCommand> {
                        container.Resolve<DEMAddSkillsCommand>().CommandDefinition,
                        container.Resolve<DEMListCommand>().CommandDefinition,
                        container.Resolve<DEMRemoveSkillsCommand>().CommandDefinition,
                        container.Resolve<AssemblyInstallCommand>().CommandDefinition,
                        container.Resolve<AssemblyListCommand>().CommandDefinition,
                        container.Resolve<AssemblyUninstallCommand>().CommandDefinition,
                        container.Resolve<ClientGenerateCommand>().CommandDefinition,
                        container.Resolve<EventsInstallCommand>().CommandDefinition,
                        container.Resolve<EventsListCommand>().CommandDefinition,
                        container.Resolve<EventsUninstallCommand>().CommandDefinition,
                        container.Resolve<FileExportCommand>().CommandDefinition,
                        container.Resolve<FileImportCommand>().CommandDefinition,
                        container.Resolve<FileListCommand>().CommandDefinition,
                        container.Resolve<FileRemoveAllCommand>().CommandDefinition,
                        container.Resolve<FileRemoveRevCommand>().CommandDefinition,
                        container.Resolve<FileRollbackCommand>().CommandDefinition,
                        container.Resolve<FileUpdateCommand>().CommandDefinition,
                        container.Resolve<ModelConfigExportCommand>().CommandDefinition,
                        container.Resolve<ModelConfigImportCommand>().CommandDefinition,
                        container.Resolve<ModelInstallCommand>().CommandDefinition,
                        container.Resolve<ModelListCommand>().CommandDefinition,
                        container.Resolve<ModelUninstallCommand>().CommandDefinition,
                        container.Resolve<OperationCreateCommand>().CommandDefinition,
                        container.Resolve<OperationDeleteCommand>().CommandDefinition,
                        container.Resolve<OperationListCommand>().CommandDefinition,
                        container.Resolve<PackageExportCommand>().CommandDefinition,
                        container.Resolve<PackageImportCommand>().CommandDefinition,
                        container.Resolve<SchedulesInstallCommand>().CommandDefinition,
                        container.Resolve<SchedulesListCommand>().CommandDefinition,
                        container.Resolve<SchedulesUninstallCommand>().CommandDefinition,
                        container.Resolve<SkillInstallCommand>().CommandDefinition,
                        container.Resolve<SkillListCommand>().CommandDefinition,
                        container.Resolve<SkillUninstallCommand>().CommandDefinition,
                        container.Resolve<WorkflowAddSkillsCommand>().CommandDefinition,
                        container.Resolve<WorkflowInstallCommand>().CommandDefinition,
                        container.Resolve<WorkflowListCommand>().CommandDefinition,
                        container.Resolve<WorkflowRemoveSkillsCommand>().CommandDefinition,
                        container.Resolve<WorkflowRollbackCommand>().CommandDefinition,
                        container.Resolve<WorkflowUninstallCommand>().CommandDefinition,
                        container.Resolve<WorkflowUpdateCommand>().CommandDefinition
                    });
                }

                return availableCommands;
            }
        }

        /// <summary>
        /// A command is permitted when it is one of the available commands; the design center only
        /// at the Licensed level.
        /// </summary>
        public bool IsActionPermitted(string action) {
            if (string.Equals(action, DesignCenterAction, StringComparison.OrdinalIgnoreCase))
                return LicensingLevel == LicensingLevel.Licensed;

            return AvailableCommands.Any(command => string.Equals(command.IndexName, action, StringComparison.OrdinalIgnoreCase));
        }

        private void Load() {
            if (loaded)
                return;

            loaded = true;
            LicenseKey validatedKey = null;
            try {
                using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>()) {
                    licenseKey = unitOfWork.Context.LicenseKeys.ToList().FirstOrDefault();
                    if (licenseKey != null)
                        validatedKey = Validate(unitOfWork.Context, licenseKey);
                }
            }
            catch (Exception) {
                // The level stays Uninitialized: nothing beyond the basic functions is permitted.
                licenseMessage = ApplicationResources.Licensing_UnexpectedFailure;
                return;
            }

            if (licenseKey == null) {
                licensingLevel = LicensingLevel.Unlicensed;
                licenseMessage = string.Format(CultureInfo.CurrentCulture, ApplicationResources.Licensing_FeatureNotLicensed, ApplicationResources.Licensing_DesignCenter);
            }
            else if (validatedKey != null) {
                licensingLevel = LicensingLevel.Licensed;
            }
            else {
                licensingLevel = LicensingLevel.LicensedInvalid;
                licenseMessage = ApplicationResources.Licening_LicenseInvalid;
            }
        }

        /// <summary>
        /// The key as the repository's licence validation returns it; null when it refuses the key.
        /// </summary>
        private static LicenseKey Validate(ManagementModelEntities context, LicenseKey key) {
            try {
                return context.ValidateLicenseKeyRequest(key);
            }
            catch (InvalidOperationException) {
                // The refusal (a WebException is one too).
                return null;
            }
        }
    }
}
