/*
 * Drives the upgrade of worker components. Upgrade visits every component in order and, for each,
 * backs up the configuration, upgrades it, backs it up under the new version, merges the
 * configuration and restarts the service. Derived classes supply the per-component upgrade and
 * merge. A lazily built progress manager is weighted by the component count and by whether
 * optional parameters were given.
 */
using System;
using System.Linq;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    public abstract class WorkerUpgrade<TParameter, TComponent> : UpgradeBase<TParameter, TComponent>
        where TParameter : WorkerUpgradeParameters
        where TComponent : WorkerInstallSettings
    {
        #region Fields
        /// <summary>
        /// Null until Initialize assigns it; the ProgressManager property reads it without a check,
        /// so reading progress before Initialize throws.
        /// </summary>
        private Lazy<ProgressManager> progressManager;
        #endregion

        #region .ctor
        protected WorkerUpgrade(
            TParameter parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent
            )
            : base(
            parameters,
            notifyUserEvent,
            notifyDebuggerEvent,
            notifyInstallErrorEvent,
            notifyInstallationFailedEvent
            )
        { }
        #endregion

        #region Properties
        protected override ProgressManager ProgressManager
        {
            get
            {
                return this.progressManager.Value;
            }
        }
        #endregion

        #region Protected methods
        protected override void Initialize()
        {
            base.Initialize();

            // Needs parameters to be set.
            progressManager = new Lazy<ProgressManager>(() => new ProgressManager(this.GetType(), ChangeProgress)
                .AddFactor("ComponentsCount", Components.Count)
                .AddFactor("OptionalParameterProvided", Parameters.OptionalParametersProvided ? 1 : 0)
                .AddFactor("OptionalParameterNotProvided", Parameters.OptionalParametersProvided ? 0 : 1));
        }

        protected override bool Upgrade()
        {
            UpgradeComponents();
            // Always reports success; failures surface through the error handlers and the abort
            // callback instead.
            return true;
        }

        protected virtual void UpgradeComponents()
        {
            foreach (var component in Components)
            {
                AtomicComponentUpgrade(component);
            }
        }

        /// <summary>
        /// Upgrades one component: its configuration is backed up under its old version (an
        /// uninstall before a reinstall has already done so), the component is upgraded, the new
        /// configuration is backed up under the new version, the two are merged into the live file
        /// and the service is restarted.
        /// </summary>
        protected virtual void AtomicComponentUpgrade(TComponent component)
        {
            if (!Parameters.OptionalParametersProvided)
            {
                BackupFile(component.ConfigurationFile, component.Version, true);
            }

            UpgradeComponent(component);
            BackupFile(component.ConfigurationFile, NewVersion, true);
            UpdateConfiguration(component);
            RestartService(component.ServiceName);
        }

        protected abstract void UpgradeComponent(TComponent component);
        protected abstract void UpdateConfiguration(TComponent component);

        protected virtual void BackupFile(string fileName, Version version, bool overwrite)
        {
            // AbortUpgrade is handed to CopyFile as the failure callback.
            CopyFile(fileName, GetBackupFileName(fileName, version), overwrite, AbortUpgrade);
        }

        protected virtual bool ValidateServiceNames(string invalidServiceNameMessage)
        {
            bool result = true;

            // Deferred query: Any and Join each evaluate it again, calling GetServiceName up to
            // three times per component.
            var components =
                    from component in Components
                    where !string.IsNullOrWhiteSpace(Parameters.GetServiceName(component)) && Parameters.GetServiceName(component) != CommandConstants.DefaultAgentsServiceName
                    select Parameters.GetServiceName(component);

            if (components.Any())
            {
                result = false;
                // The format arguments are the comma-joined names, a newline and the maximum
                // Windows service name length.
                NotifyInstallError(invalidServiceNameMessage.FormatString(string.Join(", ", components), Environment.NewLine, CommandConstants.WindowsServiceNameMaxLength));
            }

            return result;
        }
        #endregion
    }
}
