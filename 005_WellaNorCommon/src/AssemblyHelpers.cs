/*
 * Loads an assembly by name into the current AppDomain, picks the concrete classes in it that can
 * be assigned to T, and builds the first one with the given constructor arguments. Failures to
 * load types or to find the assembly file are logged through Tracking.Logs and then rethrown. More
 * than one matching class only produces a warning.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WellaNor.Common
{
    /// <summary>
    /// Provides a set of modules that assist with loading the web module in a platform agnostic way.
    /// </summary>
    public static class AssemblyHelpers
    {
        public static T CreateInstance<T>(string assemblyName, params object[] args) where T : class
        {
            // Null and empty names are both rejected before any load is tried, and both get the
            // same message.
            if (string.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentException("Assembly name is null.");
            }

            try
            {
                var interfaceType = typeof(T);
                var currentAssembly = AppDomain.CurrentDomain.Load(assemblyName);
                // Keeps only classes that can actually be constructed. For T = IFoo, an abstract
                // base class or an interface that extends IFoo is assignable but is skipped.
                // GetTypes throws ReflectionTypeLoadException when some types fail to load, and
                // the handler below logs that case.
                var types = currentAssembly.GetTypes().Where(t => interfaceType.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface).ToArray();
                if (!types.Any())
                {
                    throw new ArgumentException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "The assembly {0} has no implementation of type {1}.",
                            assemblyName,
                            interfaceType.Name));
                }

                if (types.Count() > 1)
                {
                    Tracking.Logs.WriteWarningFormatted("The assembly {0} has {1} implementations of type {2}.", assemblyName, types.Count(), interfaceType.Name);
                }

                // With several candidates, the first one in GetTypes order wins. The array cannot
                // be empty here, so typeToCreate is never null.
                var typeToCreate = types.FirstOrDefault();
                Tracking.Logs.WriteDebugFormatted("Creating instance of type {0}", typeToCreate.Name);
                // args must match a public constructor of the chosen class. If none matches,
                // Activator throws, and the final catch rethrows that exception without logging
                // it.
                return (T)Activator.CreateInstance(typeToCreate, args);
            }
            catch (ReflectionTypeLoadException reflectionException)
            {
                Tracking.Logs.WriteError(reflectionException.ToString());
                throw;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Tracking.Logs.WriteError(fileNotFoundException.ToString());
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
