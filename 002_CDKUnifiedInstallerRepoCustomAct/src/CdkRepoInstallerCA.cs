/*
 * Reads, installs and upgrades workflow-activity assemblies in a remote repository from inside a
 * Windows Installer package, using the repository's OData services over HTTPS and the RepoUtil.exe
 * tool in the install folder. CheckCdkActivitiesDll runs first with the session open: it checks
 * the typed password and queries which assemblies already exist, storing the results as installer
 * properties. SetupCdkRepoUtilCommand then copies those properties into CustomActionData and
 * schedules RunCdkRepoUtilCommand under the RunCdkRepoUtilCommandCA action. RunCdkRepoUtilCommand
 * grants the current user a repository role, installs or upgrades the assemblies through
 * RepoUtil.exe, and deletes the tool files afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;

using WellaNor.Common.Utils;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.SecurityModel;

namespace CDK.UnifiedInstaller.RepoCustomAction
{
    public class CdkRepoInstallerCA
    {
        /// <summary>
        /// File name used two ways: as the FileName key in the repository query and as the file
        /// name inside the install folder.
        /// </summary>
        private const string cdkActivitiesDllName = "WellaNor.Cdk.Activities.dll";
        private const string renciSshNetDllName = "Renci.SshNet.dll";

        /// <summary>
        /// {0} receives the trimmed REPOSITORY_HOSTNAME property value.
        /// </summary>
        private const string repoMetaModelHttpsAddress = "https://{0}/repository/Data/MetaModel.svc";
        private const string repoSecurityModelHttpsAddress = "https://{0}/repository/Data/SecurityModel.svc";

        /// <summary>
        /// DeleteFile keeps retrying for this many milliseconds; with RETRY_DELAY that allows
        /// roughly 120000 / 5000 = 24 waits per file.
        /// </summary>
        private const int RETRY_MAX = 2 * 60 * 1000; // 2 minutes
        private const int RETRY_DELAY = 5 * 1000; // 5 seconds

        /// <summary>
        /// Returns a status text instead of throwing once the retry window runs out, so a stubborn
        /// file never aborts the caller. retryMax and retryDelay are in milliseconds.
        /// </summary>
        private static string DeleteFile(string fileName, int retryMax, int retryDelay)
        {
            DateTime startTime = DateTime.Now;
            bool isTimeout = false;
            string exceptionMessage = string.Empty;

            // This call sits outside any try, so a missing path throws straight to the caller. It
            // clears attributes such as read-only so that the later delete is not refused for that
            // reason.
            File.SetAttributes(fileName, FileAttributes.Normal);
            // A GUID file name in the temp folder means the move cannot collide with an existing
            // file.
            string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                // First attempt to move the file to temp
                File.Move(fileName, tempFile);
            }
            catch (Exception)
            {
                // It's okay if move fails, we'll try to delete the original
                tempFile = fileName;
            }

            // Each failed delete either sleeps retryDelay and loops again or, once the elapsed
            // time since entry exceeds retryMax, records the last exception and leaves the loop.
            while (!isTimeout)
            {
                try
                {
                    File.Delete(tempFile);

                    return string.Format("Successfully deleted {0}", tempFile);
                }
                catch (Exception ex)
                {
                    TimeSpan duration = DateTime.Now - startTime;
                    if (duration.TotalMilliseconds > retryMax)
                    {
                        isTimeout = true;
                        exceptionMessage = ex.ToString();
                    }
                    else
                    {
                        Thread.Sleep(retryDelay);
                    }
                }
            }

            // tempFile names the temp copy if the move succeeded, otherwise the original path.
            return string.Format("Unable to delete file {0}.  Error message: {1}", tempFile, exceptionMessage);
        }

        /// <summary>
        /// Runs RepoUtil.exe from repoRootPath with no window and returns its captured output.
        /// RunCdkRepoUtilCommand passes a full path to the assembly file here.
        /// </summary>
        private static string InstallCdkActivityAssembly(string repoRootPath, string dllName)
        {
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = Path.Combine(repoRootPath, "RepoUtil.exe");
                    process.StartInfo.LoadUserProfile = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    // Quotes the path so spaces in the install folder survive as a single
                    // argument; -v is passed as the last argument.
                    process.StartInfo.Arguments = string.Format(@"Assembly-Install -f ""{0}"" -v", dllName);
                    process.Start();
                    // Standard output is read to the end, then the tool is waited for before
                    // ExitCode is read. The text goes into both the success and the error message.
                    var processResults = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    int exitCode = process.ExitCode;
                    // A non-zero exit code turns the tool's output into the exception text, so the
                    // log shows why RepoUtil refused.
                    if (exitCode != 0)
                    {						
                        throw new Exception(string.Format("Error installing Assembly File: {0} .  Message: {1}", dllName, processResults));
                    }

                    return string.Format("INFO: Installed Assembly File: {0} .  Message: {1}", dllName, processResults);						
                }
            }
            catch (Exception ex)
            {
                // Callers get a new exception carrying only the message; the original type and
                // stack trace are not kept.
                throw new Exception(ex.Message);
            }
           
        }

        /// <summary>
        /// Same process setup as InstallCdkActivityAssembly with the Assembly-Uninstall verb.
        /// RunCdkRepoUtilCommand passes only the bare file name here, not a full path.
        /// </summary>
        private static string UnInstallCdkActivityAssembly(string repoRootPath, string dllName)
        {
			try
			{
				using (Process process = new Process())
				{
					process.StartInfo.FileName = Path.Combine(repoRootPath, "RepoUtil.exe");
					process.StartInfo.LoadUserProfile = true;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.Arguments = string.Format(@"Assembly-Uninstall -f ""{0}"" -v", dllName);
					process.Start();
					var processResults = process.StandardOutput.ReadToEnd();
					process.WaitForExit();

					int exitCode = process.ExitCode;
					if (exitCode != 0)
					{						
						throw new Exception(string.Format("Error uninstalling Assembly File: {0} .  Message: {1}", dllName, processResults));
					}

					return string.Format("INFO: UnInstalled Assembly File: {0} .  Message: {1}", dllName, processResults);						
				}
			}
			catch (Exception ex)
			{
                throw new Exception(ex.Message);
			}
        }

        /// <summary>
        /// Returns true when the MetaModel service lists an assembly whose FileName equals
        /// assemblyName exactly. Any service or credential error is rethrown as a plain exception
        /// with only the message.
        /// </summary>
        private static bool IsRepositoryAssemblyInstalled(string repoMetaModelUri, string assemblyName, string repoAdminDomainUser, string repoUserPwd)
        {
            try
            {
                // A null callback restores the default .NET server certificate validation for
                // later HTTPS requests.
                ServicePointManager.ServerCertificateValidationCallback = null;

                // repoAdminDomainUser must be in DOMAIN\name form; without a backslash both parts
                // come back empty.
                var username = getDomainUser(repoAdminDomainUser);
                var domain = getDomainName(repoAdminDomainUser);
                var networkCredential = new NetworkCredential(username, repoUserPwd, domain);

                var modelContext = new RepositoryModelEntities(new Uri(repoMetaModelUri)) { Credentials = networkCredential };
                // Every request made through this context also carries the whole DOMAIN\name
                // string, Base64-encoded, in an Identity header.
                modelContext.SendingRequest += delegate(object sender, System.Data.Services.Client.SendingRequestEventArgs arguments)
                {
                    var repoUserInBase64 = WellaNor.Common.Utils.Base64Utils.EncodeStringToBase64(repoAdminDomainUser);
                    arguments.Request.Headers.Add("Identity", repoUserInBase64);
                };

                // FirstOrDefault yields null when nothing matches, which becomes false below.
                var repoAssembly = modelContext.RepositoryAssemblies.Where(f => f.FileName == assemblyName).FirstOrDefault();
                if (repoAssembly == null)
                {
                    return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Packs a four-part version into one number so that versions can be compared with a single
        /// &lt;= test.
        /// </summary>
        private static long ConvertVersionStringToLong(string version)
        {
            const string ipPattern = "^([0-9]+.[0-9]+.[0-9]+.[0-9]+)$";

            var match = Regex.Match(version, ipPattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string[] digits = match.Value.Split('.');
                return Convert.ToInt64(digits[0]) * 1000000000000000 + Convert.ToInt64(digits[1]) * 10000000000 + Convert.ToInt64(digits[2]) * 100000 + Convert.ToInt64(digits[3]);
            }

            // Anything other than four dot-separated digit groups, such as "1.2.3", ends here.
            throw new Exception("Failed to convert version string to long");
        }

        /// <summary>
        /// Immediate action that validates input and probes the repository. Its results go into
        /// installer properties: CDK_ACTIVITIES_DLL_CHECK_FAILED, RENCI_SSHNET_DLL_EXISTS,
        /// CDK_ACTIVITIES_DLL_EXISTS and CDK_ACTIVITIES_DLL_VERSION, all read later by
        /// SetupCdkRepoUtilCommand.
        /// </summary>
        [CustomAction]
        public static ActionResult CheckCdkActivitiesDll(Session session)
        {
            try
            {
                var repoAdminDomainUser = session["REPOSITORY_USER"];
                string username = getDomainUser(repoAdminDomainUser);
                string domain = getDomainName(repoAdminDomainUser);

                // If a property read comes back null, Trim throws and the outer catch returns
                // Failure.
                var repoUserPwd    = session["REPOSITORY_USER_PASSWORD"].Trim();
                var repoUserRetype = session["UserPasswordRetype"].Trim();

                var repoHostName = session["REPOSITORY_HOSTNAME"].Trim();
                var repoMetaModelUri = string.Format(repoMetaModelHttpsAddress, repoHostName);
                var repoSecurityModelUri = string.Format(repoSecurityModelHttpsAddress, repoHostName);

                // The comparison is exact and case-sensitive after trimming.
                if (!repoUserPwd.Equals(repoUserRetype))
                {                    
                    session["CDK_ACTIVITIES_DLL_CHECK_FAILED"] = "1";
                    MessageBox.Show(CDKUnifiedInstallerRepoResource.CDKPasswordMismatch, CDKUnifiedInstallerRepoResource.CDKSetupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    // Returns Success even on a mismatch; only the CHECK_FAILED flag set to "1"
                    // signals the problem to the caller.
                    return Microsoft.Deployment.WindowsInstaller.ActionResult.Success;
                }

                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = null;

                    // The "1"/"0" string written here is compared against "0" in
                    // RunCdkRepoUtilCommand to decide whether to install.
                    if (IsRepositoryAssemblyInstalled(repoMetaModelUri, renciSshNetDllName, repoAdminDomainUser, repoUserPwd))
                    {
                        session["RENCI_SSHNET_DLL_EXISTS"] = "1";
                    } 
                    else
                    {
                        session["RENCI_SSHNET_DLL_EXISTS"] = "0";
                    }

                    //
                    // Check to see if CDK activity assembly is installed on repo.
                    //

                    var networkCredential = new NetworkCredential(username, repoUserPwd, domain);                    

                    // A second context is built the same way as in IsRepositoryAssemblyInstalled
                    // because the assembly content is needed here, not just its presence.
                    var modelContext = new RepositoryModelEntities(new Uri(repoMetaModelUri)) { Credentials = networkCredential };
                    modelContext.SendingRequest += delegate(object sender, System.Data.Services.Client.SendingRequestEventArgs arguments)
                    {
                        var repoUserInBase64 = WellaNor.Common.Utils.Base64Utils.EncodeStringToBase64(repoAdminDomainUser);
                        arguments.Request.Headers.Add("Identity", repoUserInBase64);
                    };

                    var repoAssembly = modelContext.RepositoryAssemblies.Where(f => f.FileName == cdkActivitiesDllName).FirstOrDefault();
                    if (repoAssembly == null)
                    {
                        session["CDK_ACTIVITIES_DLL_EXISTS"] = "0";
                        session.Log("INFO: {0} does not exist.  Repository context query returned null", cdkActivitiesDllName);
                        session["CDK_ACTIVITIES_DLL_CHECK_FAILED"] = "0";
                    }
                    else
                    {
                        session["CDK_ACTIVITIES_DLL_EXISTS"] = "1";

                        // The repository stores the assembly as bytes, so they are written to a
                        // temp file to be loaded and read for its file version.
                        string tempCdkActivityFile = Path.GetTempFileName();
                        session.Log("INFO: {0} exists.  Temp file that holds this assembly content -> {1}", cdkActivitiesDllName, tempCdkActivityFile);
                        File.WriteAllBytes(tempCdkActivityFile, repoAssembly.Content);

                        // If the assembly has no AssemblyFileVersionAttribute, info is null and
                        // the next line throws into the inner catch.
                        var info = Assembly.LoadFrom(tempCdkActivityFile).GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true).SingleOrDefault() as AssemblyFileVersionAttribute;
                        // Stored as a dotted string; later parsed by ConvertVersionStringToLong
                        // and compared with the version of the file being installed.
                        session["CDK_ACTIVITIES_DLL_VERSION"] = info.Version;
                        session["CDK_ACTIVITIES_DLL_CHECK_FAILED"] = "0";
                    }

                    return Microsoft.Deployment.WindowsInstaller.ActionResult.Success;
                }
                catch (Exception ex)
                {
                    // A failure reaching the repository shows an error dialog and returns
                    // UserExit, which stops the installation as if the user had cancelled.
                    session["CDK_ACTIVITIES_DLL_CHECK_FAILED"] = "1";
                    MessageBox.Show(CDKUnifiedInstallerRepoResource.CDKInvalidRepository, CDKUnifiedInstallerRepoResource.CDKSetupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    session.Log("ERROR: Failed to retrieve {0} assembly.  Exception thrown {1}", cdkActivitiesDllName, ex.ToString());
                    return Microsoft.Deployment.WindowsInstaller.ActionResult.UserExit;
                }
            }
            catch (Exception ex)
            {
                // Reached for errors outside the repository calls, such as bad property values;
                // returns Failure rather than UserExit.
                session["CDK_ACTIVITIES_DLL_CHECK_FAILED"] = "1";
                MessageBox.Show(CDKUnifiedInstallerRepoResource.CDKInvalidRepository, CDKUnifiedInstallerRepoResource.CDKSetupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                session.Log("DEBUG: Exception thrown in CheckCdkActivityDll(). Message: {0}", ex.Message);                
                return Microsoft.Deployment.WindowsInstaller.ActionResult.Failure;
            }
        }

        /// <summary>
        /// Deferred custom actions cannot read session properties, so this action copies the needed
        /// values into CustomActionData and schedules RunCdkRepoUtilCommandCA with them. It must
        /// run after CheckCdkActivitiesDll so that the EXISTS and VERSION properties are already
        /// set.
        /// </summary>
        [CustomAction]
        public static ActionResult SetupCdkRepoUtilCommand(Session session)
        {
            try
            {
                CustomActionData cd = new CustomActionData();
                cd["REPO_ROOT"]                     = session["INSTALLLOCATION"];
                cd["USE_WINDOWS_AUTHENTICATION"]    = session["USE_WINDOWS_AUTHENTICATION"];
                cd["DATABASE_SERVER"]               = session["DATABASE_SERVER"];
                cd["DATABASE_NAME"]                 = session["DATABASE_NAME"];
                cd["DATABASE_USER"]                 = session["DATABASE_USER"];
                cd["DATABASE_PASSWORD"]             = session["DATABASE_PASSWORD"];
                cd["CDK_PRODUCT_TYPE_SELECTION"]    = session["CDK_PRODUCT_TYPE_SELECTION"];
                cd["CDK_ACTIVITIES_DLL_EXISTS"]     = session["CDK_ACTIVITIES_DLL_EXISTS"];
                cd["RENCI_SSHNET_DLL_EXISTS"]       = session["RENCI_SSHNET_DLL_EXISTS"];
                cd["CDK_ACTIVITIES_DLL_VERSION"]    = session["CDK_ACTIVITIES_DLL_VERSION"];
                cd["REPOSITORY_USER"]               = session["REPOSITORY_USER"];
                cd["REPOSITORY_USER_PASSWORD"]      = session["REPOSITORY_USER_PASSWORD"];
                cd["REPOSITORY_HOSTNAME"]           = session["REPOSITORY_HOSTNAME"];

                session.DoAction("RunCdkRepoUtilCommandCA", cd);
            }
            catch (Exception ex)
            {
                session.Log(string.Format("Failed scheduling RunCdkRepoUtilCommand() custom action. Message: {0}", ex.ToString()));
                // A scheduling error returns UserExit, so the deferred step never runs.
                return Microsoft.Deployment.WindowsInstaller.ActionResult.UserExit;
            }

            return Microsoft.Deployment.WindowsInstaller.ActionResult.Success;
        }

        /// <summary>
        /// Deferred action that reads only CustomActionData. The order is: role grant, then the SSH
        /// assembly, then the activities assembly, then cleanup. Any exception is logged and
        /// returns UserExit.
        /// </summary>
        [CustomAction]
        public static ActionResult RunCdkRepoUtilCommand(Session session)
        {
            try
            {
                string status = string.Empty;

                var repoRootFolder  = session.CustomActionData["REPO_ROOT"];
                var cdkDllInstalled = session.CustomActionData["CDK_ACTIVITIES_DLL_EXISTS"];
                var cdkDllVersion   = session.CustomActionData["CDK_ACTIVITIES_DLL_VERSION"];
                var renciDllInstalled = session.CustomActionData["RENCI_SSHNET_DLL_EXISTS"];

                // REPOSITORY_USER has a domain\user format
                var repoAdminDomainUser = session.CustomActionData["REPOSITORY_USER"];
                var username = getDomainUser(repoAdminDomainUser);
                var domain = getDomainName(repoAdminDomainUser);

                var repoUserPwd = session.CustomActionData["REPOSITORY_USER_PASSWORD"];
                var repoHostName = session.CustomActionData["REPOSITORY_HOSTNAME"];

                var cdkActivitesDllFullPath = Path.Combine(repoRootFolder, cdkActivitiesDllName);
                var renciDllFullPath = Path.Combine(repoRootFolder, renciSshNetDllName);

                // Builds the SecurityModel address by hand here, with a lowercase "data" segment
                // and a trailing slash.
                var repoRootUrl             = string.Format(@"https://{0}/repository", repoHostName);
                var repoServerUrl           = string.Format(@"{0}/data/SecurityModel.svc/", repoRootUrl);

                // WindowsIdentity.GetCurrent returns the account this deferred action runs under,
                // which is the one added to the role.
                string runningUser          = WindowsIdentity.GetCurrent().Name;

                //
                // Grant the running user the 'Design Center User' role
                //
                session.Log("DEBUG: Start adding user {0} to Design Center User Role in Meta Model.", runningUser);
                {
                    ServicePointManager.ServerCertificateValidationCallback = null;
                    var context = new SecurityModelContext(new Uri(repoServerUrl))
                    {
                        Credentials = new NetworkCredential(username, repoUserPwd, domain)
                    };
                    context.SendingRequest += delegate(object sender, System.Data.Services.Client.SendingRequestEventArgs arguments)
                    {
                        var repoUserInBase64 = WellaNor.Common.Utils.Base64Utils.EncodeStringToBase64(repoAdminDomainUser);
                        arguments.Request.Headers.Add("Identity", repoUserInBase64);
                    };

                    // The full member list is read first because SynchronizeUsersInRoleAssignment
                    // receives the whole list, not just the addition.
                    var groupMembers = context.GetGroupMembersForRoleAssignment("MetaModel", "MetaModel", "Design Center User");
                    // The membership check prevents adding a duplicate entry when the user is
                    // already in the role.
                    if (!groupMembers.Contains(runningUser))
                    {
                        groupMembers.Add(runningUser);
                        context.SynchronizeUsersInRoleAssignment("MetaModel", "MetaModel", "Design Center User", groupMembers);
                    }
                    // SaveChanges is called even when nothing was added.
                    context.SaveChanges(System.Data.Services.Client.SaveChangesOptions.Batch);

                    session.Log("DEBUG: Done adding user {0} to Design Center User Role in Meta Model.", runningUser);
                }

                // Only the exact string "0" triggers an install; an empty or missing value is
                // treated as already installed and skipped.
                if (string.Compare(renciDllInstalled, "0") == 0) // 0 == false and is not installed on repo
                {
                    status = InstallCdkActivityAssembly(repoRootFolder, renciDllFullPath);
                    session.Log(string.Format("INFO: Installed {0}.  Message: {1}", renciSshNetDllName, status));
                }
                else
                {
                    session.Log(string.Format("INFO: Skipped installing {0} since it is already installed.", renciSshNetDllName));
                }
                
                if (string.Compare(cdkDllInstalled, "0") == 0) // 0 == false and is not installed on repo
                {
                    status = InstallCdkActivityAssembly(repoRootFolder, cdkActivitesDllFullPath);
                    session.Log(string.Format("DEBUG: Called InstallCdkActivityAssembly().  Message: {0}", status));
                }
                else
                {
                    // Reads the file version of the copy shipped in the install folder, so that
                    // file must exist there.
                    AssemblyFileVersionAttribute assemblyVersion = Assembly.LoadFrom(cdkActivitesDllFullPath).GetCustomAttributes(
                        typeof(AssemblyFileVersionAttribute), true).SingleOrDefault() as AssemblyFileVersionAttribute;

                    var installerAssemblyVersion = ConvertVersionStringToLong(assemblyVersion.Version);
                    var repoAssemblyVersion = ConvertVersionStringToLong(cdkDllVersion);

                    session.Log(string.Format("INFO: Installed {0} version {1}", cdkActivitiesDllName, cdkDllVersion));
                    session.Log(string.Format("INFO: Current {0} version {1}", cdkActivitiesDllName, assemblyVersion.Version));
                    // When the shipped version is equal or older, nothing is installed, but the
                    // same cleanup as at the end runs before the early return.
                    if (installerAssemblyVersion <= repoAssemblyVersion)
                    {
                        session.Log(string.Format("INFO: Installed assembly {0} is already at the latest version {1}.  Skipped installing.", cdkActivitiesDllName, cdkDllVersion));
                        // Waits RETRY_DELAY (5 seconds) before the deletes start; DeleteFile then
                        // retries each file for up to RETRY_MAX.
                        Thread.Sleep(RETRY_DELAY);
                        status = DeleteFile(Path.Combine(repoRootFolder, "RepoUtil.exe"), RETRY_MAX, RETRY_DELAY);
                        session.Log(@"DEBUG: Called DeleteFile() to delete RepoUtil.exe. Status: {0}", status);
                        status = DeleteFile(Path.Combine(repoRootFolder, "RepoUtil.exe.config"), RETRY_MAX, RETRY_DELAY);
                        session.Log(@"DEBUG: Called DeleteFile() to delete RepoUtil.exe.config. Status: {0}", status);
                        status = DeleteFile(Path.Combine(repoRootFolder, cdkActivitiesDllName), RETRY_MAX, RETRY_DELAY);
                        session.Log(@"DEBUG: Called DeleteFile() to delete WellaNor.Cdk.Activities.dll. Status: {0}", status);
                        return Microsoft.Deployment.WindowsInstaller.ActionResult.Success;
                    }

                    session.Log(string.Format("INFO: Uninstalled {0} version {1} then reinstalled with latest version {2}.",
                        cdkActivitiesDllName,
                        cdkDllVersion,
                        assemblyVersion.Version));

                    // The old version is removed first, so the install that follows loads the
                    // newer file.
                    status = UnInstallCdkActivityAssembly(repoRootFolder, cdkActivitiesDllName);
                    session.Log(string.Format("INFO: Uninstalled {0}.  Message: {1}", cdkActivitiesDllName, status));

                    status = InstallCdkActivityAssembly(repoRootFolder, cdkActivitesDllFullPath);
                    session.Log(string.Format("INFO: Installed {0}.  Message: {1}", cdkActivitiesDllName, status));
                }

                // Cleanup failures only produce a status message that is logged, so they never
                // change the action's result.
                Thread.Sleep(RETRY_DELAY);
                status = DeleteFile(Path.Combine(repoRootFolder, "RepoUtil.exe"), RETRY_MAX, RETRY_DELAY);
                session.Log(@"DEBUG: Called DeleteFile() to delete RepoUtil.exe. Status: {0}", status);
                status = DeleteFile(Path.Combine(repoRootFolder, "RepoUtil.exe.config"), RETRY_MAX, RETRY_DELAY);
                session.Log(@"DEBUG: Called DeleteFile() to delete RepoUtil.exe.config. Status: {0}", status);
                status = DeleteFile(Path.Combine(repoRootFolder, cdkActivitiesDllName), RETRY_MAX, RETRY_DELAY);
                session.Log(@"DEBUG: Called DeleteFile() to delete WellaNor.Cdk.Activities.dll. Status: {0}", status);
            }
            catch (Exception ex)
            {
                session.Log(string.Format("DEBUG: Called RunCdkRepoUtilCommand().  Message: {0}", ex.ToString()));
                return Microsoft.Deployment.WindowsInstaller.ActionResult.UserExit;
            }            

            return Microsoft.Deployment.WindowsInstaller.ActionResult.Success;
        }

        /// <summary>
        /// Returns the text before the first backslash, for example "DOMAIN" from "DOMAIN\name".
        /// Without a backslash it returns an empty string, and a null input throws.
        /// </summary>
        public static string getDomainName(string domainUser)
        {
            int index = domainUser.IndexOf("\\");

            if (index > -1)
            {
                return domainUser.Substring(0, index);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the text after the first backslash, for example "name" from "DOMAIN\name". A
        /// value with no backslash also gives an empty string, not the whole input.
        /// </summary>
        public static string getDomainUser(string domainUser)
        {
            int index = domainUser.IndexOf("\\");

            if (index > -1)
            {
                return domainUser.Substring(index + 1, domainUser.Length - (index + 1));
            }

            return string.Empty;
        }
    }    
}
