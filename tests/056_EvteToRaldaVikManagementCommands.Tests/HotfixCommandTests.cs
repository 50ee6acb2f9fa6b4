/*
 * Drives the hotfix commands directly through ICommand.Execute, without an agent. Run turns
 * alternating key/value strings into command parameters and supplies a Context with fixed values.
 * The tests cover copying, deleting and pasting files, downloading and extracting a patch served
 * by a local HttpListener, and extracting an archive that has directory entries. Each test works
 * in its own temporary folder from CreateFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations;
using Xunit;

public class HotfixCommandTests
{
    /// <summary>
    /// Fixed execution context: identifier "agent-1", empty thumbprint, the temp path as install
    /// location, and no endpoints.
    /// </summary>
    private sealed class Context : IExecutionContext
    {
        public string Identifier => "agent-1";
        public string Thumbprint => string.Empty;
        public string InstallLocation => Path.GetTempPath();
        public ManagementEndpoint AlternativeEndpoint => default(ManagementEndpoint);
        /// <summary>
        /// A new empty list is returned on every read.
        /// </summary>
        public IList<ManagementEndpoint> Endpoints => new List<ManagementEndpoint>();
    }

    private static ICommandResult Run(ICommand command, params string[] keysAndValues)
    {
        var parameters = new List<ICommandParameter>();
        // Takes the strings two at a time as key and value. An odd count throws
        // IndexOutOfRangeException on the last key.
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            parameters.Add(new CommandParameter { Key = keysAndValues[i], Value = keysAndValues[i + 1] });
        }

        return command.Execute(new Context(), parameters);
    }

    private static string CreateFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "hotfix-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void CopyCopiesTheSourceAndReportsAMissingOneWithoutError()
    {
        string folder = CreateFolder();
        string source = Path.Combine(folder, "web.config");
        File.WriteAllText(source, "<configuration />");

        var copied = Run(new HotfixCopyCommand(), "Source", source, "Destination", source + ".copy");
        Assert.True(copied.IsSuccessful);
        Assert.Equal("Copy command has successfully completed", copied.ExecutionOutput);
        Assert.Equal("<configuration />", File.ReadAllText(source + ".copy"));

        var missing = Run(new HotfixCopyCommand(), "Source", Path.Combine(folder, "absent"), "Destination", source + ".other");
        // A missing source still counts as successful; only the output text differs.
        Assert.True(missing.IsSuccessful);
        Assert.Equal("Copy command was unsuccessful", missing.ExecutionOutput);
    }

    [Fact]
    public void DeleteRemovesTheFileAndFailsTheOperationForAMissingOne()
    {
        string file = Path.Combine(CreateFolder(), "old.dll");
        File.WriteAllText(file, "x");

        Assert.True(Run(new HotfixDeleteCommand(), "FileName", file).IsSuccessful);
        Assert.False(File.Exists(file));

        var missing = Run(new HotfixDeleteCommand(), "FileName", file);
        // Unlike Copy, Delete fails outright when the file is missing.
        Assert.False(missing.IsSuccessful);
        // The error code is the enum's integer written as a string.
        Assert.Equal(((int)CommandErrorCode.OperationFailed).ToString(), missing.Errors[0].Code);
    }

    [Fact]
    public void PasteCopiesTheArtefactNamedInItsJsonArgumentIntoTheInstallDirectory()
    {
        string repository = CreateFolder(), install = CreateFolder();
        Directory.CreateDirectory(Path.Combine(repository, "bin"));
        File.WriteAllText(Path.Combine(repository, "bin", "a.dll"), "patched");
        // The file is taken from PatchRepository/FileLocation/ArtifactName and placed under
        // InstallDirectory/FileLocation.
        string argument = "{\"PatchRepository\":\"" + repository + "\",\"InstallDirectory\":\"" + install + "\",\"FileLocation\":\"bin\",\"ArtifactName\":\"a.dll\"}";

        var pasted = Run(new PasteCommand(), "CommandId", "paste", "Argument", argument);
        Assert.True(pasted.IsSuccessful);
        Assert.Equal("Success", pasted.ExecutionOutput);
        Assert.Equal("patched", File.ReadAllText(Path.Combine(install, "bin", "a.dll")));

        // The outcome depends on CommandId too: the same argument under "copy" yields "Failure".
        Assert.Equal("Failure", Run(new PasteCommand(), "CommandId", "copy", "Argument", argument).ExecutionOutput);
    }

    [Fact]
    public void PatchBinarySyncExtractsTheDownloadedPatchButRefusesEntriesOutsideTheDestination()
    {
        // One archive with a plain entry, and one whose entry name climbs out of the destination
        // with "../".
        byte[] patch = Zip("a.txt", "new"), hostile = Zip("../evil.txt", "bad");
        // The server thread reads this at each request, so reassigning it changes what the next
        // download gets.
        byte[] served = patch;
        int port = 0;
        HttpListener started = null;
        // The probed port is free only until it is released: another process may take it first.
        for (int attempt = 0; started == null; attempt++)
        {
            // Port 0 lets the system pick a free port, which is read back and released. Attempts 0
            // to 4 retry on failure; the sixth failure is thrown.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var candidate = new HttpListener();
            candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try
            {
                candidate.Start();
                started = candidate;
            }
            catch (Exception e) when (attempt < 5 && (e is SocketException || e is HttpListenerException))
            {
                candidate.Close();
            }
        }
        using (var listener = started)
        {
            // Serves the current bytes of served for any request path. GetContext throws once the
            // listener is closed, which ends the loop.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }

                    context.Response.ContentLength64 = served.Length;
                    context.Response.OutputStream.Write(served, 0, served.Length);
                    context.Response.Close();
                }
            });

            string destination = Path.Combine(CreateFolder(), "patch");
            Directory.CreateDirectory(destination);
            // A leftover file, used to show that the sync clears the destination before
            // extracting.
            File.WriteAllText(Path.Combine(destination, "stale.txt"), "old");
            string argument = "{\"Source\":\"http://127.0.0.1:" + port + "/raldavik.patch\",\"Destination\":\"" + destination + "\"}";

            var synced = Run(new PatchBinarySyncCommand(), "CommandId", "patch-binary-sync", "Argument", argument);
            Assert.True(synced.IsSuccessful);
            Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "a.txt")));
            Assert.False(File.Exists(Path.Combine(destination, "stale.txt")));

            served = hostile;
            var refused = Run(new PatchBinarySyncCommand(), "CommandId", "patch-binary-sync", "Argument", argument);
            Assert.False(refused.IsSuccessful);
            Assert.Equal(((int)CommandErrorCode.ExecutionFailed).ToString(), refused.Errors[0].Code);
            // "../evil.txt" would resolve into the parent of destination, so that is where its
            // absence is checked.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(destination), "evil.txt")));
        }
    }

    [Fact]
    public void ExtractToFolderTakesAnArchiveWithDirectoryEntries()
    {
        string folder = CreateFolder(), zip = Path.Combine(folder, "raldavik.patch");
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            // An entry name ending in "/" is a directory entry with no content.
            archive.CreateEntry("bin/");
            using (var writer = new StreamWriter(archive.CreateEntry("bin/a.dll").Open()))
            {
                writer.Write("patched");
            }
        }

        EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper.FileHelper.ExtractToFolder(zip, Path.Combine(folder, "out"));
        Assert.Equal("patched", File.ReadAllText(Path.Combine(folder, "out", "bin", "a.dll")));
    }

    private static byte[] Zip(string entryName, string content)
    {
        using (var stream = new MemoryStream())
        {
            // The archive must be disposed before ToArray, so its closing records are in the
            // stream.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
            {
                writer.Write(content);
            }

            return stream.ToArray();
        }
    }
}
