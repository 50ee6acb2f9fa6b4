/*
 * Runs one migration sequence from start to finish. It rejects Default, validates the parameters
 * and downloads the package. It then unpacks the package into a temporary folder, turns the tagged
 * parameters into script variables and executes the sequence script, which logs under the install
 * logs folder. Disposing the package afterwards deletes the extracted folder and the downloaded
 * file, even if the run throws.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;

    public static class Migration
    {
        public static void InvokeSequence(MigrationSequence sequence, MigrationParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            if (sequence == Common.MigrationSequence.Default)
            {
                throw new NotSupportedException();
            }

            parameters.Validate();
            string downloadedPackagePath = InstallationHelper.DownloadInstaller(parameters, parameters.PackageFile, notifyUserEvent, notifyDebuggerEvent);

            using (MigrationPackage package = new MigrationPackage(downloadedPackagePath))
            {
                package.Extract();

                MigrationUserData userData = MigrationUserData.CreateFromParameters(parameters);
                MigrationLog log = new MigrationLog(Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder, notifyDebuggerEvent));
                MigrationSequenceExecution execution = new MigrationSequenceExecution(package, userData);
                execution.Run(sequence, log);
            }
        }
    }
}
