/*
 * Keeps the setup's prerequisite checkpoint flag in LocalInstallSettings.json under
 * %TEMP%\vCAC\MasterSetup, so it survives between runs. Every set of the flag rewrites the whole
 * file. Load reads the file back, or returns a new instance when the file is absent.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.IO;
    using Newtonsoft.Json;

    public class LocalInstallSettings
    {
        private bool preReqCheckerCheckpoint;

        public LocalInstallSettings()
        {
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "PreReq")]
        public bool PreReqCheckerCheckpoint 
        {
            get
            {
                return this.preReqCheckerCheckpoint;
            }

            // Saving on every set means Clear, and Json.NET setting this property during Load,
            // both rewrite the file.
            set
            {
                this.preReqCheckerCheckpoint = value;
                this.Save();
            }
        }

        public static LocalInstallSettings Load()
        {
            LocalInstallSettings localInstallSettings;

            string filename = System.IO.Path.Combine(GetLocalFolder(), "LocalInstallSettings.json");
            if (System.IO.File.Exists(filename))
            {
                localInstallSettings = JsonConvert.DeserializeObject<LocalInstallSettings>(System.IO.File.ReadAllText(filename));
            }
            else
            {
                // No file yet means the flag is false.
                localInstallSettings = new LocalInstallSettings();
            }

            return localInstallSettings;
        }

        public void Clear()
        {
            this.PreReqCheckerCheckpoint = false;
        }

        private static string GetLocalFileName()
        {
            return System.IO.Path.Combine(GetLocalFolder(), "LocalInstallSettings.json");
        }

        private static string GetLocalFolder()
        {
            // Path.Combine throws if TEMP is unset; the folder is created on first use, so callers
            // never see a missing directory.
            string folder = System.IO.Path.Combine(
                Environment.GetEnvironmentVariable("TEMP"),
                "vCAC",
                "MasterSetup");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return folder;
        }

        private void Save()
        {
            string serialized = JsonConvert.SerializeObject(this);
            File.WriteAllText(LocalInstallSettings.GetLocalFileName(), serialized);
        }
    }
}
