using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace WellaNor.Vrm.Agent.Common.Utils
{
 
  /// <summary>
  /// Thin wrapper over the Win32 private profile API; every call reads or writes the file named at
  /// construction, or the file name passed in.
  /// </summary>
  public class IniFile
  {
    private const int MaxIniFileSize = 0x10000; // 64KB.
    public readonly string intFileName; // Filename of INI file to be manipulated

    /// <summary>
    /// 260 characters, so ReadString returns at most 259 characters of a value and drops the rest.
    /// </summary>
    private const int MaxString = 0x104;

    // Declare Win32.API functions to manipulate INI files    
    [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern bool WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);
    [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern bool WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

    /// <summary>
    /// Pointer overload that lets callers pass real null pointers, which the profile API uses to
    /// mean delete or flush.
    /// </summary>
    [DllImport("kernel32.dll",CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern bool WritePrivateProfileString(IntPtr lpApplicationName, IntPtr lpKeyName, IntPtr lpString, IntPtr lpFileName);

    [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern int GetPrivateProfileInt(string lpApplicationName, string lpKeyName, int nDefault, string lpFileName);

    [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern int GetPrivateProfileSection(string lpAppName, string lpReturnedString, int nSize, string lpFileName);

    [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

    [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true), SuppressUnmanagedCodeSecurity]
    static extern int GetPrivateProfileSectionNames(string lpReturnedString, int nSize, string lpFileName);

    /// PURPOSE:
    /// This constructor requires the filename of an INI file to
    /// be manipulated.
    public IniFile(string fileName)
    {
      intFileName = fileName;
    }

    /// PURPOSE:
    /// Reads an interger value from the INI file.  If the Section 
    /// or the Key do not exist the passed in default value is returned.
    public int ReadInteger(string section, string key, int @default)
    {
      return ReadInteger(intFileName, section, key, @default);
    }

    /// PURPOSE:
    /// Reads an integer from the passed in INI file.
    public static int ReadInteger(string fileName, string section, string key, int @default)
    {
      // Returns the default when the key is missing; the API takes only the leading digits of the
      // value.
      return GetPrivateProfileInt(section, key, @default, fileName);
    }

    /// PURPOSE:
    /// Reads in a string from the INI file.  If the Section or Key
    /// do not exist the passed in default value is returned.
    /// This version of ReadString reads in the filename from
    /// the constructor.
    public string ReadString(string section, string key, string @default)
    {
      return ReadString(intFileName, section, key, @default);
    }

    /// PURPOSE:
    /// Reads in a string from the passed in INI file.  If the
    /// Section or Key do not exist the passed in default value
    /// is returned.
    public static string ReadString(string fileName, string section, string key, string @default)
    {
      int intCharCount = 0;
      StringBuilder objResult = new StringBuilder(MaxString);
      intCharCount = GetPrivateProfileString(section, key, @default, objResult, objResult.Capacity, fileName);
      // The API returns the number of characters copied, so the string is cut at that point to
      // drop anything past the terminator.
      return objResult.ToString().Substring(0, intCharCount);
    }

    /// PURPOSE:
    /// This version of WriteString used the filename passed
    /// to the contructor.
    public bool WriteString(string section, string key, string value)
    {
      return WriteString(intFileName, section, key, value);
    }

    /// PURPOSE:
    /// Writes a string to the passed in INI file.
    public static bool WriteString(string fileName, string section, string key, string value)
    {
      return WritePrivateProfileString(section, key, value, fileName);
    }

    /// PURPOSE:
    /// Writes a boolean value to the passed in INI file
    public static bool WriteBool(string fileName, string section, string key, bool value)
    {
      if (value)
        return WritePrivateProfileString(section, key, "1", fileName);
      else
        return WritePrivateProfileString(section, key, "0", fileName);
    }

    /// PURPOSE:
    /// Writes a boolean value to the INI file. This verison uses
    /// the filename constructor passed to IniFile
    public bool WriteBool(string section, string key, bool Value)
    {
      if (WriteBool(intFileName, section, key, Value))
        return true;
      else
        return false;
    }

    /// PURPOSE:
    /// Writes an integer to the INI file.  This version of WriteInteger 
    /// uses the filename passed to the constructor
    public bool WriteInteger(string section, string key, int value)
    {
      return WriteInteger(intFileName, section, key, value);
    }

    /// PURPOSE:
    /// Writes an integer to the passed INI file.
    public static bool WriteInteger(string fileName, string section, string key, int value)
    {
      return WritePrivateProfileString(section, key, value.ToString(), fileName);
    }

    /// PURPOSE:
    /// Provides a method to write a entire section to the INI file.
    public static bool WriteSection(string fileName, string section, string[] arrData)
    {
      // Entries must be "key=value"; the API wants a double-null-terminated block, and the
      // marshaler adds the second null.
      string strData = string.Join("\r\n", arrData) + "\0";
      return WritePrivateProfileSection(section, strData, fileName);
    }

    /// PURPOSE:
    /// Provides a method to write a entire section to the INI file.
    public bool WriteSection(string section, string[] value)
    {
      // The section is deleted first so the new entries replace it rather than merging into it.
      DeleteSection(intFileName, section);
      return WriteSection(intFileName, section, value);
    }

    /// PURPOSE:
    /// Appends items to a section
    public bool AppendToSection(string section, string[] Value)
    {
      return AppendToSection(intFileName, section, Value);
    }

    /// PURPOSE:
    /// Appends items to a section
    public static bool AppendToSection(string fileName, string section, string[] Value)
    {
      // The API replaces the section contents, so the existing entries are read back and
      // written out ahead of the new ones.
      string[] existing = ReadSection(fileName, section);
      string[] combined = new string[existing.Length + Value.Length];
      existing.CopyTo(combined, 0);
      Value.CopyTo(combined, existing.Length);
      string strData = string.Join("\r\n", combined) + "\0";

      // write the new section out
      return WritePrivateProfileSection(section, strData, fileName);
    }

    /// PURPOSE:
    /// Uses the filename passed to the constructor to
    /// delete the section from the INI file
    public bool DeleteSection(string section)
    {
      return DeleteSection(intFileName, section);
    }

    /// PURPOSE:
    /// Deletes the passed in Section
    public static bool DeleteSection(string fileName, string section)
    {
      // A null key removes the whole section.
      return WritePrivateProfileString(section, null, null, fileName);
    }

    /// PURPOSE:
    /// Uses the filename passed to the constructor to
    /// delete the key from the INI file
    public bool DeleteKey(string section, string key)
    {
      return DeleteKey(intFileName, section, key);
    }

    /// PURPOSE:
    /// Deletes the passed in Key
    public static bool DeleteKey(string fileName, string section, string key)
    {
      // A null value removes only that key.
      return WritePrivateProfileString(section, key, null, fileName);
    }

    /// PURPOSE:
    /// Reads in a boolean value from the INI file. This version
    /// uses the filename passed to the constructor
    public bool ReadBool(string section, string key, bool Default)
    {
      return ReadBool(intFileName, section, key, Default);
    }
    /// PURPOSE:
    /// Reads in a boolean value from the passed in INI file.
    public static bool ReadBool(string fileName, string section, string key, bool Default)
    {
      // Case-insensitive; a missing key reads as "" and any unrecognised text both give back
      // Default.
      string val = ReadString(fileName, section, key, "").ToUpper();
      bool blnReturn = Default;

      switch (val)
      {
        case "0":
        case "FALSE":
        case "F":
        case "NO":
        case "N":
        case "DISABLED":
        case "OFF":
          {
            blnReturn = false;
            break;
          }
        case "1":
        case "TRUE":
        case "T":
        case "YES":
        case "Y":
        case "ENABLED":
        case "ON":
          {
            blnReturn = true;
            break;
          }
        default:
          {
            break;
          }
      }
      return blnReturn;
    }

    /// PURPOSE:
    /// Deletes the contents of the current file
    public bool Delete()
    {
      // Flushes cached writes before deleting so a later flush does not recreate the file.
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
    /// PURPOSE:
    /// Forces the Windows API to write the INI file
    /// to disk.  Normally you do not need to use this
    /// method since it is called automatically by Windows
    /// when your program exits.
    public void UpdateFile()
    {
      // All-null arguments make Windows flush its cached copy of this file to disk.
      WritePrivateProfileString(null, null, null, intFileName);
    }

    /// PURPOSE:
    /// Indicates if the specified section and key exists
    /// in the passed in INI file.
    public static bool KeyExists(string fileName, string section, string key)
    {
      // Grab the Key names.
      string[] arrKeys = new string[0];
      arrKeys = GetSectionKeyNames(fileName, section);

      foreach (string k in arrKeys)
      {
        if (string.Compare(key, k, true) == 0)
        {
          return true;
        }
      }

      return false;
    }

    /// PURPOSE:
    /// Indicates if the specified section and key exists.
    /// This method uses the filename passed to the 
    /// constructor.
    public bool KeyExists(string section, string key)
    {
      return KeyExists(intFileName, section, key);
    }

    /// PURPOSE:
    /// Indicates if the specified section exists.
    /// Uses filename passed to the constructor
    public bool SectionExists(string section)
    {
      return SectionExists(intFileName, section);
    }

    /// PURPOSE:
    /// Indicates if the specified section exists.
    public static bool SectionExists(string fileName, string section)
    {
      // Uses a 4096-character buffer, smaller than the 64K used elsewhere, so names that would
      // overflow it are cut off.
      string strReturn = new string('\0', 0x1000);
      string[] arrSections = null;
      int intSize = 0;

      intSize = GetPrivateProfileSectionNames(strReturn, strReturn.Length, fileName);
      // The result ends in a null, which gives an empty last element after Split; it matches only
      // an empty section name.
      strReturn = strReturn.Substring(0, intSize);
      arrSections = strReturn.Split('\0');
      foreach (string s in arrSections)
      {
        if (string.Compare(section, s, true) == 0)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Reads a list of section names from a section of the INI file.
    /// </summary>
    /// <returns>An array of type string contain the section names in the INI file.</returns>
    /// <remarks>This method will return an zero length array if the INI file has no sections.</remarks>
    public string[] GetSectionNames()
    {
      return GetSectionNames(intFileName);
    }

    /// <summary>
    /// Reads a list of section names from a section of the passed INI file.
    /// </summary>
    /// <param name="fileName">The INI file to read from.</param>
    /// <returns>An array of type string contain the section names in the INI file.</returns>
    /// <remarks>This method will return an zero length array if the INI file has no sections.</remarks>
    public static string[] GetSectionNames(string fileName)
    {
      // Allocate a 64Kb buffer (65536 characters)  
      string allSections = new string(' ', MaxIniFileSize);
      string[] arrSectionNames = new string[0];
      int bytesReturned = 0;

      bytesReturned = GetPrivateProfileSectionNames(allSections, allSections.Length, fileName);
      if (bytesReturned > 0)
      {
        // The length count includes the final null of the last name, e.g. "A\0B\0" gives 4 and is
        // cut to "A\0B".
        allSections = allSections.Substring(0, bytesReturned - 1); // -1 to remove the extra null.                 
        arrSectionNames = allSections.Split('\0'); // Split returns an array
      }
      return arrSectionNames;
    }

    /// <summary>
    /// Tabs become spaces and everything from the first ';' on is treated as a comment, even inside
    /// a value.
    /// </summary>
    public static string CleanString(string Buffer)
    {
      Buffer = Buffer.Replace("\t", " "); //Replace Tabs with space            
      Buffer = Buffer.Trim();  //Trim whitespace from both sides                    

      //Remove Comments:
      int intPos = Buffer.IndexOf(";");
      if (intPos > -1)
      {
        Buffer = Buffer.Substring(0, intPos); //Remove comments in string
        Buffer = Buffer.Trim();   //Trim again in case user put a space before comment code
      }
      return Buffer;
    }

    /// Reads an entire section from the INI file. This version
    /// uses the filename passed to the constructor.
    public string[] ReadSection(string section)
    {
      return ReadSection(intFileName, section);
    }

    /// Reads an entire section from the passed in INI file.
    public static string[] ReadSection(string fileName, string section)
    {
      int charsReturned = 0;
      string[] arrSections = new string[0];

      // Allocate a 64Kb buffer (65536 characters)  
      string allData = new string(' ', MaxIniFileSize);

      charsReturned = GetPrivateProfileSection(section, allData, allData.Length, fileName);
      if (charsReturned > 0)
      {
        // Each element stays a whole "key=value" line.
        allData = allData.Substring(0, charsReturned - 1); // -1 to remove the extra null.
        arrSections = allData.Split('\0');
      }
      return arrSections;
    }

    /// <summary>
    /// Reads all the keys of a specified section of an INI file
    /// </summary>
    /// <param name="section">The section to read from.</param>
    /// <returns>An array of type string with the key names in it.</returns>
    public string[] GetSectionKeyNames(string section)
    {
      return GetSectionKeyNames(intFileName, section);
    }

    public static string[] GetSectionKeyNames(string fileName, string section)
    {
      int charsReturned = 0;
      string[] arrSections = new string[0];
      string[] arrReturnKeys = new string[0];
      // Allocate a 64Kb buffer (65536 characters)
      string allData = new string(' ', MaxIniFileSize);

      charsReturned = GetPrivateProfileSection(section, allData, allData.Length, fileName);

      if (charsReturned > 0)
      {
        allData = allData.Substring(0, charsReturned - 1); // -1 to remove the extra null.
        // Split returns an array [foo=bar]
        arrSections = allData.Split('\0');

        // Split again on the "=" char for a array of key names.
        foreach (string k in arrSections)
        {
          string[] key = k.Split('=');
          // Split always returns at least one element, so the else branch never runs and a line
          // with no '=' yields the whole line as its key.
          if (key.GetUpperBound(0) > -1)
          {
            // The array grows by one for each key, copying everything each time.
            arrReturnKeys = AddElementToArray(arrReturnKeys, key[0]);
          }
          else
          {
            // Just cloak the elements
            arrReturnKeys = AddElementToArray(arrReturnKeys, k);
          }
        }
      }
      return arrReturnKeys;
    }

    /// <summary>
    /// Merges any entries that doesnt exists in the "target" 
    /// INI file.
    /// </summary>
    /// <returns>True or False</returns>
    public bool MergeIni(string targetFileName)
    {
      return MergeIni(intFileName, targetFileName);
    }
    /// <summary>
    /// Every source key overwrites the same key in the target, and ret reports only the last write.
    /// </summary>
    public static bool MergeIni(string sourceFileName, string targetFileName)
    {
      string[] sections = GetSectionNames(sourceFileName);
      string[] keys;
      string val;
      bool ret = true;
      foreach (string section in sections)
      {
        keys = GetSectionKeyNames(sourceFileName, section);
        foreach (string key in keys)
        {
          // Values longer than 259 characters arrive cut short, because ReadString uses MaxString.
          val = ReadString(sourceFileName, section, key, "");
          ret = WriteString(targetFileName, section, key, val);
        }
      }
      return ret;
    }

    private static string[] AddElementToArray(string[] Buffer, string Value)
    {
      string[] tmpArray = null;
      tmpArray = new string[Buffer.Length + 1];
      Buffer.CopyTo(tmpArray, 0);
      tmpArray[tmpArray.Length - 1] = Value;
      return tmpArray;
    }
  }

}
