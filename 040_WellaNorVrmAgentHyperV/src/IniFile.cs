using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace WellaNor.Vrm.Agent.HyperV
{
    /// <summary>
    /// .ini file to store infomation
    /// </summary>
    class IniFile
    {
        /// <summary>
        /// This API copies an array of strings to the specified section of the specified initialization file. If the file was created using Unicode characters, the
        /// function writes Unicode characters to the file. Otherwise, the function writes ANSI characters.
        /// Do not use this function to write to the Win.ini file.  
        /// </summary>
        /// <param name="lpAppName">The name of the section in which data is written.
        /// This section must already exist. May not be NULL.
        /// </param>
        /// <param name="lpString">A pointer to a null - terminated string to be copied.</param>
        /// <param name="lpFileName">The name of the initialization file.If this parameter does not contain a full path to the file, the system searches for the file in the Windows directory.</param>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileSectionW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern bool WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);
        /// <summary>
        /// This API copies a string into the specified section of the specified initialization file.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern bool WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// This IntPtr overload lets callers pass real null pointers for every argument, for
        /// example to flush the profile cache.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern bool WritePrivateProfileString(IntPtr lpApplicationName, IntPtr lpKeyName, IntPtr lpString, IntPtr lpFileName);
        /// <summary>
        /// This API retrieves the integer value associated with a key in the specified section of an initialization file.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileIntW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern int GetPrivateProfileInt(string lpApplicationName, string lpKeyName, int nDefault, string lpFileName);
        /// <summary>
        /// This API retrieves all the keys and values for the specified section of an initialization file.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern int GetPrivateProfileSection(string lpAppName, string lpReturnedString, int nSize, string lpFileName);
        /// <summary>
        /// This API retrieves the string associated with a key in the specified section of the specified initialization file.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        /// <summary>
        /// returns a list of all section names
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionNamesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern int GetPrivateProfileSectionNames(string lpReturnedString, int nSize, string lpFileName);

        public readonly string intFileName;
        /// <summary>
        /// Buffer length, in characters, used when reading a whole section or the list of section
        /// names.
        /// </summary>
        private const int MaxIniFileSize = 65536;
        /// <summary>
        /// Buffer size for single string reads. A value that does not fit is cut off by the API.
        /// </summary>
        private const int MaxString = 260;

        public IniFile(string fileName)
        {
            intFileName = fileName;
        }

        #region Strat reading ini value.

        /// <summary>
        /// Read an integer from the INI File 
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "LastRun"</param>
        /// <param name="default">Any default value to assign if the key is empty</param>
        /// <returns>An integer value</returns>
        public int ReadInteger(string section, string key, int @default)
        {
            return ReadInteger(intFileName, section, key, @default);
        }
        /// <summary>
        /// Read an integer from the INI File 
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "LastRun"</param>
        /// <param name="default">Any default value to assign if the key is empty</param>
        /// <returns>An integer value</returns>
        public static int ReadInteger(string fileName, string section, string key, int @default)
        {
            // When the key is missing, the default is returned. A value that is not a number is
            // parsed only as far as its leading digits.
            return GetPrivateProfileInt(section, key, @default, fileName);
        }
        /// <summary>
        /// Read a string from the INI File 
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        /// <param name="default">Any default value to assign if the key is empty</param>
        /// <returns>A String value</returns>
        public string ReadString(string section, string key, string @default)
        {
            return ReadString(intFileName, section, key, @default);
        }
        /// <summary>
        /// Read a string from the INI File 
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        /// <param name="default">Any default value to assign if the key is empty</param>
        /// <returns>A String value</returns>
        public static string ReadString(string fileName, string section, string key, string @default)
        {
            // Reads up to MaxString characters. The API returns the number of characters copied,
            // without the terminating null, so Substring drops the unused capacity.
            int charCount = 0;

            StringBuilder sb = new StringBuilder(MaxString);
            charCount = GetPrivateProfileString(section, key, @default, sb, sb.Capacity, fileName);

            return sb.ToString().Substring(0, charCount);
        }
        #endregion

        #region Strat writing ini value.
        /// <summary>
        /// Write a string to the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        /// <param name="value">Value to write to the ini file</param>
        public bool WriteString(string section, string key, string value)
        {
            return WriteString(intFileName, section, key, value);
        }
        /// <summary>
        /// Write a string to the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        /// <param name="value">Value to write to the ini file</param>
        public static bool WriteString(string fileName, string section, string key, string value)
        {
            return WritePrivateProfileString(section, key, value, fileName);
        }

        /// <summary>
        /// Write a Boolean to the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Caching"</param>
        /// <param name="value">Value to write to the ini file</param>
        public static bool WriteBool(string fileName, string section, string key, bool value)
        {
            if (value)
                return WritePrivateProfileString(section, key, "1", fileName);
            else
                return WritePrivateProfileString(section, key, "0", fileName);
        }
        /// <summary>
        /// Write a Boolean to the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Caching"</param>
        /// <param name="value">Value to write to the ini file</param>
        public bool WriteBool(string section, string key, bool Value)
        {
            return WriteBool(intFileName, section, key, Value);
        }
        /// <summary>
        /// Write an integer to the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Last ID"</param>
        /// <param name="value">Value to write to the ini file</param>
        public bool WriteInteger(string section, string key, int value)
        {
            return WriteInteger(intFileName, section, key, value);
        }
        /// <summary>
        /// Write an integer to the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Last ID"</param>
        /// <param name="value">Value to write to the ini file</param>
        public static bool WriteInteger(string fileName, string section, string key, int value)
        {
            return WritePrivateProfileString(section, key, value.ToString(), fileName);
        }
        /// <summary>
        /// Write a string run array to a section in the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="arrData">The String array containing the data for the section</param>
        public static bool WriteSection(string fileName, string section, string[] arrData)
        {
            string buffer;
            // The section API needs a list of key=value lines ending in a double null. Join
            // separates the lines and the marshaller adds the last terminator after the explicit
            // "\0".
            buffer = string.Join("\r\n", arrData) + "\0";
            return WritePrivateProfileSection(section, buffer, fileName);
        }
        /// <summary>
        /// Write a string run array to a section in the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="value">The String array containing the data for the section</param>
        public bool WriteSection(string section, string[] value)
        {
            // The existing section is deleted first, so the new lines replace it instead of being
            // merged with the old keys.
            DeleteSection(intFileName, section);
            return WriteSection(intFileName, section, value);
        }
        /// <summary>
        /// Append a string run array section in the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="Value">The String array containing the data for the section</param>
        public bool AppendToSection(string section, string[] Value)
        {
            return AppendToSection(intFileName, section, Value);
        }
        /// <summary>
        /// Append a string run array section in the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="Value">The String array containing the data for the section</param>
        public static bool AppendToSection(string fileName, string section, string[] Value)
        {
            // The API replaces the section contents, so the existing entries are read back and
            // written out ahead of the new ones.
            List<string> entries = new List<string>(ReadSection(fileName, section));
            entries.AddRange(Value);
            string buffer;
            buffer = string.Join("\r\n", entries.ToArray()) + "\0";
            return WritePrivateProfileSection(section, buffer, fileName);
        }
        #endregion

        #region Deleting operations.
        /// <summary>
        /// Deletes a section from the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        public bool DeleteSection(string section)
        {
            return DeleteSection(intFileName, section);
        }
        /// <summary>
        /// Deletes a section from the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        public static bool DeleteSection(string fileName, string section)
        {
            // A null key removes the whole section, including all its keys.
            return WritePrivateProfileString(section, null, null, fileName);
        }
        /// <summary>
        /// Delete a key from the ini file
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        public bool DeleteKey(string section, string key)
        {
            return DeleteKey(intFileName, section, key);
        }
        /// <summary>
        /// Delete a key from the ini file
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        public static bool DeleteKey(string fileName, string section, string key)
        {
            // A null value removes just this key.
            return WritePrivateProfileString(section, key, null, fileName);
        }
        #endregion

        #region Reading Boolean option.
        /// <summary>
        /// Read a Boolean from the INI File 
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Caching"</param>
        /// <param name="default">Any default value to assign if the key is empty</param>
        public bool ReadBool(string section, string key, bool Default)
        {
            return ReadBool(intFileName, section, key, Default);
        }
        /// <summary>
        /// Read a Boolean from the INI File 
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Caching"</param>
        /// <param name="default">Any default value to assign if the key is empty</param>
        public static bool ReadBool(string fileName, string section, string key, bool Default)
        {
            string Buffer;
            // Matching ignores case. An empty or missing value, or an unrecognised word such as
            // "maybe", gives the default.
            Buffer = ReadString(fileName, section, key, "").ToUpper();

            if (Buffer == "0" || Buffer == "FALSE" || Buffer == "F" || Buffer == "NO" || Buffer == "N" || Buffer == "DISABLED" || Buffer == "OFF")
                return false;
            else if (Buffer == "1" || Buffer == "TRUE" || Buffer == "T" || Buffer == "YES" || Buffer == "Y" || Buffer == "ENABLED" || Buffer == "ON")
                return true;
            else
                return Default;
        }
        #endregion

        #region Deleting and Updating ini file.
        /// <summary>
        /// This deletes the enitire file from the file system.
        /// </summary>
        /// <returns>Returns true if successfull , otherwise returns false</returns>
        public bool Delete()
        {
            // The cache is flushed before deleting, so pending writes cannot bring the file back.
            // Any delete exception becomes false.
            UpdateFile();
            try
            {
                File.Delete(intFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Flushes the cached contents of the ini file to disk.
        /// </summary>
        public void UpdateFile()
        {
            // When every argument is null, the API flushes its cached copy of the file to disk.
            WritePrivateProfileString(null, null, null, intFileName);
        }
        #endregion

        #region Checking operations
        /// <summary>
        /// Checks if a key name exists this ini file in the section specified.
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        public static bool KeyExists(string fileName, string section, string key)
        {
            // The comparison ignores case, matching how the ini API treats key names.
            string[] keys = new string[0];
            keys = GetSectionKeyNames(fileName, section);

            foreach (string s in keys)
            {
                if (String.Compare(key, s, true) == 0)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Checks if a key name exists this ini file in the section specified.
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        /// <param name="key">Keyname to write to e.g. "Local Path"</param>
        public bool KeyExists(string section, string key)
        {
            return KeyExists(intFileName, section, key);
        }
        /// <summary>
        /// Checks if a section exists this ini file.
        /// </summary>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        public bool SectionExists(string section)
        {
            return SectionExists(intFileName, section);
        }
        /// <summary>
        /// Checks if a section exists this ini file.
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        /// <param name="section">Section within in the ini file to write the value to e.g. "System"</param>
        public static bool SectionExists(string fileName, string section)
        {
            // The section list is read into a 4096-character buffer, smaller than the one
            // GetSectionNames uses, so in a file with many sections the names past that limit are
            // not seen.
            string AllSectionBuffer = new string('\0', 4096);
            string[] AllSections = null;
            int AllSectionBufferSize = 0;


            // The string is passed as the return buffer. Only the returned count is kept, and the
            // result is split on the nulls between names.
            AllSectionBufferSize = GetPrivateProfileSectionNames(AllSectionBuffer, AllSectionBuffer.Length, fileName);
            AllSectionBuffer = AllSectionBuffer.Substring(0, AllSectionBufferSize);
            AllSections = AllSectionBuffer.Split('\0');

            foreach (string s in AllSections)
            {
                if (String.Compare(section, s, true) == 0)
                    return true;
            }

            return false;
        }
        #endregion

        #region Getting names.
        /// <summary>
        /// Gets a list of all the sections names within an Ini file.
        /// </summary>
        public string[] GetSectionNames()
        {
            return GetSectionNames(intFileName);
        }
        /// <summary>
        /// Gets a list of all the sections names within an Ini file.
        /// </summary>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        public static string[] GetSectionNames(string fileName)
        {
            // The returned length includes the final name's terminating null, so length - 1 drops
            // it before the split. For example, "a\0b\0" with length 4 becomes "a\0b".
            string sections = new string(' ', MaxIniFileSize);
            string[] arrSections = new string[0];
            int sectionsLength = 0;

            sectionsLength = GetPrivateProfileSectionNames(sections, sections.Length, fileName);

            // A zero length, meaning no file or no sections, returns an empty array.
            if (sectionsLength > 0)
            {
                sections = sections.Substring(0, sectionsLength - 1);
                arrSections = sections.Split("\0".ToCharArray());
            }

            return arrSections;
        }
        /// <summary>
        /// Filters ';' comments and any extra spaces and tabs from a source string.
        /// </summary>
        /// <param name="Buffer">String to be filterred</param>
        /// <returns>Filtered string</returns>
        public static string CleanString(string Buffer)
        {
            // Tabs become spaces and everything from the first ';' onward is dropped, so a ';'
            // inside a value is cut off too.
            Buffer = Buffer.Replace("\t", " ").Trim();
            int commentIndex = Buffer.IndexOf(";");

            if (commentIndex > -1)
                Buffer = Buffer.Substring(0, commentIndex).Trim();

            return Buffer;
        }
        #endregion

        /// <summary>
        /// Gets a list of all the keys and their values w/o the section from an Ini file
        /// </summary>
        /// <param name="section">Section in which to apply the operation</param>
        public string[] ReadSection(string section)
        {
            return ReadSection(intFileName, section);
        }
        /// <summary>
        /// Gets a list of all the keys and their values w/o the section from an Ini file
        /// </summary>
        /// <param name="section">Section in which to apply the operation</param>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        public static string[] ReadSection(string fileName, string section)
        {
            int SectionLength = 0;
            string[] arrSection = new string[0];
            string Section = new string(' ', MaxIniFileSize);

            // Each entry is returned as raw "key=value" text, with entries separated by nulls.
            SectionLength = GetPrivateProfileSection(section, Section, Section.Length, fileName);


            // A missing or empty section returns an empty array.
            if (SectionLength > 0)
            {
                Section = Section.Substring(0, SectionLength - 1);
                arrSection = Section.Split("\0".ToCharArray());
            }

            return arrSection;
        }

        /// <summary>
        /// Gets a list of all the keys within an Ini file
        /// </summary>
        /// <param name="section">Section in which to extract the key names</param>
        public string[] GetSectionKeyNames(string section)
        {
            return GetSectionKeyNames(intFileName, section);
        }
        /// <summary>
        /// Gets a list of all the keys within an Ini file
        /// </summary>
        /// <param name="section">Section in which to extract the key names</param>
        /// <param name="fileName">Full path and file name to the ini file e.g. "C:\Main.ini"</param>
        public static string[] GetSectionKeyNames(string fileName, string section)
        {
            int SectionLength = 0;
            string[] arrSection = new string[0];
            string Section = new string(' ', MaxIniFileSize);
            string[] arrSection2 = new string[0];

            SectionLength = GetPrivateProfileSection(section, Section, Section.Length, fileName);

            if (SectionLength > 0)
            {
                Section = Section.Substring(0, SectionLength - 1);
                string[] arrBuffer = new string[0];
                arrSection = Section.Split("\0".ToCharArray());

                foreach (string s in arrSection)
                {
                    // Split always gives at least one element, so this always takes the text
                    // before the first '=', or the whole line when there is no '='.
                    arrBuffer = s.Split("=".ToCharArray());
                    if (arrBuffer.GetUpperBound(0) > -1)
                        arrSection2 = AddElementToArray(arrSection2, arrBuffer[0]);
                    else
                        arrSection2 = AddElementToArray(arrSection2, s);
                }
            }
            return arrSection2;
        }
        /// <summary>
        /// This method adds a new element to the specified array at the end of the array
        /// </summary>
        /// <param name="Buffer">Array to be added to</param>
        /// <param name="Value">String to add to the array</param>
        /// <returns>Modifed array containing extra element</returns>
        private static string[] AddElementToArray(string[] Buffer, string Value)
        {
            string[] Temp = null;
            Temp = new string[Buffer.Length + 1];
            Buffer.CopyTo(Temp, 0);
            Temp[Temp.Length - 1] = Value;
            return Temp;
        }

        /// <summary>
        /// Merges two Ini files. This is a very simplistic implementation.
        /// </summary>
        /// <param name="targetFileName">Ini file to merge the source file into</param>
        public bool MergeIni(string targetFileName)
        {
            return MergeIni(intFileName, targetFileName);
        }
        /// <summary>
        /// Merges two Ini files. This is a very simplistic implementation.
        /// </summary>
        /// <param name="sourceFileName">Full path and file name to the ini file with the contents to add e.g. "C:\Main.ini"</param>
        /// <param name="targetFileName">Full path and file name to the ini file to add additional sonfiguration to e.g. "C:\Main.ini"</param>
        public static bool MergeIni(string sourceFileName, string targetFileName)
        {
            // Every key of every source section is copied into the target, overwriting keys with
            // the same name. Keys that exist only in the target are left in place.
            string[] sections = GetSectionNames(sourceFileName);
            string[] keyNames;
            string keyValue;
            bool success = true;
            foreach (string s in sections)
            {
                keyNames = GetSectionKeyNames(sourceFileName, s);

                foreach (string s2 in keyNames)
                {
                    keyValue = ReadString(sourceFileName, s, s2, "");
                    // success holds only the result of the last write, so an earlier failure can
                    // be reported as true.
                    success = WriteString(targetFileName, s, s2, keyValue);
                }
            }

            return success;
        }
    }
}
