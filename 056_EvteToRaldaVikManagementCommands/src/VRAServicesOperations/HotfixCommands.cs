/*
 * Add-in commands that a patching pipeline drives with a CommandId and a JSON Argument. Each
 * command first checks that CommandId equals its own add-in name, then deserializes Argument into
 * its own contract type. Paste copies one artifact from a patch repository into the install tree.
 * Patch-binary-sync empties a destination folder, downloads a package into it and extracts it
 * there. Execute-shell runs a PowerShell command, first filling database placeholders from the
 * installed connection string for the two repository utility actions.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;

    /// <summary>
    /// Copies a single patch artifact into the install folder at the same relative location it has
    /// in the repository.
    /// </summary>
    [AddIn("paste", Version = "0.0.0.0")]
    public class PasteCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var cResult = new CommandResult();

            try
            {
                var patchArg = new PatchArgument();
                patchArg.CommandId = parameters.GetValue("CommandId");
                patchArg.Argument = parameters.GetValue("Argument");
                // The comparison is ordinal and case-sensitive; if CommandId is null the Equals
                // call throws and the catch records it.
                if (patchArg.CommandId.Equals("paste"))
                {
                    var arg = JsonHelper.StringToJsonObject<PatchDeployArgument>(patchArg.Argument);
                    // Paths are joined with forward slashes; the target folder is created first so
                    // that the copy below has a directory to write into.
                    FileHelper.CreateDirectory(arg.InstallDirectory + "/" + arg.FileLocation);
                    var sourceFile = arg.PatchRepository + "/" + arg.FileLocation + "/" + arg.ArtifactName;
                    // The third argument, true, lets the copy overwrite an artifact already at
                    // that path, for example InstallDirectory/lib/x.dll when FileLocation is lib
                    // and ArtifactName is x.dll.
                    File.Copy(sourceFile, arg.InstallDirectory + "/" + arg.FileLocation + "/" + arg.ArtifactName, true);

                    cResult.ExecutionOutput = "Success";
                }
                else
                {
                    cResult.ExecutionOutput = "Failure";
                }
            }
            catch (Exception e)
            {
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            return cResult;
        }
    }

    /// <summary>
    /// Refreshes a destination folder with the contents of a downloaded patch package.
    /// </summary>
    [AddIn("patch-binary-sync", Version = "0.0.0.0")]
    public class PatchBinarySyncCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var cResult = new CommandResult();

            try
            {
                var patchArg = new PatchArgument();
                patchArg.CommandId = parameters.GetValue("CommandId");
                patchArg.Argument = parameters.GetValue("Argument");
                if (patchArg.CommandId.Equals("patch-binary-sync"))
                {
                    var arg = JsonHelper.StringToJsonObject<BinarySyncArgument>(patchArg.Argument);
                    // The folder is created before it is emptied, so the delete step works both on
                    // a first run and on a repeat run.
                    FileHelper.CreateDirectory(arg.Destination);
                    FileHelper.DeleteFilesAndFoldersRecursively(arg.Destination);
                    // The extraction on the next line expects this download to leave a file named
                    // raldavik.patch inside the destination.
                    FileHelper.DownloadFile(new Uri(arg.Source), arg.Destination);
                    FileHelper.ExtractToFolder(arg.Destination + "/raldavik.patch", arg.Destination);
                    
                    cResult.ExecutionOutput = "Sucess";
                }
                else
                {
                    cResult.ExecutionOutput = "Failure";
                }
            }
            catch (Exception e)
            {
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            return cResult;
        }
    }

    /// <summary>
    /// Runs a PowerShell command described by a ShellCommandArgument, adding database details when
    /// it calls the repository utility.
    /// </summary>
    [AddIn("execute-shell", Version = "0.0.0.0")]
    public class PowerShellCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var cResult = new CommandResult();

            try
            {
                string command = string.Empty;
                string argument = string.Empty;
                string username = string.Empty;
                string password = string.Empty;
                var patchArg = new PatchArgument();
                patchArg.CommandId = parameters.GetValue("CommandId");
                patchArg.Argument = parameters.GetValue("Argument");
                if (patchArg.CommandId.Equals("execute-shell"))
                {
                    var arg = JsonHelper.StringToJsonObject<ShellCommandArgument>(patchArg.Argument);
                    string argument1 = arg.CommandArguments;
                    // Only arguments naming Model-SqlUpdate or Assembly-SqlInstall get placeholder
                    // substitution; any other argument text is passed through unchanged.
                    if (argument1.Contains("Model-SqlUpdate") || argument1.Contains("Assembly-SqlInstall"))
                    {
                        var connectionString = HotfixRepositoryCommandsHelper.GetInstalledComponentConnectionString();
                        // The password part of the connection string is masked before it is shown.
                        cResult.ExecutionOutput = "Connection string: " + MaskConnectionStringPassword(connectionString);

                        var connectionDict = HotfixRepositoryCommandsHelper.GetDatabaseDataFromConnectionString(connectionString);
                        string dbHostname = connectionDict["Data Source"];
                        string dbName = connectionDict["Initial Catalog"];

                        // When the argument already carries the Dbusername placeholder,
                        // credentials are substituted in place or stripped; otherwise they are
                        // appended only for SQL logins.
                        if (argument1.Contains("Dbusername"))
                        {
                            if (connectionDict.ContainsKey("Integrated Security"))
                            {
                                // With Integrated Security, the -u Dbusername and -p Dbpassword
                                // pairs are removed. For example "-s Dbhostname -d Dbname -u
                                // Dbusername -p Dbpassword" becomes "-s host -d db" with some
                                // leftover spaces. Any backslash-quote sequence becomes a plain
                                // quote.
                                argument = argument1.Replace("Dbhostname", dbHostname).Replace("Dbname", dbName).Replace("-u Dbusername", string.Empty).Replace("-p Dbpassword", string.Empty).Replace("\\\"", "\"");
                            }
                            else
                            {
                                username = connectionDict["User ID"];
                                password = connectionDict["Password"];
                                argument = argument1.Replace("Dbhostname", dbHostname).Replace("Dbname", dbName).Replace("Dbusername", username).Replace("Dbpassword", password).Replace("\\\"", "\"");
                            }
                        }
                        else
                        {
                            if (connectionDict.ContainsKey("Integrated Security"))
                            {
                                argument = argument1.Replace("Dbhostname", dbHostname).Replace("Dbname", dbName).Replace("\\\"", "\"");
                            }
                            else
                            {
                                username = connectionDict["User ID"];
                                password = connectionDict["Password"];
                                // SQL credentials are appended at the end as -u and -p, so the
                                // password is part of the command text that is run.
                                argument = argument1.Replace("Dbhostname", dbHostname).Replace("Dbname", dbName).Replace("\\\"", "\"") + " -u " + username + " -p " + password;
                            }
                        }

                        // Replaces the previous output; the real password is masked, while in the
                        // integrated-security case password stays empty and the text is shown
                        // unchanged.
                        cResult.ExecutionOutput = "Repoutil command: " + MaskSecret(argument, password);
                        // The leading ampersand is PowerShell's call operator, so the command path
                        // is invoked with the argument text after it.
                        command = "&" + arg.Command + " " + argument;
                    }
                    else
                    {
                        command = "&" + arg.Command + " " + arg.CommandArguments;
                    }
                    
                    PowerShellHelper.ExecuteCommand(command);
                    // On success this replaces both of the earlier diagnostic outputs.
                    cResult.ExecutionOutput = "Sucessful in executing repoutil command";
                }
                else
                {
                    cResult.ExecutionOutput = "No execute-shell command name found";
                }
            }
            catch (Exception e)
            {
                // The full exception text, stack included, replaces any earlier output.
                cResult.ExecutionOutput = "Exception occurred in executing repoutil: " + e;
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            return cResult;
        }

        /// <summary>
        /// Hides the password value of a connection string.
        /// </summary>
        private static string MaskConnectionStringPassword(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }

            // The match is case-insensitive and ends at the next semicolon, and $1 keeps the key
            // as written. For example "Server=a;pwd = x1;" becomes "Server=a;pwd=****;".
            return Regex.Replace(connectionString, @"(?i)(Password|Pwd)\s*=\s*[^;]*", "$1=****");
        }

        /// <summary>
        /// Hides every occurrence of a secret in a text.
        /// </summary>
        private static string MaskSecret(string text, string secret)
        {
            // An empty secret returns the text unchanged, because replacing an empty string would
            // otherwise fail or mask nothing useful.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(secret))
            {
                return text;
            }

            return text.Replace(secret, "****");
        }
    }
}
