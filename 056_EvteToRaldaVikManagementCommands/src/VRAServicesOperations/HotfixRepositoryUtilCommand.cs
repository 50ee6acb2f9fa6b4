/*
 * Deploys one file into a repository database through HotfixRepositoryCommandsHelper. The
 * database, instance, file, file type and source folder all come straight from the command
 * parameters. The helper's boolean answer picks between a success message and a failure message.
 * Exceptions thrown by the helper are recorded as ExecutionFailed errors.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.ServiceProcess;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;
    using System.Security.Cryptography;

    /// <summary>
    /// RepoDeploy command to provide support for the four scenarios of inserting files into repo
    /// </summary>
    [AddIn("vra-hotfix-repository-deploy", Version = "0.0.0.0")]
    public class HotfixRepositoryUtilCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            // Create command result
            var cResult = new CommandResult();
            // These values are passed on without checks; any validation happens in the helper.
            var dbname = parameters.GetValue("DatabaseName");
            var dbinstance = parameters.GetValue("DatabaseInstanceName");
            var filename = parameters.GetValue("FileName");
            var repofiletype = parameters.GetValue("RepoFileType");
            var repositorySourceFolderName = parameters.GetValue("RepositorySourceFolder");

            // The parse runs before the try block, so a RepoFileType that names no
            // RepoDeployFileType member throws to the caller instead of becoming a command error;
            // matching is case-sensitive.
            var repoFileType = (RepoDeployFileType)Enum.Parse(typeof(RepoDeployFileType), repofiletype);
            try
            {
                bool isCommandSuccess = HotfixRepositoryCommandsHelper.RunRepoUtilCommand(
                    repoFileType,
                    filename,
                    repositorySourceFolderName,
                    dbinstance,
                    dbname);

                // A false result is reported only through the output text and adds no command
                // error.
                if (isCommandSuccess)
                {
                    cResult.ExecutionOutput = "Successfully deployed the command";
                }
                else
                {
                    cResult.ExecutionOutput = "Failed to deploy the command";
                }
            }
            catch (Exception e)
            {
                // Only exceptions raised inside RunRepoUtilCommand reach this handler.
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            return cResult;
        }
    }
}
