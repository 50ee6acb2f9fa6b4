/*
 * Brings a host disk online and clears its read-only attribute. It writes a diskpart script to a
 * randomly named file in the temp directory and runs diskpart.exe on it through the injected
 * process execution service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using WellaNor.Common.Execution;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class DiskPart
    {
        public const string DISKPART = "diskpart.exe";

        private readonly ILocalProcessExecutionService _service;

        public DiskPart(ILocalProcessExecutionService service)
        {
            _service = service;
        }


        /// <summary>
        /// The script selects the disk by the given index, for example "select disk 2" for index 2.
        /// It then brings the disk online and clears its read-only attribute, and the final exit
        /// ends the session.
        /// </summary>
        public void OnlineDisk(uint diskIndex)
        {
            var dpLines = new List<string>();
            dpLines.Add(string.Format("select disk {0}", diskIndex));
            dpLines.Add("online disk");
            dpLines.Add("attributes disk clear readonly");
            dpLines.Add("exit");
            Execute(dpLines);
        }

        private void Execute(List<string> lines)
        {
            string tempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(tempFileName, string.Join(Environment.NewLine, lines.ToArray()));
            string stdOut;
            int exitValue;
            // The /s switch makes diskpart read its commands from the file, and the path is quoted
            // so a temp directory with spaces still parses as one argument.
            _service.ExecuteProcess(DISKPART, string.Format("/s \"{0}\"", tempFileName), null, out stdOut, out exitValue);
        }
    }
}
