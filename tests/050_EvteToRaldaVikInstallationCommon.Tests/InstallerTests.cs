/*
 * Tests the installer helpers: filling command-line templates from named values, running a config
 * tool with its embedded properties file, running child processes, and normalizing paths. Each
 * test works in a fresh, uniquely named temp folder. CommandLineInstallerBaseClass.BatchHistory is
 * static and shared by all tests, so assertions on it only look for text they added. The process
 * tests run the call on a task with a timeout, so a hang fails the test instead of stalling the
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvteTo.RaldaVik.Installation.Common;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV while loading types or references) when the test classes,
// all started at once on their own threads, load them at the same moment: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class InstallerTests
{
    [Fact]
    public void AgentSetupCommandIsFilledFromTheInstallerValuesAndHidesPasswords()
    {
        string folder = CreateFolder();
        // Dictionary() turns the ten positional values into named entries; the Xen-only entries
        // and the log folder are added afterwards.
        var values = new AgentTemplateValues<string, string, string, string, string, string, string, string, string, string>(
            folder, "C:\\Agents\\xen1", "web01:443", "ms01:443", "corp\\svc", "Svc#Pass1", "xen1", "inst-1", folder, "Install-xen1-Agent.log").Dictionary();
        values.Add("XEN_AGENT_USERNAME", "root");
        values.Add("XEN_AGENT_PASSWORD", "Xen#Pass2");
        values.Add(CommandVariables.LogFolder, folder);

        var installer = new CommandLineInstallerBaseClass(true, "vCAC-XenAgent-Setup", "vCAC-xenAgent-Setup.Template.txt", "vCAC-xenAgent-Setup.Comment.txt");
        installer.Add(values);

        // Passwords appear in the filled command line but must not appear in BatchHistory.
        Assert.True(installer.ProcessTemplateAndInstall());
        Assert.Contains("AGENT_NAME=\"xen1\"", installer.CommandLineTemplate);
        Assert.Contains("AGENT_SERVERUSERPASSWORD=\"Svc#Pass1\"", installer.CommandLineTemplate);
        Assert.Contains("XEN_AGENT_USERNAME=\"root\"", installer.CommandLineTemplate);
        // No {{name}} placeholder may remain, which means every placeholder in the template found
        // a value.
        Assert.DoesNotMatch(@"\{\{\w+\}\}", installer.CommandLineTemplate);

        // This history also holds commands from earlier tests, which is why only Contains and
        // DoesNotContain are used here.
        string history = CommandLineInstallerBaseClass.BatchHistory.ToString();
        Assert.Contains("AGENT_MANAGERSERVICENAME=\"ms01:443\"", history);
        Assert.DoesNotContain("Svc#Pass1", history);
        Assert.DoesNotContain("Xen#Pass2", history);
    }

    [Fact]
    public void ConfigToolRunsWithItsPropertiesFileInTheInstallerFolder()
    {
        string folder = CreateFolder();
        var installer = new CommandLineInstallerBaseClass(true, "vCAC-Server-Custom-Database-ConfigTool", "vCAC-Server-Custom-Database-ConfigTool.Template.txt", "vCAC-Server-Custom-Database-ConfigTool.Comment.txt");
        installer.Add(new Dictionary<string, object>
        {
            { "VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR", folder },
            { "VCAC_SERVER_DATABASE_NAME", "vra" },
            { InstallationHelper.LogFolderPathPropertyName, folder },
            { "VCAC_INSTALL_LOG_FILENAME", "vCAC-Config.log" },
            { "VCAC_CONFIG_TOOL_DESTINATION_PATH", folder }
        });

        // The properties file is read as an embedded resource of the library assembly, not from
        // disk.
        Assert.True(installer.Config("ConfigToolProperties.vCAC-Server-Database-ConfigTool.xml", typeof(CommandLineInstallerBaseClass).Assembly));
        // The path is joined with a backslash on every OS, matching the Windows-style command
        // recorded in the history.
        Assert.Contains(folder + "\\ConfigToolProperties.vCAC-Server-Database-ConfigTool.xml", CommandLineInstallerBaseClass.BatchHistory.ToString());
        // No .xml file is left in the installer folder once Config returns.
        Assert.Empty(Directory.GetFiles(folder, "*.xml"));
    }

    [Fact]
    public void ExecuteProgramWithWaitReturnsTheOutputOfAChildThatWritesMoreThanThePipeHolds()
    {
        string output = null;
        // 200000 bytes is far more than a typical pipe buffer holds, so if the output were not
        // drained while waiting, the child would block and ExecuteProgram would never return.
        var run = Task.Run(() => InstallationHelper.ExecuteProgram("/bin/sh", "-c \"yes x | head -c 200000\"", message => output = message, wait: true));

        Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "ExecuteProgram did not return");
        Assert.NotNull(run.Result);
        // The callback receives the whole output as one string: head -c counts bytes, so the
        // repeated "x\n" lines total exactly 200000 characters.
        Assert.Equal(200000, output.Length);
    }

    [Fact]
    public void ExecuteProgramWithWaitReturnsWhenTheChildWritesMuchToItsErrorStream()
    {
        // The same volume goes to the error stream instead; echo done makes the shell exit with 0
        // once writing finishes, and that exit code is what gets checked.
        var run = Task.Run(() => InstallationHelper.ExecuteProgram("/bin/sh", "-c \"yes x | head -c 200000 1>&2; echo done\"", null, wait: true));

        Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "ExecuteProgram did not return");
        Assert.Equal(0, run.Result.ExitCode);
    }

    [Fact]
    public void NormalizePathTurnsARelativePathIntoAFullPath()
    {
        // A relative path is resolved against the current directory.
        Assert.Equal(Path.Combine(Environment.CurrentDirectory, "Website"), InstallationHelper.NormalizePath("Website"));
    }

    private static string CreateFolder()
    {
        // Windows always defines TEMP; the installers read it for TEMP_FOLDER.
        if (Environment.GetEnvironmentVariable("TEMP") == null)
        {
            Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
        }

        // A new GUID per call keeps tests from sharing files; the folder is not deleted
        // afterwards.
        string folder = Path.Combine(Path.GetTempPath(), "installation-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
