/*
 * Writes through the static Logs API and then reads the files that the App.config listeners
 * produced under the "logs" folder of the base directory. Files are opened with shared access
 * because the listeners may still hold them open. Both tests share the static handler and the same
 * log files, which is why parallel runs are disabled. Each test clears WriteToLogHandler first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using WellaNor.Common.Tracking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.Common.Tests
{
    /// <summary>Logs goes through the logging block configured in App.config to its file listeners.</summary>
    public class LogsTests
    {
        private static string LogFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs"); }
        }

        private static string ReadShared(string path)
        {
            // ReadWrite and Delete sharing let the open succeed while a listener still has the
            // file open for writing or is rolling it.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void WritesReachTheConfiguredFileByCategoryAndLevel()
        {
            // WriteToLogHandler is static and shared between tests, so each test clears it before
            // writing.
            Logs.WriteToLogHandler = null;
            // A unique tag picks this run's lines out of a file that keeps growing across runs.
            var tag = Guid.NewGuid().ToString("N");

            Logs.WriteInfo("info", tag, 42);
            Logs.WriteCustom("Warning", "custom", tag);
            Logs.WriteErrorFormatted("error {0}", tag);
            Logs.WriteDebug("debug", tag);

            // Lines are split on '\n', so each can keep a trailing '\r' from CRLF endings, which
            // the check below trims.
            var lines = ReadShared(Path.Combine(LogFolder, "common.log")).Split('\n').Where(l => l.Contains(tag)).ToList();
            var thread = Thread.CurrentThread.ManagedThreadId;
            // An expected line looks like "Information|Info|[<thread id>] [" followed by more
            // text, ending in "] info <tag> 42". The message parts are joined with spaces.
            Assert.Contains(lines, l => l.StartsWith("Information|Info|[" + thread + "] [", StringComparison.Ordinal) && l.TrimEnd('\r').EndsWith("] info " + tag + " 42", StringComparison.Ordinal));
            Assert.Contains(lines, l => l.StartsWith("Warning|Warning|", StringComparison.Ordinal) && l.Contains("custom " + tag));
            Assert.Contains(lines, l => l.StartsWith("Error|Error|", StringComparison.Ordinal) && l.Contains("error " + tag));
            // The Debug source passes Information and above only, so the Verbose entry is dropped.
            Assert.DoesNotContain(lines, l => l.Contains("debug " + tag));
        }

        [Fact]
        public void TheRollingListenerRollsCompressesAndPurgesArchives()
        {
            Logs.WriteToLogHandler = null;
            var folder = Path.Combine(LogFolder, "rolling");
            // Each entry carries a 700-character filler so that eight writes are enough to force
            // several rolls of roll.log.
            var filler = new string('x', 700);

            for (var i = 0; i < 8; i++)
            {
                Logs.WriteCustom(System.Diagnostics.TraceEventType.Information, "Rolling", i, filler);
            }

            // File names are compared without paths; roll.log is the current file and every other
            // file counts as an archive.
            var files = Directory.GetFiles(folder).Select(Path.GetFileName).ToList();
            var archives = files.Where(f => f != "roll.log").ToList();
            Assert.Contains("roll.log", files);
            // rollsToKeep = 4 and maxArchivedFiles = 2 both count the current file.
            Assert.Equal(3, archives.Count);
            // Exactly one archive stays uncompressed as .log, while the other two are
            // gzip-compressed.
            Assert.Single(archives, f => f.EndsWith(".log", StringComparison.Ordinal));
            Assert.Equal(2, archives.Count(f => f.EndsWith(".log.gz", StringComparison.Ordinal)));
            // The current file holds the last entry, index 7, so the older entries were rolled
            // out.
            Assert.Contains("] 7 " + filler, ReadShared(Path.Combine(folder, "roll.log")));
        }
    }
}
