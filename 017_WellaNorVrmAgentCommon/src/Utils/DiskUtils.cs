/*
 * Prepares and runs disk work on the local Windows machine: reading disk and drive-letter data
 * through WMI, writing diskpart scripts to temp files, and running diskpart or format as console
 * processes. The script builders take GuestDisk settings and return the script path through an out
 * parameter; ExecuteDiskPart then runs that path, so building comes first and the caller keeps the
 * temp file. ReAssignLocalDiskLetters builds and runs its own one-volume scripts, and
 * CreatePartitionScript writes DiskSizeMB and PartitionSizeMb back into the disks it is given.
 */
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading;
namespace WellaNor.Vrm.Agent.Common.Utils
{
    public class DiskUtils
    {
        /// <summary>
        /// Formats a partition
        /// </summary>
        /// <param name="Label"></param>
        /// <param name="Letter"></param>
        /// <param name="FS"></param>
        /// <returns></returns>
        public static bool FormatDrive(string Label, DiskDriveLetter Letter, FileSystemType FS, string formatOptions)
        {
            DriveInfo dr;
            try
            {
                // The enum name is passed as the drive name; a value DriveInfo cannot read as a
                // drive letter throws and ends here with false.
                dr = new DriveInfo(Letter.ToString());
            }
            catch
            {
                Logs.WriteError("[Format Drive] - Unable to format " + Letter.ToString() + " (Drive was not found)");
                return false;
            }

            // Remove whitespace in the label
            Label = Label.Replace(" ", string.Empty);


            // Label must be non-null, as Replace runs outside any try; spaces are removed because
            // /v: takes the label unquoted, so Data Disk would split into two arguments and
            // becomes DataDisk.
            Logs.WriteInfo("Executing Format...");
            
            int exitCode;
            string diskPartOutput;                           
            // /q makes the format quick and not a full format
            string cmdArgs = string.Format("{0}: /fs:{1} /q /v:{2} /y {3}", Letter, FS, Label, formatOptions);

            Logs.WriteInfo("Format Command: Format " + cmdArgs);
            // With Letter E, an FS named NTFS, label Data and empty formatOptions the arguments
            // are E: /fs:NTFS /q /v:Data /y plus a trailing space; a failed launch or a non-zero
            // exit code both return false with the output logged.
            if (!SystemUtils.RunConsoleApp("format", cmdArgs, Path.GetTempPath(), CommonSettings.Timeouts.formatTimeout, out exitCode, out diskPartOutput) || exitCode != 0)
            {
                Logs.WriteError(string.Format("[Format Drive] - failed, ExitCode={0}, CommandArgs={1}, Output={2}", 
                    exitCode, cmdArgs, diskPartOutput));
                return false;
            }

            return true;
        }

        public static ulong GetPhysicalDiskSize(int diskID)
        {
            // Stays 0 when no disk has that index, which CreatePartitionScript treats as a missing
            // disk.
            ulong diskSize = 0;
            // The C# escapes leave \\\\.\\PHYSICALDRIVE in the WQL text, which WQL reads as
            // \\.\PHYSICALDRIVE, so disk 2 is matched as \\.\PHYSICALDRIVE2.
            ManagementObjectSearcher Searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive where DeviceId='\\\\\\\\.\\\\PHYSICALDRIVE" + diskID.ToString() + "'");
            foreach (ManagementObject WmiDisk in Searcher.Get())
            {
                // Size is in bytes; if several disks matched, the last one wins.
                diskSize = (ulong)WmiDisk["Size"];
            }

            return diskSize;
        }


        /// <summary>
        /// Execute diskpart.exe passing a script name as the only parameter
        /// </summary>
        /// <param name="diskPartScriptName"></param>
        /// <returns></returns>
        public static bool ExecuteDiskPart(string diskPartScriptName)
        {
            return ExecuteDiskPart(diskPartScriptName, null);
        }

        /// <summary>
        /// Execute diskpart.exe passing a script name as the only parameter given an optional alternate program to run
        /// </summary>
        /// <param name="diskPartScriptName"></param>
        /// <param name="program">
        /// Optional parameter specifying the program to run, e.g. a simulation program for testing purposes.
        /// If not specified defaults to DiskPart.exe
        /// </param>
        /// <returns></returns>
        public static bool ExecuteDiskPart(string diskPartScriptName, string program)
        {
            string diskPartOutput;
            int exitCode;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            if (string.IsNullOrEmpty(program))
                program = "DiskPart.exe";

            Logs.WriteInfo(string.Format("Executing {0}...", program));
            // The script path is quoted so a path with spaces stays one argument; diskpart runs
            // from the system directory under the configured timeout.
            if (SystemUtils.RunConsoleApp(program, "/s " + string.Format("\"{0}\"", diskPartScriptName), Environment.SystemDirectory, CommonSettings.Timeouts.diskPartTimeout, out exitCode, out diskPartOutput))
            {
                stopWatch.Stop();
                // True only when the process runs and exits with 0; elapsed time is logged in
                // minutes rounded to two places, e.g. 90 seconds as 1.5.
                if (exitCode == 0)
                {
                    Logs.WriteInfo("[DiskPart] - Execute DiskPart Successfully in " + Math.Round(stopWatch.Elapsed.TotalMinutes, 2) + " mins");
                    return true;
                }
                else
                {
                    Logs.WriteError(string.Format("[DiskPart] - Execute DiskPart failed with ExitCode={0}, elapsed time {1} mins, details: {2}",
                        exitCode, Math.Round(stopWatch.Elapsed.TotalMinutes, 2), diskPartOutput));
                    return false;
                }
            }

            stopWatch.Stop();
            Logs.WriteError("[DiskPart] - Unable to start DiskPart.exe process: " + diskPartOutput);
            return false;
        }

        /// <summary>
        /// Create a Diskpart script with disk letter assignments. This is useful to perform a reassignment
        /// without handling a list of disks.
        /// </summary>
        /// <param name="Disks"></param>
        /// <param name="ScriptName"></param>
        /// <returns></returns>
        public static bool CreateDiskAssignmentScript(List<GuestDisk> Disks, out string ScriptName)
        {
            // The temp file is created here and left for the caller to run and remove; the result
            // is always true, as a write error throws instead.
            ScriptName = Path.GetTempFileName();
            StreamWriter DiskPartScript = new StreamWriter(ScriptName);
            foreach(GuestDisk Disk in Disks)
            {
                Logs.WriteInfo(string.Format("[Disk Letter Assignment] Disk[{0}] Letter[{1}]", Disk.ID, Disk.DriveLetter));
                // If this is not NotSet (no assignment) then write scripting for the drive assignment
                if (Disk.DriveLetter != DiskDriveLetter.NotSet)
                {
                    // For disk 1 with letter F the lines read Select Disk 1, Select Part 1, Assign
                    // Letter=F:, so only the first partition of each disk gets a letter.
                    DiskPartScript.WriteLine(string.Format("Select Disk {0}", Disk.ID));
                    DiskPartScript.WriteLine("Select Part 1");
                    DiskPartScript.WriteLine(string.Format("Assign Letter={0}:", Disk.DriveLetter));
                }
            }

            DiskPartScript.WriteLine("Exit");
            DiskPartScript.Close();
            return true;
        }

        /// <summary>
        /// Move local drive to the next available assignable drive letter
        /// </summary>
        /// <param name="Disks"></param>
        /// <returns></returns>
        public static bool ReAssignLocalDiskLetters(List<GuestDisk> Disks, bool skipActiveDisks)
        {
            // Create a dictionary of the used drive letters
            Dictionary<DiskDriveLetter, GuestDriveType> UsedLettersDict = GetUsedDriveLetters();
            // Moves volumes holding letters the given disks want onto free letters; a true value
            // in this map means the letter must not be handed out.
            Dictionary<DiskDriveLetter, bool> DiskDriveLetterStatus = new Dictionary<DiskDriveLetter, bool>();
            Array DiskLetters = Enum.GetValues(typeof(DiskDriveLetter));

            // This prevents enumerating the same values more than once
            for (int i = 0; i < DiskLetters.Length; i++)
            {
                // Letters held by existing volumes and the no-letter value start taken; the rest
                // start free, in enum order, so the lowest free value is picked first.
                DiskDriveLetter letter = (DiskDriveLetter)DiskLetters.GetValue(i);
                DiskDriveLetterStatus.Add(letter, letter == DiskDriveLetter.NotSet || UsedLettersDict.ContainsKey(letter));
            }

            // This contains the drive letter
            List<DiskDriveLetter> DriveLetters2Reassign = new List<DiskDriveLetter>();
            // Every requested letter is marked taken first, so no volume is moved onto a letter
            // some disk asks for.
            Disks.ForEach(gd => DiskDriveLetterStatus[gd.DriveLetter] = true);

            Disks.ForEach(gd =>
            {
                // An active disk keeps its letter when skipActiveDisks is set, and its clash with
                // an existing volume is not checked.
                if (gd.Active && skipActiveDisks)
                {
                    DiskDriveLetterStatus[gd.DriveLetter] = true;
                    return;
                }

                if (UsedLettersDict.ContainsKey(gd.DriveLetter))
                {
                    // Only a clash with a volume of type Unknwown or RemovableDisk queues that
                    // letter for moving; a clash with any other drive type is left alone.
                    if (UsedLettersDict[gd.DriveLetter] == GuestDriveType.Unknwown ||
                        UsedLettersDict[gd.DriveLetter] == GuestDriveType.RemovableDisk)
                    {
                        Logs.WriteInfo(string.Format("Duplicate Drive Letter Detected Letter=[{0}] Type=[{1}]", gd.DriveLetter, UsedLettersDict[gd.DriveLetter]));
                        DriveLetters2Reassign.Add(gd.DriveLetter);
                    }
                    else
                    {
                        DiskDriveLetterStatus[gd.DriveLetter] = true;
                    }
                }
            });

            // Each free letter serves at most one move, taken in map order and paired with the
            // oldest queued letter; when free letters run out, the rest of the queue is not moved.
            foreach (KeyValuePair<DiskDriveLetter, bool> kvp in DiskDriveLetterStatus)
            {
                if (DriveLetters2Reassign.Count == 0)
                    break;

                if (!kvp.Value)
                {
                    DiskDriveLetter Need2BeAssign = DriveLetters2Reassign[0];
                    DriveLetters2Reassign.Remove(Need2BeAssign);

                    string Script = Path.GetTempFileName();
                    StreamWriter DiskPartScript = new StreamWriter(Script);

                    // For a removable drive on E and free letter G the script reads Select Volume
                    // E:, Assign Letter=G:, Exit.
                    DiskPartScript.WriteLine(string.Format("Select Volume {0}:", Need2BeAssign));
                    DiskPartScript.WriteLine(string.Format("Assign Letter={0}:", kvp.Key));
                    DiskPartScript.WriteLine("Exit");
                    DiskPartScript.Close();

                    if (DiskUtils.ExecuteDiskPart(Script))
                    {
                        Logs.WriteInfo(string.Format("Succesfully Moved Local [{0}] Drive to [{1}]", Need2BeAssign, kvp.Key));
                    }
                    else
                    {
                        Logs.WriteError(string.Format("Failed To Moved Local [{0}] Drive to [{1}]", Need2BeAssign, kvp.Key));
                    }

                    // Waits 5 seconds after each move, whether it succeeded or failed, before the
                    // next one.
                    Thread.Sleep(5000);
                }
            }
            // Returns true even if some moves failed; failures show only in the log.
            return true;
        }

        public static bool CreatePartitionScript(List<GuestDisk> Disks, bool UseWMICalculation, string partOptions, bool formatDisk, bool bringDiskOnline, out string ScriptName)
        {
            // Clean wipes each listed disk; ScriptName is set even when the method returns false,
            // with the partly written file left in place.
            ScriptName = Path.GetTempFileName();
            StreamWriter DiskPartScript = new StreamWriter(ScriptName);

            foreach (GuestDisk Disk in Disks)
            {
                // Get the actual physical disk size in MB
                Logs.WriteInfo(string.Format("[Disk Partitioning] - Getting physical disk size of disk {0}", Disk.ID));

                // Get disk size only if the UseWMICalculation is true
                if (UseWMICalculation)
                {
                    // Replaces the caller's DiskSizeMB with the WMI byte count divided twice by
                    // 1024, e.g. 107374182400 bytes gives 102400 MB; a result past UInt32 range
                    // throws OverflowException.
                    Disk.DiskSizeMB = Convert.ToUInt32(GetPhysicalDiskSize(Disk.ID) / 1024 / 1024);
                }

                // A zero size, from WMI or supplied by the caller, stops the whole script, and no
                // later disk is processed.
                if (Disk.DiskSizeMB == 0)
                {
                    Logs.WriteError("[Disk Partitioning] - Unable to get physical disk size (bad or missing disk?");
                    DiskPartScript.Close();
                    return false;
                }
                else
                {
                    Logs.WriteInfo("[Disk Partitioning] - Physical disk size is " + Disk.DiskSizeMB + "MB");
                }

                // Get the partition size based on the percentage
                Disk.PartitionSizeMb = Convert.ToUInt32(Math.Round(Disk.DiskSizeMB * Disk.Percent / 100.0, 0));
                // The size above is DiskSizeMB times Percent over 100, rounded half to even:
                // 102400 MB at 50% gives 51200, while 1001 MB at 50% gives 500.5 and then 500; a
                // negative Percent makes Convert.ToUInt32 throw.
                Logs.WriteInfo(string.Format("[Disk Partitioning] - New partition size will be {0}MB ({1}%)", Disk.PartitionSizeMb, Disk.Percent));

                DiskPartScript.WriteLine(string.Format("Select Disk {0}", Disk.ID));
                DiskPartScript.WriteLine("Clean");
                if (bringDiskOnline)
                {
                    DiskPartScript.WriteLine("Online Disk NOERR");                    
                    DiskPartScript.WriteLine("Attribute Disk Clear Readonly NOERR");
                }
                
                // At 100% or more no Size is given, so diskpart uses all free space;
                // PartitionSizeMb is still stored.
                if (Disk.Percent >= 100)
                {
                    DiskPartScript.WriteLine(string.Format("Create Partition Primary {0}", partOptions));
                }
                else
                {
                    DiskPartScript.WriteLine(string.Format("Create Partition Primary Size={0} {1}", Disk.PartitionSizeMb, partOptions));
                }

                if (formatDisk == true)
                {
                    // Label is quoted here, so a label with spaces is kept as written.
                    DiskPartScript.WriteLine(string.Format("Format fs=\"{0}\" label=\"{1}\" quick", Disk.Filesystem, Disk.Label));
                }
                // A disk set to NotSet gets no letter assignment, as in CreateDiskAssignmentScript.
                if (Disk.DriveLetter != DiskDriveLetter.NotSet)
                    DiskPartScript.WriteLine(string.Format("Assign Letter={0}:", Disk.DriveLetter));

                if (Disk.Active)
                {
                    DiskPartScript.WriteLine("Active");
                }
            }
            DiskPartScript.WriteLine("Exit");
            DiskPartScript.Close();

            return true;
        }

        /// <summary>
        /// Gets the used drive letters, this excludes removable media
        /// </summary>
        /// <returns></returns>
        public static Dictionary<DiskDriveLetter, GuestDriveType> GetUsedDriveLetters()
        {
            // Every logical disk whose name parses as an enum letter is included with its drive
            // type, removable ones too, which ReAssignLocalDiskLetters relies on to find clashes.
            Dictionary<DiskDriveLetter, GuestDriveType> UsedLetters = new Dictionary<DiskDriveLetter, GuestDriveType>();
            try
            {
                ManagementObjectSearcher Searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_LogicalDisk");
                foreach (ManagementObject WmiDisk in Searcher.Get())
                {
                    try
                    {
                        // A name such as C: is cut to C and parsed ignoring case; a name that does
                        // not parse, or a letter already added, is skipped by the empty catch.
                        DiskDriveLetter DD = (DiskDriveLetter)Enum.Parse(typeof(DiskDriveLetter), WmiDisk["Name"].ToString().Remove(1), true);
                        GuestDriveType DriveType = CommonUtilities.GetDriveType((UInt32)WmiDisk["DriveType"]);
                        UsedLetters.Add(DD, DriveType);
                    }
                    catch { }
                }
            }
            catch (ManagementException)
            {

            }
            // After a ManagementException this holds the letters read so far, possibly none.
            return UsedLetters;
        }

        public static List<UInt32> GetUsedDisks()
        {
            List<UInt32> usedDisks = new List<uint>();
            try
            {
                // Lists the index of each physical disk with at least one partition; a WMI failure
                // is logged and the partial list returned.
                ManagementObjectSearcher Searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Index FROM Win32_DiskDrive where Partitions != 0");
                foreach (ManagementObject WmiDisk in Searcher.Get())
                {
                    usedDisks.Add((uint)WmiDisk["Index"]);
                }
            }
            catch (ManagementException mex)
            {
                Logs.WriteInfo(string.Format("Ignoring exception attempting to get used disks {0}", mex.Message));
            }
            return usedDisks;
        }
    }





}
