/*
 * Writes Sysprep answer-file values through the IniFile base, using C:\Sysprep\Sysprep.inf unless
 * another path is given, and turns booleans into ON/OFF or YES/NO strings before writing.
 */
using WellaNor.Vrm.Agent.Common;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public class SysprepInf : IniFile
    {
        private const string SysPrepFileName = "C:\\Sysprep\\Sysprep.inf";

        public SysprepInf()
            : base("C:\\Sysprep\\Sysprep.inf")
        {
        }

        public SysprepInf(string SysprepFileName)
            : base(SysprepFileName)
        {
        }

        /// <summary>
        /// Returns whatever the base WriteString reports for the write.
        /// </summary>
        public bool WriteOnOff(string section, string key, bool value)
        {
            if (value)
                return this.WriteString(section, key, "ON");
            else
                return this.WriteString(section, key, "OFF");
        }

        public bool WriteYesNo(string section, string key, bool value)
        {
            if (value)
                return this.WriteString(section, key, "YES");
            else
                return this.WriteString(section, key, "NO");
        }
    }
}
