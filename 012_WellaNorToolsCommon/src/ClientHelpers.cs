namespace WellaNor.Tools.Common
{
    using System;
    using System.Data.Metadata.Edm;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using WellaNor.Common.Entity;
    using WellaNor.Common.Entity.Client;
    using WellaNor.Common.Entity.CodeGeneration;
    using WellaNor.Common.Entity.Resources;

    /// <summary>
    /// Client class helpers.
    /// </summary>
    public static class ClientHelpers
    {
        /// <summary>
        /// Generates the client code.
        /// </summary>
        /// <param name="assemblyFileName">The name of the assembly containing the context.</param>
        /// <param name="model">The name of the context in the assembly.</param>
        /// <param name="securityConfigPath">The path of the security config file.</param>
        /// <param name="server">The server.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="userName">A <see cref="T:System.String" /> that contains the user name to be used when opening the connection.</param>
        /// <param name="password">A <see cref="T:System.String" /> that contains the password for the user name provided in the User ID connection-string value.</param>
        /// <returns>The client code as a string.</returns>
        public static string GenerateClientCode(string assemblyFileName, string model, string securityConfigPath, string server, string catalog, string userName, string password)
        {
            if (assemblyFileName == null)
            {
                throw new ArgumentNullException("assemblyFileName");
            }

            // A null model becomes an empty string, which asks GetContextTypeFromAssembly to pick
            // the context itself.
            model = model == null ? string.Empty : model;
            XDocument securityConfigStream = null;
            // The security config is optional; without it the template gets null.
            if (!string.IsNullOrEmpty(securityConfigPath))
            {
                // DTDs are prohibited and no resolver is set, so loading the file never fetches
                // external entities.
                using (StreamReader sr = new StreamReader(securityConfigPath))
                using (XmlReader xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    securityConfigStream = XDocument.Load(xr);
                }
            }

            // LoadFrom takes a full path so that the assembly's dependencies are looked up in the
            // folder the assembly is in.
            Assembly a = Assembly.LoadFrom(System.IO.Path.GetFullPath(assemblyFileName));
            Type t = ContextHelpers.GetContextTypeFromAssembly(a, model);
            if (t == null)
            {
                // With no model named there is no fallback to try, so a missing context is an
                // error at once.
                if (string.IsNullOrEmpty(model))
                {
                    // no strongly typed context was found, don't know which to default to
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.CannotFindContext, a.GetName().Name));
                }
                else
                {
                    // none of the contexts in the file matched what was specified, look for an exported type of that name
                    t = a.GetExportedTypes().Where(x => x.Name == model).FirstOrDefault();
                    if (t == null)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.CannotFindType, model, a.GetName().Name));
                    }
                }
            }

            // The server, catalog and credentials are passed to GetMetadataWorkspace together with
            // the context type.
            MetadataWorkspace metadataWorkspace = ContextHelpers.GetMetadataWorkspace(t, server, catalog, userName, password);
            DataServiceClientTemplate dsct = new DataServiceClientTemplate(metadataWorkspace, securityConfigStream);
            return dsct.TransformText();
        }

        /// <summary>
        /// Generates the client source code.
        /// </summary>
        /// <param name="edmxFilePath">The file path to the edmx file.</param>
        /// <param name="securityConfigFilePath">The file path to the security config.</param>
        /// <returns>The generated client source code.</returns>
        public static string GenerateClientEdmx(string edmxFilePath, string securityConfigFilePath)
        {
            // Blank paths are refused before File.Exists, which would only report them as not
            // found.
            if (string.IsNullOrWhiteSpace(edmxFilePath))
            {
                throw new InvalidOperationException(ToolStrings.EdmxFileRequired);
            }

            if (!File.Exists(edmxFilePath))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FileNotFound, edmxFilePath));
            }

            using (StreamReader sr = new StreamReader(edmxFilePath))
            using (XmlReader xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XDocument document = XDocument.Load(xr);
                // Only the first schema element in the document is used; any others are ignored.
                XElement schemaElement = document.Descendants(DataServiceClientEdmx.DataSchema.SchemaName).FirstOrDefault();
                if (schemaElement != null)
                {
                    DataServiceClientEdmx.DataSchema dataSchema = new DataServiceClientEdmx.DataSchema(schemaElement);

                    XDocument securityConfigDocument = null;
                    // The security config is loaded only once a schema has been found, so a bad
                    // EDMX fails before a missing config file is reported.
                    if (!string.IsNullOrEmpty(securityConfigFilePath))
                    {
                        securityConfigDocument = LoadSecurityConfigFile(securityConfigFilePath);
                    }

                    DataServiceClientEdmx template = new DataServiceClientEdmx(dataSchema, securityConfigDocument);
                    using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
                    {
                        // The StringWriter uses the invariant culture, but the output is just the
                        // template text copied as it is.
                        sw.Write(template.TransformText());
                        return sw.ToString();
                    }
                }
                else
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.SchemaElementNotFound);
                }
            }
        }

        /// <summary>
        /// Loads the security config file.
        /// </summary>
        /// <param name="securityConfigFilePath">The security config file path.</param>
        /// <returns>The security config file as an XDocument.</returns>
        private static XDocument LoadSecurityConfigFile(string securityConfigFilePath)
        {
            // The file is checked first so that a missing file gives the tool's own message
            // instead of an I/O exception.
            if (!File.Exists(securityConfigFilePath))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FileNotFound, securityConfigFilePath));
            }

            // This uses the same reader settings as the other loaders: no DTD and no resolver.
            using (StreamReader sr = new StreamReader(securityConfigFilePath))
            using (XmlReader xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return XDocument.Load(xr);
            }
        }
    }
}
