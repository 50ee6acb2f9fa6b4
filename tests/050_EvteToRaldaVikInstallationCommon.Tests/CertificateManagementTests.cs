/*
 * Checks that re-initiating trust reads the database connection from the web site's web.config,
 * which it finds through registry values, and passes each part of it to a config tool as a
 * separate argument. The test builds its own registry and folder tree and writes a web.config
 * whose password holds a double quote and ends in a backslash. It places an executable script in
 * the data folder's Cafe subfolder that records every argument it receives on its own line. It
 * then compares the recorded arguments with the expected list and removes the registry keys in a
 * finally block.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using EvteTo.RaldaVik.Installation.Common;
using Microsoft.Win32;
using Xunit;

public class CertificateManagementTests
{
    /// <summary>
    /// Parent of both subkeys the test creates, so deleting this one tree removes all of them.
    /// </summary>
    private const string ServerKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server";

    [Fact]
    public void ReinitiateTrustPassesASqlPasswordWithAQuoteOrEndingBackslashAsOneArgument()
    {
        // Mono's registry in a folder of its own (read at the first registry access).
        string folder = Path.Combine(Path.GetTempPath(), "reinitiate-trust-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
        string web = Directory.CreateDirectory(Path.Combine(folder, "web")).FullName;
        string cafe = Directory.CreateDirectory(Path.Combine(folder, "data", "Cafe")).FullName;
        using (var key = Registry.LocalMachine.CreateSubKey(ServerKey + @"\ModelManagerWeb"))
        {
            key.SetValue("WebsiteName", "portal");
            key.SetValue("InstallRootPath", web);
        }

        using (var key = Registry.LocalMachine.CreateSubKey(ServerKey + @"\ModelManagerData"))
        {
            key.SetValue("InstallRootPath", Path.Combine(folder, "data"));
        }

        // A double quote and a trailing backslash both break naive Windows command-line quoting,
        // because a backslash before a closing quote escapes it; the builder quotes the value so
        // the connection string still parses back to the same password.
        var connection = new SqlConnectionStringBuilder { DataSource = "db01", InitialCatalog = "vra", UserID = "sa", Password = "pa\"ss\\" };
        new XElement("configuration", new XElement("connectionStrings", new XElement("add",
            new XAttribute("name", "vcac-repository"), new XAttribute("connectionString", connection.ConnectionString)))).Save(Path.Combine(web, "web.config"));

        // The Vcac-Config stand-in writes the arguments it gets, one a line.
        string tool = Path.Combine(cafe, "Vcac-Config.exe");
        string arguments = Path.Combine(folder, "arguments.txt");
        // printf '%s\n' "$@" prints each positional argument on its own line, so a password that
        // got split or merged would change the length of the array read back below.
        File.WriteAllText(tool, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + arguments + "'\n");
        // Waiting makes sure the script is executable before the logic tries to run it.
        Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();

        try
        {
            // The first argument must reappear unchanged after -tp, comma included.
            Assert.True(CertificateManagementLogic.ReinitiateTrustWithAppliance("AB,CD", null));
            Assert.Equal(
                new[] { "UpdateServerCertificates", "-d", "vra", "-s", "db01", "-su", "sa", "-sp", "pa\"ss\\", "-tp", "AB,CD", "-v" },
                File.ReadAllLines(arguments));
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(ServerKey);
        }
    }
}
