/*
 * Finds a type by name that implements a given interface, first among types Type.GetType can
 * resolve and then by loading assembly files from the application's base directory. Files are
 * chosen by the SearchString pattern, loaded one by one, and their types scanned until one
 * matches; null comes back when none does.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using WellaNor.Repository.Tracking;


namespace WellaNor.Vrm.Agent.Common.Utils
{
    public static class DllLoader
    {
        /// <summary>
        /// Load an assembly discovering it by name and interface
        /// </summary>
        /// <typeparam name="TInterfaceType"></typeparam>
        /// <param name="TypeName">Output the type representing the interface</param>
        /// <returns></returns>
        public static Type GetTypeFromDll<TInterfaceType>(string TypeName, string SearchString)
        {
            // Search in the currently loaded assemblies
            Type LLibType = Type.GetType(TypeName);
            // Type.GetType with a name that is not assembly-qualified looks only in the calling
            // assembly and the core library, and a hit there is returned without checking the
            // interface.
            if (LLibType == null)
            {
                AppDomain CurrentDomain = AppDomain.CurrentDomain;
                string FolderPath = CurrentDomain.BaseDirectory;
                // SearchString is a file pattern such as *.dll; each matching file is loaded into
                // the current domain even if it holds no match.
                string[] AssemblyList = Directory.GetFiles(FolderPath, SearchString);
                
                foreach(String AssemblyFileItem in AssemblyList)
                {
                    try
                    {
                        Assembly asm = Assembly.LoadFile(AssemblyFileItem);
                        Type[] types;
                        try
                        {
                            types = asm.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            // Types over a framework assembly the runtime lacks (WF4 under Mono)
                            // do not load; the others are still searched.
                            types = e.Types.Where(t => t != null).ToArray();
                        }
                        foreach (Type T in types)
                        {
                            // A substring test: TypeName Disk matches both X.Disk and X.DiskUtils,
                            // so the first implementer of TInterfaceType in file and type order
                            // wins.
                            if (T.FullName.Contains(TypeName))
                            {
                                var interfaces = T.GetInterfaces();
                                if (interfaces.Contains(typeof(TInterfaceType)))
                                {
                                    LLibType = T;
                                    return LLibType;
                                }
                            }
                        }
                        
                    }
                    catch(BadImageFormatException)
                    {
                        Logs.WriteInfo(string.Format("Skipping invalid assembly {0}", AssemblyFileItem));
                    }
                    catch(ReflectionTypeLoadException)
                    {
                        Logs.WriteInfo(string.Format("Skipping assembly with unloadable types {0}", AssemblyFileItem));
                    }
                    catch(TypeLoadException)
                    {
                        Logs.WriteInfo(string.Format("Skipping assembly with unloadable types {0}", AssemblyFileItem));
                    }
                }
            }

            // Null here means neither search found a match.
            return LLibType;
        }
    }
}
