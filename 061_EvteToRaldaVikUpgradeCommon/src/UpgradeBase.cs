/*
 * Abstract base for upgrading the installed components of type TComponent. Run calls Initialize,
 * which sets the target version and builds lazy values for the downloaded installer, the matching
 * installed components and the running third-party components. It then calls Validate and, if that
 * passes, ProcessUpgrade between the BeforeExecuting and AfterExecuted hooks. ProcessUpgrade
 * checks the installer version and stops third-party components, runs the subclass's Upgrade, and
 * starts those components again in a finally block. Messages go out through the four notify
 * delegates given to the constructor. AbortUpgrade ends a run by throwing UpgradeFailedException,
 * and the Invoke helpers wrap actions with progress reporting, retry or both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Subclasses supply Prefix, InstallerFileName, ProgressManager and Upgrade. The lazy-backed
    /// properties stay null until Initialize runs, so reading them before Run causes a
    /// NullReferenceException.
    /// </summary>
    public abstract class UpgradeBase<TParameter, TComponent> : IDisposable
         where TParameter : InstallParameters
         where TComponent : InstallBasicServerSettings
    {
        private bool disposed;
        /// <summary>
        /// The installer is downloaded on first read, which happens in OnPreUpgrade unless a
        /// subclass reads InstallerDownloadFile earlier.
        /// </summary>
        private Lazy<string> installerDownloadFile;
        /// <summary>
        /// Holds only the installed components that are TComponent instances; OfType drops every
        /// other type.
        /// </summary>
        private Lazy<IReadOnlyCollection<TComponent>> installedComponents;
        /// <summary>
        /// The list of running components is built on first read and then cached, so the start pass
        /// reads the same snapshot as the stop pass.
        /// </summary>
        private Lazy<IReadOnlyCollection<ThirdPartyComponent>> thirdPartyComponents;

        public event EventHandler<ProgressEventArgs> OnProgressChanged;

        protected abstract string Prefix { get; }
        protected abstract string InstallerFileName { get; }
        protected TParameter Parameters { get; private set; }
        protected Version NewVersion { get; private set; }
        protected bool IsCompleted { get; private set; }
        protected abstract ProgressManager ProgressManager { get; }

        /// <summary>
        /// Frame 1 is the method that reads this property, so it must be read directly inside the
        /// attributed method. Reading it from a lambda or a helper inspects that method instead and
        /// usually gives null.
        /// </summary>
        protected ProgressAttribute Progress
        {
            get
            {
                StackTrace st = new StackTrace();
                return st.GetFrame(1).GetMethod().GetCustomAttribute<ProgressAttribute>();
            }
        }

        protected NotifyUserEventHandler NotifyUserEvent { get; private set; }
        protected NotifyDebuggerEventHandler NotifyDebuggerEvent { get; private set; }
        protected NotifyInstallErrorEventHandler NotifyInstallErrorEvent { get; private set; }
        protected NotifyInstallationFailedEventHandler NotifyInstallationFailedEvent { get; private set; }
        
        protected string InstallerDownloadFile
        {
            get
            {
                return this.installerDownloadFile.Value;
            }
        }

        protected virtual IReadOnlyCollection<TComponent> Components
        {
            get
            {
                return this.installedComponents.Value;
            }
        }

        protected virtual IReadOnlyCollection<ThirdPartyComponent> ThirdPartyComponents
        {
            get
            {
                return this.thirdPartyComponents.Value;
            }
        }

        /// <summary>
        /// The constructor only stores its arguments. Nothing is initialized until Run calls
        /// Initialize.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected UpgradeBase(TParameter parameters, NotifyUserEventHandler notifyUserEvent,
                                                     NotifyDebuggerEventHandler notifyDebuggerEvent,
                                                     NotifyInstallErrorEventHandler notifyInstallErrorEvent,
                                                     NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            this.Parameters = parameters;
            this.NotifyUserEvent = notifyUserEvent;
            this.NotifyDebuggerEvent = notifyDebuggerEvent;
            this.NotifyInstallErrorEvent = notifyInstallErrorEvent;
            this.NotifyInstallationFailedEvent = notifyInstallationFailedEvent;
        }

        ~UpgradeBase()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes any second call do nothing. Subscribers are detached so the
        /// event holds no references to them after disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (this.OnProgressChanged != null)
                {
                    // GetInvocationList returns a separate array, so handlers can be removed from
                    // the event inside the loop.
                    var invocationList = this.OnProgressChanged.GetInvocationList().Cast<EventHandler<ProgressEventArgs>>();
                    foreach (var handler in invocationList)
                    {
                        this.OnProgressChanged -= handler;
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Initializes the upgrade and, when validation passes, runs it between the BeforeExecuting
        /// and AfterExecuted hooks.
        /// </summary>
        public void Run()
        {
            // Initialize must come first because Validate reads Components, which is null until
            // the lazy value exists.
            this.Initialize();
            if (this.Validate())
            {
                this.InvokeWithIntercept(this.ProcessUpgrade);
            }
        }

        protected abstract bool Upgrade();

        protected virtual void Initialize()
        {
            this.NewVersion = UpgradeHelper.ManagementAgentVersion;

            // The first read of this value performs the download with the stored Parameters and
            // the subclass's InstallerFileName.
            this.installerDownloadFile = new Lazy<string>(() => InstallationHelper
                .DownloadInstaller(this.Parameters, this.InstallerFileName, null, null));

            this.installedComponents = new Lazy<IReadOnlyCollection<TComponent>>(() =>
                InstalledComponentsHelper.InstalledComponentList()
                    .OfType<TComponent>()
                    .ToList()
                    .AsReadOnly());

            this.thirdPartyComponents =
                new Lazy<IReadOnlyCollection<ThirdPartyComponent>>(() => Utility.ThirdPartyComponents
                    .Where(c => ((c != null) && c.IsRunning))
                    .ToList());
        }

        protected virtual bool Validate()
        {
            // With no installed components of this type, the user is told and Run skips the
            // upgrade and both hooks.
            if (this.Components.Count == 0)
            {
                this.NotifyUser(CommonStrings.NoComponentsForUpgrade.FormatString(this.Prefix));
                return false;
            }

            return true;
        }
        protected virtual bool OnPreUpgrade()
        {
            // Reading .Value triggers the download here if nothing has read it yet. The file's
            // version must equal NewVersion.
            var version = CommonUtilityHelper.GetFileVersion(this.installerDownloadFile.Value);
            if ((this.NewVersion != version))

            {
                this.NotifyInstallError(CommonStrings.ComponentVersionNotMatchManagementAgentVersion
                    .FormatString(this.Prefix, version, this.NewVersion));
                return false;
            }

            // The bool from StopThirdPartyComponents is not used, so OnPreUpgrade returns true
            // even when some components fail to stop.
            this.StopThirdPartyComponents();
            return true;
        }
        /// <summary>
        /// Services are stopped in the order of Components. A component with a null or empty
        /// ServiceName is skipped by StopService.
        /// </summary>
        protected virtual void StopServices()
        {
            foreach (var component in this.Components)
            {
                this.StopService(component.ServiceName);
            }
        }
        protected virtual void StartServices()
        {
            foreach (var component in this.Components)
            {
                this.StartService(component.ServiceName);
            }
        }

        protected virtual void StopService(string serviceName)
        {
            if (!string.IsNullOrEmpty(serviceName))
            {
                ServiceHelper.StopWindowsService(serviceName, true, this.NotifyUser);
            }
        }
        protected virtual void StartService(string serviceName)
        {
            if (!string.IsNullOrEmpty(serviceName))
            {
                ServiceHelper.StartWindowsService(serviceName, this.NotifyUser);
            }
        }
        protected virtual void RestartServices()
        {
            foreach (var component in this.Components)
            {
                this.RestartService(component.ServiceName);
            }
        }
        protected virtual void RestartService(string serviceName)
        {
            if (!string.IsNullOrEmpty(serviceName))
            {
                ServiceHelper.RestartWindowsService(serviceName, true, this.NotifyUser);
            }
        }

        /// <summary>
        /// ProcessUpgrade calls this from a finally block, so third-party components are started
        /// again after a failed version check and after an exception.
        /// </summary>
        protected virtual bool OnPostUpgrade()
        {
            this.StartThirdPartyComponents();
            return true;
        }

        protected virtual void NotifyUser(string message)
        {
            this.NotifyUserEvent.Call(message);
        }

        protected virtual void NotifyDebugger(string message)
        {
            this.NotifyDebuggerEvent.Call(message);
        }

        protected virtual void NotifyInstallError(string message)
        {
            this.NotifyInstallErrorEvent.Call(message);
        }
        protected virtual void AbortUpgrade(string message)
        {
            AbortUpgrade(message, true);
        }
        protected virtual void AbortUpgrade(string message, bool isRetryAllowed)
        {
            AbortUpgrade(message, null, isRetryAllowed);
        }
        /// <summary>
        /// This method always throws; code after a call to it does not run.
        /// </summary>
        protected virtual void AbortUpgrade(string message, Exception exception, bool isRetryAllowed)
        {
            this.IsCompleted = false;

            this.NotifyUser(message);
            // The error code is chosen as follows. If retry is allowed, it is
            // UpgradeWithReinstallAction. If retry is not allowed, it is UpgradeWithRollback when
            // any installed component is a VCloud type, and UpgradeWithReinstallSource otherwise.
            // The check reads the lazy field directly, not the overridable Components property.
            var errorCode = isRetryAllowed
                                ? UpgradeErrorCode.UpgradeWithReinstallAction
                                : this.installedComponents.Value.Any(cmp => cmp.ComponentType.Equals(ComponentTypes.VCloud))
                                      ? UpgradeErrorCode.UpgradeWithRollback
                                      : UpgradeErrorCode.UpgradeWithReinstallSource;

            throw new UpgradeFailedException(message, exception, errorCode);
        }

        protected virtual void ReportProgress(ProgressAttribute attribute)
        {
            ReportProgress(attribute, true);
        }

        /// <summary>
        /// Nothing is reported when the subclass has no ProgressManager or the attribute is null,
        /// for example when Progress was read from a method without the attribute.
        /// </summary>
        protected virtual void ReportProgress(ProgressAttribute attribute, bool isCompleted)
        {
            if (this.ProgressManager != null && attribute != null)
            {
                this.ProgressManager.Report(attribute.Key, isCompleted);
            }
        }

        protected virtual void InvokeWithProgress(Action action, ProgressAttribute attribute)
        {
            DecoratorHelper.DecorateWithProgress(action, this.ProgressManager, attribute != null ? attribute.Key : null);
        }

        protected virtual void InvokeWithProgress(Action action, object key)
        {
            DecoratorHelper.DecorateWithProgress(action, this.ProgressManager, key);
        }

        protected virtual void InvokeWithProgressAndRetry(Action action, object key)
        {
            InvokeWithProgressAndRetry(action, key, 3, UpgradeConstants.Common.DefaultRetryInterval);
        }

        /// <summary>
        /// key.ToString() names the operation in the retry messages, so key must not be null here.
        /// The single-key overload uses 3 attempts and the common default interval.
        /// </summary>
        protected virtual void InvokeWithProgressAndRetry(Action action, object key, int attempts, TimeSpan retryInterval)
        {
            var decorator = DecoratorHelper.GetRetryDecorator(attempts, retryInterval,
                this.GetRetryErrorCallback(key.ToString()),
                this.GetRetryAttemptCallback(key.ToString()));

            DecoratorHelper.DecorateWithProgress(decorator, action, this.ProgressManager, key);
        }

        protected virtual T InvokeWithProgress<T>(Func<T> action, ProgressAttribute attribute)
        {
            return DecoratorHelper.DecorateWithProgress(action, this.ProgressManager,
                attribute != null ? attribute.Key : null);
        }

        protected virtual T InvokeWithProgress<T>(Func<T> action, object key)
        {
            return DecoratorHelper.DecorateWithProgress(action, this.ProgressManager, key);
        }

        /// <summary>
        /// Run passes ProcessUpgrade here, so subclasses can override BeforeExecuting and
        /// AfterExecuted to add work around the whole upgrade. Both hooks are empty by default.
        /// </summary>
        protected virtual void InvokeWithIntercept(Action action)
        {
            DecoratorHelper.DecorateWithIntercept(action, this.BeforeExecuting, this.AfterExecuted);
        }

        protected virtual void InvokeWithRetry(Action action, int attempts, TimeSpan retryInterval)
        {
            DecoratorHelper.DecorateWithRetry(action, attempts, retryInterval);
        }

        protected virtual T InvokeWithRetry<T>(Func<T> action)
        {
            return DecoratorHelper.DecorateWithRetry(action, 3, UpgradeConstants.Common.DefaultRetryInterval);
        }

        protected virtual T InvokeWithRetry<T>(Func<T> action, int attempts, TimeSpan retryInterval)
        {
            return DecoratorHelper.DecorateWithRetry(action, attempts, retryInterval);
        }

        protected virtual void BeforeExecuting()
        {
        }

        protected virtual void AfterExecuted(bool isCompleted)
        {
        }

        protected virtual void ChangeProgress(ProgressEventArgs args)
        {
            // With no subscribers the event is null, which is always the case after Dispose, so no
            // progress event is raised then.
            if (this.OnProgressChanged != null)
            {
                this.OnProgressChanged(this, args);
            }
        }

        /// <summary>
        /// Builds a callback bound to one operation name, so each retry error message names the
        /// step that failed.
        /// </summary>
        protected virtual Action<RetryEventArgs> GetRetryErrorCallback(string operationName)
        {
            return (args) =>
            {
                this.NotifyUser(CommonStrings.RetryActionError.FormatString(operationName, args.Error));
            };
        }

        protected virtual Action<RetryEventArgs> GetRetryAttemptCallback(string operationName)
        {
            return (args) =>
            {
                this.NotifyUser(CommonStrings.RetryOperation.FormatString(operationName, args.Retry));
            };
        }

        /// <summary>
        /// Every component gets a stop attempt, even after an earlier failure. The result is false
        /// if at least one component could not be stopped, and each failure reports the error text
        /// from TryStop.
        /// </summary>
        protected virtual bool StopThirdPartyComponents()
        {
            var isOk = true;
            string error;
            foreach (var component in this.ThirdPartyComponents)
            {
                if (component.TryStop(out error))
                {
                    this.NotifyUser(CommonStrings.ThirdPartyComponentSuccessStop.FormatString(component.Name));
                }
                else
                {
                    isOk = false;
                    this.NotifyUser(CommonStrings.ThirdPartyComponentFailedToStop.FormatString(component.Name, error));
                }
            }

            return isOk;
        }
        /// <summary>
        /// Mirrors the stop pass over the same cached list. It returns false if any component
        /// failed to start.
        /// </summary>
        protected virtual bool StartThirdPartyComponents()
        {
            var isOk = true;
            string error;
            foreach (var component in this.ThirdPartyComponents)
            {
                if (component.TryStart(out error))
                {
                    this.NotifyUser(CommonStrings.ThirdPartyComponentSuccessStart.FormatString(component.Name));
                }
                else
                {
                    isOk = false;
                    this.NotifyUser(CommonStrings.ThirdPartyComponentFailedToStart.FormatString(component.Name, error));
                }
            }

            return isOk;
        }
        protected virtual string GetBackupFileName(string fileName)
        {
            return GetBackupFileName(fileName, null);
        }
        /// <summary>
        /// For example, "app.config" with version 1.2 becomes "app.config.bak-1.2", and with a null
        /// version it becomes "app.config.bak".
        /// </summary>
        protected virtual string GetBackupFileName(string fileName, Version version)
        {
            return (version != null)
                       ? "{0}.bak-{1}".FormatString(fileName, version.ToString())
                       : "{0}.bak".FormatString(fileName);
        }
        protected virtual bool CopyFile(string sourceFile, string targetFile, bool overwrite)
        {
            return CopyFile(sourceFile, targetFile, overwrite, null);
        }
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual bool CopyFile(string sourceFile, string targetFile, bool overwrite, Action<string> errorAction)
        {
            var isComplete = false;

            if (File.Exists(sourceFile))
            {
                try
                {
                    if (File.Exists(targetFile) && !overwrite)
                    {
                        this.NotifyUser(CommonStrings.CopyFileTargetFileExists.FormatString(sourceFile, targetFile));
                        return true;
                    }

                    File.Copy(sourceFile, targetFile, overwrite);
                    this.NotifyUser(CommonStrings.CopyFileSuccess.FormatString(sourceFile, targetFile));
                    isComplete = true;
                }
                catch (Exception ex)
                {
                    errorAction.Call(CommonStrings.ErrorCopyFile.FormatString(sourceFile, targetFile, ex.Message));
                }
            }
            else
            {
                errorAction.Call(CommonStrings.ErrorCopyFileNotExists.FormatString(sourceFile));
            }

            return isComplete;
        }

        /// <summary>
        /// A null component is skipped and reported as success. Otherwise ChangeCondition runs
        /// through InvokeWithRetry with 3 attempts. A false result makes AbortUpgrade throw, so the
        /// final true is reached only on success or for a null component.
        /// </summary>
        protected virtual bool SetCondition(ComponentInfo component, ComponentCondition condition)
        {
            if ((component != null) &&
                !InvokeWithRetry(() => component.ChangeCondition(condition)))
            {
                this.AbortUpgrade(CommonStrings.ErrorChangeComponentCondition.FormatString(component.Name));
            }

            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual bool TrySetCondition(ComponentInfo component, ComponentCondition condition)
        {
            try
            {
                return this.SetCondition(component, condition);
            }
            catch
            {
                this.NotifyUser(CommonStrings.ErrorChangeComponentCondition.FormatString(component.Name));
                return false;
            }
        }

        /// <summary>
        /// The &amp;&amp; skips Upgrade when OnPreUpgrade returns false. The catch marks the run as
        /// incomplete and rethrows with the original stack, and the finally runs OnPostUpgrade in
        /// all three outcomes.
        /// </summary>
        private void ProcessUpgrade()
        {
            try
            {
                this.IsCompleted = this.OnPreUpgrade() && Upgrade();
            }
            catch
            {
                this.IsCompleted = false;
                throw;
            }
            finally
            {
                this.OnPostUpgrade();
            }
        }
    }
}
