namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.ServiceProcess;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;

    /// <summary>
    /// Download command to download and extract the patch binaries
    /// </summary>
    [AddIn("vra-hotfix-download", Version = "0.0.0.0")]
    public class HotfixDownloadCommand : ICommand
    {
        /// <summary>
        /// Holds the downloaded file set for the current Execute call only; it is overwritten on
        /// every run.
        /// </summary>
        private HotfixScriptFiles files;

        /// <summary>
        /// Gets or sets the extracted zip path
        /// </summary>
        public static string ZipPath { get; set; }

        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult cResult = new CommandResult();

            try
            {
                // Builds the download request from the pipeline context and the raw parameters.
                HotfixInstallDownloadParameters installParameters = new HotfixInstallDownloadParameters(context, parameters);
                
                this.files = DownloadHelper.DownloadFiles(installParameters);

                // The package's file name without its extension names the extraction folder.
                string folderName = Path.GetFileNameWithoutExtension(this.files.HotfixZipFile);
                // The folder sits in the directory of a temporary file name for patch. For
                // example, with a temp directory of C:\Temp and a package named HF1.zip, the path
                // is C:\Temp\HF1.
                ZipPath = Path.GetDirectoryName(DownloadHelper.GetTempFileName("patch")) + "\\" + folderName;
                // Does nothing if the folder already exists, so extraction can target a folder
                // left by an earlier run.
                Directory.CreateDirectory(ZipPath);
                
                DownloadHelper.ExtractFiles(this.files.HotfixZipFile, ZipPath);
                cResult.ExecutionOutput = string.Format(CultureInfo.InvariantCulture, HotixInstallStrings.ExecuteScriptLogMessage, installParameters.HotfixFileName, string.Empty);
                // Publishes the extraction folder as the named output HotfixExtractPath, alongside
                // the formatted log message.
                cResult.AddOutput("HotfixExtractPath", ZipPath);
            }
            catch (Exception e)
            {
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            return cResult;
        }
    }
}
