namespace WellaNor.Tools.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Services.Client;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using WellaNor.Repository;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Repository.Runtime.Configuration;

    /// <summary>
    /// Assembly Helpers Class.
    /// </summary>
    public static class AssemblyHelpers
    {
        /// <summary>
        /// Installs the assembly.
        /// </summary>
        /// <param name="assemblyFileName">Name of the assembly file.</param>
        public static void InstallAssembly(string assemblyFileName)
        {
            // Passing null for the repository root lets ModelContextFactory build the MetaModel
            // URI with its own default root.
            AssemblyHelpers.InstallAssembly(assemblyFileName, null);
        }

        /// <summary>
        /// Installs the assembly.
        /// </summary>
        /// <param name="assemblyFileName">Name of the assembly file.</param>
        /// <param name="server">The server.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="userName">A <see cref="T:System.String" /> that contains the user name to be used when opening the connection.</param>
        /// <param name="password">A <see cref="T:System.String" /> that contains the password for the user name provided in the User ID connection-string value.</param>
        public static void InstallSqlAssembly(string assemblyFileName, string server, string catalog, string userName, string password)
        {
            // Same as the full overload with a null repository root; the root is used only to
            // build the context that checks for duplicates, since the rows are written over the
            // SQL connection.
            AssemblyHelpers.InstallSqlAssembly(assemblyFileName, server, catalog, userName, password, null);
        }

        /// <summary>
        /// Installs the assembly.
        /// </summary>
        /// <param name="assemblyFileName">Name of the assembly file.</param>
        /// <param name="httpRootRepository">The HTTP root repository.</param>
        /// <exception cref="System.ArgumentNullException">assemblyFileName</exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        public static void InstallAssembly(string assemblyFileName, string httpRootRepository)
        {
            // The null check comes before the context is built or the file is loaded, so a missing
            // name never reaches Path.GetFullPath.
            if (assemblyFileName == null)
            {
                throw new ArgumentNullException("assemblyFileName");
            }

            // create context
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // get assembly file name
            Assembly a = Assembly.LoadFrom(System.IO.Path.GetFullPath(assemblyFileName));

            // validate assembly file data
            AssemblyHelpers.ValidateAssemblyFileInstall(dataContext, a);

            // persist the assembly file
            AssemblyHelpers.SaveAssemblyFile(dataContext, a, httpRootRepository);
        }

        /// <summary>
        /// Installs the assembly.
        /// </summary>
        /// <param name="assemblyFileName">Name of the assembly file.</param>
        /// <param name="server">The server.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="userName">A <see cref="T:System.String" /> that contains the user name to be used when opening the connection.</param>
        /// <param name="password">A <see cref="T:System.String" /> that contains the password for the user name provided in the User ID connection-string value.</param>
        /// <param name="httpRootRepository">The HTTP root repository.</param>
        /// <exception cref="System.ArgumentNullException">
        /// assemblyFileName
        /// or
        /// server
        /// or
        /// catalog
        /// </exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom")]
        public static void InstallSqlAssembly(string assemblyFileName, string server, string catalog, string userName, string password, string httpRootRepository)
        {
            // Only the file name, server and catalog are checked here; a null user name or
            // password is handed on to the connection string builder as it is.
            if (assemblyFileName == null)
            {
                throw new ArgumentNullException("assemblyFileName");
            }

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (catalog == null)
            {
                throw new ArgumentNullException("catalog");
            }

            // create context
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // get assembly file name
            Assembly a = Assembly.LoadFrom(System.IO.Path.GetFullPath(assemblyFileName));

            // validate assembly file data
            AssemblyHelpers.ValidateAssemblyFileInstall(dataContext, a);

            // persist the assembly file
            AssemblyHelpers.SaveSQLAssemblyFile(a, server, catalog, userName, password);
        }

        /// <summary>
        /// Uninstalls the assembly file.
        /// </summary>
        /// <param name="assemblyFileName">Name of the file.</param>
        public static void UninstallAssemblyFile(string assemblyFileName)
        {
            AssemblyHelpers.UninstallAssemblyFile(assemblyFileName, null);
        }

        /// <summary>
        /// Uninstalls the assembly file.
        /// </summary>
        /// <param name="assemblyFileName">Name of the file.</param>
        /// <param name="httpRootRepository">The HTTP root repository.</param>
        /// <exception cref="System.ArgumentException">Assembly file does not exist.</exception>
        public static void UninstallAssemblyFile(string assemblyFileName, string httpRootRepository)
        {
            // The name is matched exactly against the stored FileName, which is the module name
            // without a path, so a caller passing a full path finds no row.
            if (assemblyFileName == null)
            {
                throw new ArgumentNullException("assemblyFileName");
            }

            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // FirstOrDefault is turned into a query on the data service, so only the first
            // matching row comes back.
            RepositoryAssembly assembly = dataContext.RepositoryAssemblies.Where(a => a.FileName == assemblyFileName).FirstOrDefault();

            // An unknown file name is reported as an argument error instead of being ignored.
            if (assembly == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FilenameDoesNotExist, assemblyFileName));
            }

            // delete assembly
            dataContext.DeleteObject(assembly);
            // Deleting the assembly row is the only step taken; whether its ClrTypes rows go with
            // it depends on the store.
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Gets the installed assemblies.
        /// </summary>
        /// <returns>IEnumerable containing the installed assemblies.</returns>
        public static IEnumerable<RepositoryAssembly> GetAssemblies()
        {
            return GetAssemblies(null);
        }

        /// <summary>
        /// Gets the installed assemblies.
        /// </summary>
        /// <param name="httpRootRepository">The HTTP root repository.</param>
        /// <returns>IEnumerable containing the installed assemblies.</returns>
        public static IEnumerable<RepositoryAssembly> GetAssemblies(string httpRootRepository)
        {
            // The query is not run here; the set is enumerated against the service each time the
            // caller walks the result.
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            return dataContext.RepositoryAssemblies;
        }

        /// <summary>
        /// Validates the assembly file installation.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="assembly">The assembly.</param>
        private static void ValidateAssemblyFileInstall(RepositoryModelEntities dataContext, Assembly assembly)
        {
            // The name of the first module is the bare file name, such as "Foo.dll", and is the
            // key that uninstall searches on.
            string filename = assembly.GetModules(false).First().Name;
            // Both the file name and the full assembly name must be unique in the repository, so
            // the same assembly cannot be installed twice under another file name.
            if (dataContext.RepositoryAssemblies.Where(a => a.FileName == filename).Count() > 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.FilenameAlreadyExists, filename));
            }

            if (dataContext.RepositoryAssemblies.Where(a => a.FullyQualifiedName == assembly.FullName).Count() > 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.AssemblyAlreadyExists, assembly.FullName));
            }

            // A public type with no namespace is refused, because every public type is stored with
            // its Namespace.
            Type badType = assembly.GetTypes().Where(t => string.IsNullOrEmpty(t.Namespace) && t.IsPublic).FirstOrDefault();
            if (badType != null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.TypeMustHaveNamespace, badType.Name));
            }
        }

        /// <summary>
        /// Saves the assembly file.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="assembly">The assembly.</param>
        /// <param name="httpRootRepository">The HTTP root repository.</param>
        private static void SaveAssemblyFile(RepositoryModelEntities dataContext, Assembly assembly, string httpRootRepository)
        {
            // This name must match the one checked in ValidateAssemblyFileInstall, or the
            // duplicate check and the stored row would disagree.
            string filename = assembly.GetModules(false).First().Name;

            // The bytes are read again from the file the assembly was loaded from, so the stored
            // content is the file on disk and not a copy built from memory.
            RepositoryAssembly fai = new RepositoryAssembly
            {
                Content = File.ReadAllBytes(assembly.Location),
                FileName = filename,
                FullyQualifiedName = assembly.FullName
            };
            // The assembly row is saved on its own first, so it exists on the service before any
            // ClrType links point at it.
            dataContext.AddToRepositoryAssemblies(fai);

            // save now because clr types need major stuff
            dataContext.SaveChanges();

            // Any failure while adding types removes the assembly row saved above and rethrows, so
            // a half-installed assembly is not left behind.
            try
            {
                // now add assembly types
                // only public type need be added
                var types = assembly.GetTypes()
                                .Where(t => t.IsPublic);

                // Types are sent in batches: with 1200 public types the saves happen after 500,
                // after 1000, and then 200 more in the final save.
                int cnt = 0;
                int CONST_LIMIT = 500;
                foreach (Type t in types)
                {
                    ClrType clr = new ClrType
                    {
                        Assembly = fai,
                        Namespace = t.Namespace,
                        TypeName = t.AssemblyQualifiedName
                    };

                    dataContext.AddToClrTypes(clr);
                    // SetLink records the link to the assembly on the service, so each type row is
                    // stored with its assembly.
                    dataContext.SetLink(clr, rt => rt.Assembly, clr.Assembly);

                    // Do a save every 500 of these...
                    cnt++;
                    // The counter goes back to zero after each batch save, so no single request
                    // carries more than 500 new types.
                    if (cnt >= CONST_LIMIT)
                    {
                        cnt = 0;
                        dataContext.SaveChanges();
                    }
                }

                // This final save sends whatever is left after the last full batch, and sends
                // nothing when the count was an exact multiple of 500.
                dataContext.SaveChanges();
            }
            catch (DataServiceRequestException)
            {
                // a new data context removes the assembly that was already saved
                dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
                // The assembly is searched again by full name through the new context, because the
                // old context still holds the failed changes.
                fai = dataContext.RepositoryAssemblies.Where(x => x.FullyQualifiedName == assembly.FullName).FirstOrDefault();
                if (fai != null)
                {
                    dataContext.DeleteObject(fai);
                    dataContext.SaveChanges();
                }

                // The original exception is rethrown after cleanup, so the caller still sees why
                // the install failed.
                throw;
            }
        }

        /// <summary>
        /// Saves the SQL assembly file.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="server">The server.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="userName">A <see cref="T:System.String" /> that contains the user name to be used when opening the connection.</param>
        /// <param name="password">A <see cref="T:System.String" /> that contains the password for the user name provided in the User ID connection-string value.</param>
        private static void SaveSQLAssemblyFile(Assembly assembly, string server, string catalog, string userName, string password)
        {
            // This is the same bare module name the duplicate check uses, so both install paths
            // store the same key.
            string filename = assembly.GetModules(false).First().Name;
            byte[] content = File.ReadAllBytes(assembly.Location);

            string connectionString = RepositoryConfigurationSection.GetAdoConnectionString(server, catalog, userName, password);
            using (SqlConnection c = new SqlConnection(connectionString))
            {
                c.Open();
                // The values go in as parameters, so file names and binary content are never built
                // into the SQL text.
                using (SqlCommand command = new SqlCommand("INSERT INTO [WellaNor.RepositoryModel].[Assemblies] (FullyQualifiedName, FileName, Content) VALUES (@FullyQualifiedName, @FileName, @Content)", c))
                {
                    SqlParameter par = new SqlParameter();
                    par.ParameterName = "@FileName";
                    par.Value = filename;
                    command.Parameters.Add(par);
                    SqlParameter fqn = new SqlParameter();
                    fqn.ParameterName = "@FullyQualifiedName";
                    fqn.Value = assembly.FullName;
                    command.Parameters.Add(fqn);
                    SqlParameter fai = new SqlParameter();
                    fai.ParameterName = "@Content";
                    fai.Value = content;
                    command.Parameters.Add(fai);

                    command.ExecuteNonQuery();
                }

                var types = assembly.GetTypes()
                    .Where(t => t.IsPublic);

                int id = -1;
                // The new Id is looked up by FileName, which ValidateAssemblyFileInstall has just
                // made unique, so one row is expected.
                using (SqlCommand command = new SqlCommand("SELECT Id FROM [WellaNor.RepositoryModel].[Assemblies] WHERE FileName=@FileName", c))
                {
                    SqlDataReader dr = null;
                    try
                    {
                        // get right one
                        SqlParameter par = new SqlParameter();
                        par.ParameterName = "@FileName";
                        par.Value = filename;
                        command.Parameters.Add(par);

                        // Every path closes the reader, because the same connection is used again
                        // below for the bulk copy.
                        dr = command.ExecuteReader();
                        bool found = dr.Read();
                        if (found == true)
                        {
                            id = (int)dr["Id"];
                        }
                        else
                        {
                            // If the row just inserted cannot be read back, the types are not
                            // written, since they would have no valid AssemblyId.
                            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.AssemblyNotFound, filename));
                        }

                        if (dr != null)
                        {
                            dr.Close();
                        }
                    }
                    catch (Exception)
                    {
                        if (dr != null)
                        {
                            dr.Close();
                        }

                        throw;
                    }
                }

                using (DataTable dt = new DataTable())
                {
                    dt.Locale = CultureInfo.CurrentCulture;
                    // The column names must match ClrTypes, because SqlBulkCopy maps columns by
                    // position unless mappings are given; Id is left null for the server to fill
                    // in.
                    dt.Columns.Add("Id", typeof(int));
                    dt.Columns.Add("AssemblyId", typeof(int));
                    dt.Columns.Add("TypeName", typeof(string));
                    dt.Columns.Add("Namespace", typeof(string));

                    foreach (Type t in types)
                    {
                        DataRow dr = dt.NewRow();
                        dr["AssemblyId"] = id;
                        dr["TypeName"] = t.AssemblyQualifiedName;
                        dr["Namespace"] = t.Namespace;
                        dt.Rows.Add(dr);
                    }

                    // The bulk copy opens its own connection from the same string, so it is not
                    // part of the insert above, and a failure here leaves the assembly row in
                    // place.
                    using (SqlBulkCopy copy = new SqlBulkCopy(connectionString))
                    {
                        copy.DestinationTableName = "[WellaNor.RepositoryModel].[ClrTypes]";
                        copy.WriteToServer(dt);
                    }
                }
            }
        }
    }
}
