/*
 * Windows Installer custom actions for the Design Kit check the developer license file, copy it
 * into the install directory, run the database setup script through sqlcmd and set the
 * VisualStudioAddin feature row by product type. CheckCDKDeveloperLicFile reports its result only
 * through the INVALID_CDK_LIC_FILE property ("0" valid, "1" invalid) and always returns Success.
 * The two Setup methods copy session properties into CustomActionData and pass it to a named
 * action through DoAction. CopyDeveloperLicenseFile and SqlExecutionAction read only
 * CustomActionData, so their keys must match the ones the Setup methods write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WellaNor.LicensingModel;
using Microsoft.Deployment.WindowsInstaller;
using WellaNor.Licensing.Model.Client;

namespace CDK.UnifiedInstaller.CustomAction
{
    /// <summary>
    /// Installer Custom Actions available for the Design Kit
    /// </summary>
    public class CDKInstallerCA
    {
        /// <summary>
        /// Name for License file.
        /// </summary>
        private const string CDKLicenseFileName = "CDK.lic.xml";

        /// <summary>
        /// Size of generated keypair.
        /// </summary>
        private const int KeySize = 2048;

        /// <summary>
        /// Version number of license format.
        /// </summary>
        private const string licenseVersion = "1.0";

        /// <summary>
        /// Name of the Product specific to the Licensing
        /// </summary>
        private const string productName = "WellaNor Workflow Designer";

        /// <summary>
        /// Version of the Product specific to the Licensing
        /// </summary>
        private const string productVersion = "5.1";

        /// <summary>
        /// The format string for expired date.
        /// </summary>
        private const string expiredDateFormat = @"yyyy-MM-dd";

        private const int RETRY_MAX = 120000;
        private const int RETRY_DELAY = 5000;

        /// <summary>
        /// Custom action to validate the CDK predev license file.
        /// </summary>
        [CustomAction]
        public static ActionResult CheckCDKDeveloperLicFile(Session session)
        {
            /// this string should be major(dot)minor of version.  Ex. 1.0
            string prodVersion = Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor;
            // Cleared up front so a "1" left by an earlier run of this action does not survive a
            // later successful check.
            session["INVALID_CDK_LIC_FILE"] = "0";

            string fileName = session["CDK_LIC_FILE"].Trim();
            if (String.IsNullOrEmpty(fileName))
            {
                session["INVALID_CDK_LIC_FILE"] = "1";
                // An empty path is reported only through the flag; the action still succeeds, so
                // the install is not stopped here.
                return ActionResult.Success;
            }

            try
            {
                if (File.Exists(fileName))
                {
                    // The general license check runs first, and the DeveloperEdition feature is
                    // checked only for a license that passes it, against the same product name and
                    // version.
                    if (LicenseHelpers.IsValid(fileName, productName, prodVersion))
                    {
                        if (LicenseHelpers.IsLicensedFeature(LicenseFeatures.DeveloperEdition.ToString(), fileName, productName, prodVersion))
                        {
                            session["INVALID_CDK_LIC_FILE"] = "0";
                        }
                        else
                        {
                            session.Log("Error: CDK Developer Edition requires feature {0}", LicenseFeatures.DeveloperEdition.ToString());
                            session["INVALID_CDK_LIC_FILE"] = "1";
                        }
                    }
                    else
                    {
                        session.Log("Error: Initializing license {0} failed.", fileName);
                        session["INVALID_CDK_LIC_FILE"] = "1";
                    }
                }
                else
                {
                    session.Log("Error: License file {0} does not exist.", fileName);
                    session["INVALID_CDK_LIC_FILE"] = "1";
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the file or license checks counts as an invalid license
                // rather than failing the action.
                session.Log("Error: Exception thrown during license file check.  Message: {0}",ex.ToString());
                session["INVALID_CDK_LIC_FILE"] = "1";
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Custom Action to copy the license file specified on the Predev Installation License page to the 
        /// install directory as CDK.lic.  This is a virtually deferred action and is called after SetupExecuteAction
        /// in the InstallUISequence of the Predev Wizard.  
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult SetupCopyDeveloperLicenseFileAction(Session session){
            try
            {
                CustomActionData customActionData = new CustomActionData();
                // The properties are read here and carried in CustomActionData, because the copy
                // action reads nothing from session properties directly.
                customActionData["INSTALL_ROOT"] = session["INSTALLLOCATION"];
                customActionData["CDK_LIC_FILE"] = session["CDK_LIC_FILE"].Trim();
                // The keys INSTALL_ROOT and CDK_LIC_FILE must match the ones
                // CopyDeveloperLicenseFile reads.
                session.DoAction("CopyDeveloperLicenseFileCA", customActionData);
            }
            catch (System.Exception ex)
            {
                session.Log("Error: Exception thrown during license file copy action setup.  Message: {0}", ex.ToString());
                // Setup errors return UserExit, which ends the install as a cancellation, while
                // SetupSqlExecutionAction returns Failure in the same case.
                return ActionResult.UserExit;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Custom action to copy the predev license file to the install directory during installation.
        /// </summary>
        [CustomAction]
        public static ActionResult CopyDeveloperLicenseFile(Session session)
        {
            string install_root = session.CustomActionData["INSTALL_ROOT"];
            string fileName = session.CustomActionData["CDK_LIC_FILE"];

            try
            {
                FileInfo licenseFile = new FileInfo(fileName);
                // The copy always lands under the fixed name in CDKLicenseFileName and overwrites
                // any existing copy; C:\lic\dev.xml becomes INSTALL_ROOT\CDK.lic.xml.
                licenseFile.CopyTo(Path.Combine(install_root, CDKLicenseFileName), true);
            }
            catch (System.Exception ex)
            {
                // ServiceNotification makes the message box show on the active desktop even when
                // the action runs outside the installer's UI process.
                MessageBox.Show(String.Format("Error: Failed copying license file: {0}. Error:{1}", fileName, ex.ToString()), CdkUnifiedInstallerCAResources.CDKSetupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                return ActionResult.UserExit;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Custom action to setup the deferred SqlExecutionActionCA.
        /// </summary>
        [CustomAction]
        public static ActionResult SetupSqlExecutionAction(Session session)
        {
            try
            {
                // These keys must match the ones SqlExecutionAction reads from CustomActionData.
                CustomActionData customActionData = new CustomActionData
                {
                    ["INSTALL_ROOT"] = session["INSTALLLOCATION"],
                    ["USE_WINDOWS_AUTHENTICATION"] = session["USE_WINDOWS_AUTHENTICATION"],
                    ["DATABASE_SERVER"] = session["DATABASE_SERVER"],
                    ["DATABASE_NAME"] = session["DATABASE_NAME"],
                    ["DATABASE_USER"] = session["DATABASE_USER"],
                    ["DATABASE_PASSWORD"] = session["DATABASE_PASSWORD"],
                    ["DATABASE_CONNECT_PARAM"] = session["DATABASE_CONNECT_PARAM"]
                };
                /// This will execute the custom action "SqlExecutionActionCA" out of the InstallExecuteSequence
                session.DoAction("SqlExecutionActionCA", customActionData);
            }
            catch (System.Exception ex)
            {
                session.Log(string.Format("Custom action SetupSqlExecutionAction() execution error: {0}", ex.ToString()));
                // Unlike the license copy setup, a failure here returns Failure rather than
                // UserExit.
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
        /// <summary>
        /// Custom action to drive the executing of the database install at the end of the installer following
        /// completion of the InstallExecuteSequence
        /// </summary>
        [CustomAction]
        public static ActionResult SqlExecutionAction(Session session)
        {
            string install_root = session.CustomActionData["INSTALL_ROOT"];
            string use_windows_authentication = session.CustomActionData["USE_WINDOWS_AUTHENTICATION"];
            // Server, name, user and password are trimmed; the install root and the connect
            // parameter are used exactly as given.
            string database_server = session.CustomActionData["DATABASE_SERVER"].Trim();
            string database_name = session.CustomActionData["DATABASE_NAME"].Trim();
            string database_user = session.CustomActionData["DATABASE_USER"].Trim();
            string database_password = session.CustomActionData["DATABASE_PASSWORD"].Trim();
            string database_connect_param = session.CustomActionData["DATABASE_CONNECT_PARAM"];
            // The script is expected in the install root, so the files must already be installed
            // before this action runs.
            string sqlScript = Path.Combine(install_root, "CDKDeveloperEdition.sql");
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "sqlcmd";
                process.StartInfo.LoadUserProfile = true; // This needs to be here, otherwise the called sqlcmd will hang.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                // Double quotes are stripped from the server and database names so they stay
                // inside their quoted arguments, so my"srv becomes -S "mysrv". The connect
                // parameter is appended unquoted as given. With -b, sqlcmd ends with a nonzero
                // exit code when a script error occurs.
                process.StartInfo.Arguments = string.Format("-S \"{0}\" -d \"{1}\" -i \"{2}\" {3} -b", database_server.Replace("\"", string.Empty), database_name.Replace("\"", string.Empty), sqlScript, database_connect_param);
                process.Start();

                StringBuilder sb = new StringBuilder();
                // Standard output is read to the end before WaitForExit; waiting first could block
                // once the redirected output buffer fills. Lines are joined with no separator.
                while (!process.StandardOutput.EndOfStream)
                {
                    sb.Append(process.StandardOutput.ReadLine());
                }
                session.Log(sb.ToString());
                process.WaitForExit();
                int exit_code = process.ExitCode;

                // A nonzero exit code, including one caused by a script error under -b, shows the
                // support message and stops the install as a user exit.
                if (exit_code != 0)
                {
                    MessageBox.Show(String.Format(CdkUnifiedInstallerCAResources.CDKSetupSupportMessage), CdkUnifiedInstallerCAResources.CDKSetupDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    return ActionResult.UserExit;
                }
            }
            catch (System.Exception ex)
            {
                // Start-up errors, such as sqlcmd not being found on the path, are logged and end
                // the install the same way.
                session.Log(ex.ToString());
                return ActionResult.UserExit;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Disables the Visual Studio Addin feature if running in IaC mode
        /// </summary>
        [CustomAction]
        public static ActionResult DisableVsAddinFeature(Session session)
        {
            string cdkInstallMode = session["CDKINSTALLMODE"];

            // The comparison ignores case, so "CDK" or "cdk" mode overrides any product type
            // chosen earlier.
            if (string.Compare(cdkInstallMode, "cdk", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                //Default to CDK if installing using the .Net DLL
                session["CDK_PRODUCT_TYPE_SELECTION"] = "CDK";
            }

            string cdkProductType = session["CDK_PRODUCT_TYPE_SELECTION"];
            try
            {
                // Only "DesignCenter" (any case) sets RuntimeLevel to 0; every other value,
                // including an empty one, sets it to 1.
                if (string.Compare("DesignCenter", cdkProductType, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    session.Database.Execute("UPDATE Feature SET RuntimeLevel=0 WHERE Feature='VisualStudioAddin'");
                    session.Log("Removed VisualStudioAddin feature");
                }
                else
                {
                    session.Database.Execute("UPDATE Feature SET RuntimeLevel=1 WHERE Feature='VisualStudioAddin'");
                    session.Log("Added VisualStudioAddin feature");
                }
            }
            catch (Exception exception)
            {
                // A failed update is only logged; the action still returns Success and the Feature
                // row keeps its previous value.
                session.Log("DEBUG: Failed to set VisualStudioAddin feature.  Error {0}", exception.ToString());
            }

            return ActionResult.Success;
        }
    }
}
