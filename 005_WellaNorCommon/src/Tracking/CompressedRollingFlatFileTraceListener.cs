/*
 * Writes trace data to a flat file and, before each write, checks whether the file is due to roll
 * over by size or by time. A roll closes the writer, moves the file to a timestamped archive
 * beside it, reopens a new file under the original name, schedules the next timed roll, and then
 * compresses or deletes older archives. Rolls therefore happen only when something is written.
 */
namespace WellaNor.Common.Tracking
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
    using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

    /// <summary>
    /// Flat file listener that rolls the file over by size and/or interval. A rolled file is
    /// renamed with the timestamp pattern; archives beyond MaxArchivedFiles are gzip-compressed and
    /// archives beyond RollsToKeep are deleted (both counts include the current file; 0 keeps every
    /// archive, and a MaxArchivedFiles of 0 compresses every archive).
    /// </summary>
    [ConfigurationElementType(typeof(CompressedRollingFlatFileTraceListenerData))]
    public class CompressedRollingFlatFileTraceListener : FlatFileTraceListener
    {
        private readonly int rollSizeKB;
        private readonly string timestampPattern;
        private readonly RollFileExistsBehavior rollFileExistsBehavior;
        private readonly RollInterval rollInterval;
        private readonly int rollsToKeep;
        private readonly int maxArchivedFiles;
        /// <summary>
        /// Null when the interval matches no case, which turns off time-based rolling. It is
        /// counted from the file's creation time at start-up and from each roll afterwards.
        /// </summary>
        private DateTime? nextRollTime;

        public CompressedRollingFlatFileTraceListener(string fileName, string header, string footer, ILogFormatter formatter,
            int rollSizeKB, string timestampPattern, RollFileExistsBehavior rollFileExistsBehavior, RollInterval rollInterval,
            int rollsToKeep, int maxArchivedFiles)
            : base(fileName, header, footer, formatter)
        {
            this.rollSizeKB = rollSizeKB;
            // A null or empty pattern falls back to a date pattern, so several rolls on one day
            // need the Increment rule below to get distinct names.
            this.timestampPattern = string.IsNullOrEmpty(timestampPattern) ? "yyyy-MM-dd" : timestampPattern;
            this.rollFileExistsBehavior = rollFileExistsBehavior;
            this.rollInterval = rollInterval;
            this.rollsToKeep = rollsToKeep;
            this.maxArchivedFiles = maxArchivedFiles;
            this.nextRollTime = NextRollTime(File.GetCreationTime(FilePath));
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            if (ShouldRoll())
            {
                Roll();
            }

            base.TraceData(eventCache, source, eventType, id, data);
        }

        private bool ShouldRoll()
        {
            var info = new FileInfo(FilePath);
            // A missing or empty file never rolls, so quiet periods don't produce empty archives.
            if (!info.Exists || info.Length == 0)
            {
                return false;
            }

            // The limit is in kilobytes and is multiplied as a long so that large limits can't
            // overflow int. For example, rollSizeKB 1024 rolls once the file reaches 1,048,576
            // bytes, and a value of 0 or less turns the size check off.
            return (rollSizeKB > 0 && info.Length >= rollSizeKB * 1024L) ||
                   (nextRollTime.HasValue && DateTime.Now >= nextRollTime.Value);
        }

        private void Roll()
        {
            Writer.Close();
            var folder = Path.GetDirectoryName(FilePath);
            var baseName = Path.GetFileNameWithoutExtension(FilePath);
            var extension = Path.GetExtension(FilePath);
            // For app.log the archive is app.<timestamp>.log, formatted with the invariant
            // culture.
            var archive = Path.Combine(folder, baseName + "." + DateTime.Now.ToString(timestampPattern, CultureInfo.InvariantCulture) + extension);
            if (rollFileExistsBehavior == RollFileExistsBehavior.Increment)
            {
                var stem = archive.Substring(0, archive.Length - extension.Length);
                // Tries app.<timestamp>.1.log, then .2.log and so on, until neither a plain nor a
                // .gz file has the name, so a name whose archive was already compressed is never
                // reused.
                for (var sequence = 1; File.Exists(archive) || File.Exists(archive + ".gz"); sequence++)
                {
                    archive = stem + "." + sequence.ToString(CultureInfo.InvariantCulture) + extension;
                }
            }
            else
            {
                // Any other behaviour overwrites. An existing archive of that name, plain or
                // compressed, is removed so the move can't collide.
                File.Delete(archive);
                File.Delete(archive + ".gz");
            }

            File.Move(FilePath, archive);
            Writer = OpenWriter(FilePath);
            nextRollTime = NextRollTime(DateTime.Now);
            // Runs after the move, so the new archive counts toward the limits.
            PurgeArchives(folder, baseName, extension);
        }

        /// <summary>Compresses the older plain archives and deletes the oldest beyond the counts kept.</summary>
        private void PurgeArchives(string folder, string baseName, string extension)
        {
            var archives = new DirectoryInfo(folder).GetFiles(baseName + ".*")
                .Where(f => !string.Equals(f.FullName, FilePath, StringComparison.OrdinalIgnoreCase) &&
                            (f.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase) || f.Name.EndsWith(extension + ".gz", StringComparison.OrdinalIgnoreCase)))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .ToList();

            for (var i = 0; i < archives.Count; i++)
            {
                // Index 0 is the newest archive. With rollsToKeep 3, indices 0 and 1 stay and
                // everything from index 2 on is deleted, leaving two archives plus the live file.
                if (rollsToKeep > 0 && i >= rollsToKeep - 1)
                {
                    archives[i].Delete();
                }
                else if (i >= maxArchivedFiles - 1 && !archives[i].Name.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
                {
                    // With maxArchivedFiles 2, archives from index 1 on are gzipped and only the
                    // newest stays plain. A value of 0 makes the bound -1, so every archive is
                    // compressed. Files already ending in .gz are skipped.
                    Compress(archives[i]);
                }
            }
        }

        private static void Compress(FileInfo file)
        {
            var target = file.FullName + ".gz";
            using (var input = file.OpenRead())
            using (var output = new GZipStream(File.Create(target), CompressionMode.Compress))
            {
                input.CopyTo(output);
            }

            // Copying the original write time keeps the compressed file in its place in the
            // newest-first order on later purges.
            File.SetLastWriteTimeUtc(target, file.LastWriteTimeUtc);
            file.Delete();
        }

        private DateTime? NextRollTime(DateTime from)
        {
            switch (rollInterval)
            {
                case RollInterval.Minute: return from.AddMinutes(1);
                case RollInterval.Hour: return from.AddHours(1);
                case RollInterval.Day: return from.AddDays(1);
                case RollInterval.Week: return from.AddDays(7);
                case RollInterval.Month: return from.AddMonths(1);
                case RollInterval.Year: return from.AddYears(1);
                // Midnight rolls at the start of the next day, unlike Day, which rolls 24 hours
                // after the given time.
                case RollInterval.Midnight: return from.Date.AddDays(1);
                default: return null;
            }
        }
    }
}
