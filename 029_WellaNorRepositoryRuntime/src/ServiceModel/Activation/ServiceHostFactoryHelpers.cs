/*
 * Compiles C# source text into an in-memory assembly and returns the type whose simple name
 * matches the requested one. RepositoryDataServiceHostFactory calls it with source rendered from a
 * data service template and with the assembly paths that source needs.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.CSharp;

namespace WellaNor.Repository.Runtime.ServiceModel.Activation
{
    internal static class ServiceHostFactoryHelpers
    {
        //
        // Internal methods
        //

        /// <summary>
        /// Compiles the service type in memory using CSharpCodeProvider based on the source input.
        /// </summary>
        public static Type CompileServiceType(string serviceTypeName, string[] referencedAssemblies, params string[] sources)
        {
            // The provider options ask CodeDOM for the v4.0 compiler toolset, so the source is
            // compiled against that framework version.
            using (CSharpCodeProvider codeProvider = new CSharpCodeProvider(new Dictionary<string, string>
                                                                            {
                                                                                { "CompilerVersion", "v4.0" }
                                                                            }))
            {
                // The output is a library with debug information. The temporary files go to the
                // folder named by the TEMP environment variable and are kept after compilation.
                CompilerParameters compilerParams = new CompilerParameters
                                                    {
                                                        CompilerOptions = "/optimize",
                                                        IncludeDebugInformation = true,
                                                        GenerateExecutable = false,
                                                        TempFiles = new TempFileCollection(Environment.GetEnvironmentVariable("TEMP"), keepFiles: true) // true to keep generated files for debugging
                                                    };

                compilerParams.ReferencedAssemblies.AddRange(referencedAssemblies);

                CompilerResults results = codeProvider.CompileAssemblyFromSource(compilerParams, sources);

                // Every entry in Errors, including warnings, goes into the exception text, one per
                // line, so one failure reports all of its messages.
                if (results.Errors.HasErrors)
                {
                    StringBuilder builder = new StringBuilder();

                    foreach (CompilerError error in results.Errors)
                    {
                        builder.AppendLine(error.ToString());
                    }

                    throw new InvalidOperationException(builder.ToString());
                }

                // The match is on Name and not FullName, so namespaces are ignored. If no type has
                // that name, the method returns null instead of throwing.
                return results.CompiledAssembly.GetTypes().FirstOrDefault(type => type.Name == serviceTypeName);
            }

        }

    }
}
