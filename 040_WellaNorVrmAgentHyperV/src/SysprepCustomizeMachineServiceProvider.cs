namespace WellaNor.Vrm.Agent.HyperV
{
    /// <summary>
    /// Customizes a machine by editing the Sysprep.inf of its (mounted) system disk.
    /// </summary>
    public class SysprepCustomizeMachineServiceProvider : ICustomizeMachineService
    {
        private const string UserDataSection = "UserData";
        private const string ComputerNameKey = "ComputerName";

        private readonly IniFile _sysprepFile;

        public SysprepCustomizeMachineServiceProvider(string sysprepPath)
        {
            _sysprepFile = new IniFile(sysprepPath);
        }

        /// <summary>
        /// Writes [UserData] ComputerName=name.
        /// </summary>
        public void MachineName(string name)
        {
            _sysprepFile.WriteString(UserDataSection, ComputerNameKey, name);
        }

        /// <summary>
        /// Flushes the edits to the file before the disk is unmounted.
        /// </summary>
        public void Dispose()
        {
            _sysprepFile.UpdateFile();
        }
    }
}
