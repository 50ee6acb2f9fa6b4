/*
 * Keeps registration settings as named rows in a global property table through an Entity Framework
 * context, grouped under an "Installation" group and a "Cafe" subgroup. Every method except
 * DeleteProperty builds its own connection string from server, database, encryption flag and
 * credentials, opens a context, and disposes it before returning. The two writers create the group
 * and subgroup when they are missing, remove the old rows by name through DeleteProperty, add new
 * rows and commit them in one SaveChanges call. The readers look rows up by the same fixed names,
 * and certificate values go through ScramblerHelpers.Scramble on write and Unscramble on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Repository.Runtime.CoreModel;
using WellaNor.Common.Entity;
using WellaNor.Common.Utils;
using System.Data.EntityClient;
using System.Diagnostics.CodeAnalysis;
using CoreModel = WellaNor.Repository.CoreModel;

namespace EvteTo.Cafe.Client
{
    /// <summary>
    /// Stateless helper with no fields, so each call stands alone and shares nothing but the
    /// database rows and the fixed property names used in every method.
    /// </summary>
    public static class RegistrationDataDB
    {
        // Store the registration data into the database
        public static void StoreRegistrationData(
            string sqlServer,
            string databaseName,
            Boolean encryptSqlConnection,
            String sqlUserName,
            String sqlPassword,
            RegistrationData regData
            )
        {
            // This method takes the encryption flag third, but the other public methods take it
            // last, so callers must not reuse an argument list between them.
            String providerConnectionString = ConnectionFactory.GetAdoConnectionString(sqlServer, databaseName, encryptSqlConnection, sqlUserName, sqlPassword);
            // Wraps the ADO provider string in an Entity Framework connection string that names
            // the CoreModel.CoreModelEntities container, which the CoreModelEntities constructor
            // below expects.
            String entityConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities", providerConnectionString);

            // Every delete and add below is only tracked by this context until SaveChanges, so
            // nothing reaches the database if an exception is thrown earlier, for example by a
            // null ComponentRegistryUrl.
            using (var context = new CoreModelEntities(entityConnectionString))
            {
                // Finds the group by name alone, and FirstOrDefault takes the first match when
                // several rows share that name; null means none exists yet.
                var propGroup = (from g in context.GlobalPropertyGroups where g.Name == "Installation" select g).FirstOrDefault();
                if (propGroup == null)
                {
                    // A newly created group is only tracked here and is inserted together with the
                    // items at SaveChanges.
                    propGroup = new GlobalPropertyGroup() { Name = "Installation", Description = CoreModel.CoreModelStrings.CoreInstallationPathAndURIsDescription };
                    context.AddToGlobalPropertyGroups(propGroup);
                }

                // The subgroup is matched by name only, so an existing "Cafe" subgroup is reused
                // even if it sits under another group; only a newly created one is linked to
                // propGroup.
                var cafePropSubGroup = (from g in context.GlobalPropertySubGroups where g.Name == "Cafe" select g).FirstOrDefault();
                if (cafePropSubGroup == null)
                {
                    cafePropSubGroup = new GlobalPropertySubGroup() { Name = "Cafe", Description = CoreModel.CoreModelStrings.CoreInstallationCafeGroupDescription };
                    cafePropSubGroup.GlobalPropertyGroup = propGroup;
                    context.AddToGlobalPropertySubGroups(cafePropSubGroup);
                }

                // New items are gathered here and handed to the context only after all
                // DeleteProperty calls have run.
                var propsToStore = new List<GlobalPropertyItem>();

                // CAFE tenant ID
                DeleteProperty(context, "Installation.Cafe.TenantId");
                // The tenant id is stored as given, unscrambled and hidden;
                // ReadRegistrationDataFromDB passes it back to SetComponentRegistryInfo.
                propsToStore.Add(new GlobalPropertyItem()
                {
                    DisplayName = CoreModel.CoreModelStrings.CafeTenantIdDisplayName,
                    Name = "Installation.Cafe.TenantId",
                    Description = CoreModel.CoreModelStrings.CafeTenantIdDescription,
                    IsEncrypted = false,
                    IsHidden = true,
                    IsReadOnly = false,
                    Value = regData.TenantId,
                    GlobalPropertySubGroup = cafePropSubGroup
                });

                // CAFE component registry URI
                DeleteProperty(context, "Installation.Cafe.ComponentRegistryUrl");
                // Stored as the Uri's string form, and ReadRegistrationDataFromDB and
                // GetComponentRegistryInfo rebuild a Uri from it with new Uri(value).
                propsToStore.Add(new GlobalPropertyItem()
                {
                    DisplayName = CoreModel.CoreModelStrings.CafeComponentRegistryUrlDisplayName,
                    Name = "Installation.Cafe.ComponentRegistryUrl",
                    Description = CoreModel.CoreModelStrings.CafeComponentRegistryUrlDescription,
                    IsEncrypted = false,
                    IsHidden = true,
                    IsReadOnly = false,
                    Value = regData.ComponentRegistryUrl.ToString(),
                    GlobalPropertySubGroup = cafePropSubGroup
                });

                // CAFE registry GUID
                DeleteProperty(context, "Installation.Cafe.ComponentRegistryId");
                // Stored as the Guid's string form so that new Guid(value) in
                // ReadRegistrationDataFromDB can parse it back.
                propsToStore.Add(new GlobalPropertyItem()
                {
                    DisplayName = CoreModel.CoreModelStrings.CafeComponentServiceIdDisplayName,
                    Name = "Installation.Cafe.ComponentRegistryId",
                    Description = CoreModel.CoreModelStrings.CafeComponentServiceIdDescription,
                    IsEncrypted = false,
                    IsHidden = true,
                    IsReadOnly = false,
                    Value = regData.ComponentRegistryId.ToString(),
                    GlobalPropertySubGroup = cafePropSubGroup
                });

                // user certificate
                DeleteProperty(context, "Installation.Cafe.SolutionUserCert");
                // The old certificate row is deleted even when the new certificate is null or
                // empty, so the stored row disappears and a later ReadRegistrationDataFromDB
                // throws for Installation.Cafe.SolutionUserCert.
                if (!string.IsNullOrEmpty(regData.SolutionUserCertificateAsString))
                {
                    // This Scramble call passes true as an extra argument, unlike the
                    // trusted-certificate calls, while reading uses the one-argument Unscramble.
                    propsToStore.Add(new GlobalPropertyItem()
                    {
                        DisplayName = CoreModel.CoreModelStrings.CafeSolutionUserCertificateDisplayName,
                        Name = "Installation.Cafe.SolutionUserCert",
                        Description = CoreModel.CoreModelStrings.CafeSolutionUserCertificateDescription,
                        IsEncrypted = true,
                        IsHidden = true,
                        IsReadOnly = false,
                        Value = ScramblerHelpers.Scramble(regData.SolutionUserCertificateAsString, true),
                        GlobalPropertySubGroup = cafePropSubGroup
                    });
                }

                // trusted certificates
                DeleteProperty(context, "Installation.Cafe.TrustedRemoteCertificates");
                // Unlike the other items this one is marked read-only; its scrambled value is a
                // comma-separated hash list that readers split on ','.
                propsToStore.Add(new GlobalPropertyItem()
                {
                    DisplayName = CoreModel.CoreModelStrings.CafeTrustedRemoteCertificatesDisplayName,
                    Name = "Installation.Cafe.TrustedRemoteCertificates",
                    Description = CoreModel.CoreModelStrings.CafeTrustedRemoteCertificatesDescription,
                    IsEncrypted = true,
                    IsHidden = true,
                    IsReadOnly = true,
                    Value = ScramblerHelpers.Scramble(regData.TrustedRemoteCertificateHashesAsString),
                    GlobalPropertySubGroup = cafePropSubGroup
                });


                // Each item joins the context only now, linked to the subgroup, so group, subgroup
                // and items are inserted together.
                foreach (var prop in propsToStore)
                {
                    context.AddToGlobalPropertyItems(prop);
                }

                // Commits the queued deletes and inserts together in one SaveChanges call.
                context.SaveChanges();
            }
        }



        /// <summary>
        /// Enumerating the query runs it against the database, so it finds only saved rows, not
        /// items added to the context but not yet saved. Every row with exactly this name is marked
        /// for deletion, duplicates included, and no match does nothing. The rows are removed only
        /// when the caller calls SaveChanges on the same context.
        /// </summary>
        public static void DeleteProperty(CoreModelEntities context, string propName)
        {
            var deletedProps = from g in context.GlobalPropertyItems where g.Name == propName select g;
            foreach (var prop in deletedProps)
            {
                context.DeleteObject(prop);
            }
        }


        /// <summary>
        /// Returns the trusted-certificate hashes unscrambled, as the comma-separated string that
        /// was stored.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static String GetTrustedCertificates(string sqlServer, string databaseName, String sqlUserName, String sqlPassword, bool sqlEncryptConnection)
        {
            string providerConnectionString = ConnectionFactory.GetAdoConnectionString(sqlServer, databaseName, sqlEncryptConnection, sqlUserName, sqlPassword);
            String entityConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities", providerConnectionString);

            String val;
            using (var context = new CoreModelEntities(entityConnectionString))
            {
                // If no row has this name, FirstOrDefault returns null and reading Value throws a
                // NullReferenceException, not the ApplicationException that
                // ReadRegistrationDataFromDB raises.
                String scrambledTrustedCertHashes = (from g in context.GlobalPropertyItems where g.Name == "Installation.Cafe.TrustedRemoteCertificates" select g).FirstOrDefault().Value;
                val = ScramblerHelpers.Unscramble(scrambledTrustedCertHashes);
            }
            return val;
        }

        /// <summary>
        /// Reads the stored registry URL and returns it as a Uri, with no scrambling involved.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static Uri GetComponentRegistryInfo(string sqlServer, string databaseName, String sqlUserName, String sqlPassword, bool sqlEncryptConnection)
        {
            string providerConnectionString = ConnectionFactory.GetAdoConnectionString(sqlServer, databaseName, sqlEncryptConnection, sqlUserName, sqlPassword);
            String entityConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities", providerConnectionString);

            Uri uri;
            using (var context = new CoreModelEntities(entityConnectionString))
            {
                // A missing row throws when Value is read, and a value that is not an absolute URI
                // makes the Uri constructor throw.
                String address = (from g in context.GlobalPropertyItems where g.Name == "Installation.Cafe.ComponentRegistryUrl" select g).FirstOrDefault().Value;
                uri = new Uri(address);
            }

            return uri;
        }

        /// <summary>
        /// Method for updating trusted certificate hashes.
        /// </summary>
        /// <param name="trustedHashesAsString">string of concatenated hashes with a ',' separator</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public static void UpdateTrustedCertificates(
            string sqlServer,
            string databaseName,
            String sqlUserName,
            String sqlPassword,
            bool sqlEncryptConnection,
            String trustedHashesAsString
        )
        {
            // Same connection setup as the other methods, with the encryption flag taken after the
            // credentials.
            string providerConnectionString = ConnectionFactory.GetAdoConnectionString(sqlServer, databaseName, sqlEncryptConnection, sqlUserName, sqlPassword);
            String entityConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities", providerConnectionString);

            using (var context = new CoreModelEntities(entityConnectionString))
            {
                // Same get-or-create steps as StoreRegistrationData, so this can run on a database
                // where registration was never stored.
                var propGroup = (from g in context.GlobalPropertyGroups where g.Name == "Installation" select g).FirstOrDefault();
                if (propGroup == null)
                {
                    propGroup = new GlobalPropertyGroup() { Name = "Installation", Description = CoreModel.CoreModelStrings.CoreInstallationPathAndURIsDescription };
                    context.AddToGlobalPropertyGroups(propGroup);
                }

                var cafePropSubGroup = (from g in context.GlobalPropertySubGroups where g.Name == "Cafe" select g).FirstOrDefault();
                if (cafePropSubGroup == null)
                {
                    cafePropSubGroup = new GlobalPropertySubGroup() { Name = "Cafe", Description = CoreModel.CoreModelStrings.CoreInstallationCafeGroupDescription };
                    cafePropSubGroup.GlobalPropertyGroup = propGroup;
                    context.AddToGlobalPropertySubGroups(cafePropSubGroup);
                }

                // trusted certificates
                DeleteProperty(context, "Installation.Cafe.TrustedRemoteCertificates");
                // Replaces only the trusted-certificate row, with the same flags as
                // StoreRegistrationData, and leaves the other registration rows untouched.
                context.AddToGlobalPropertyItems(new GlobalPropertyItem
                {
                    DisplayName = CoreModel.CoreModelStrings.CafeTrustedRemoteCertificatesDisplayName,
                    Name = "Installation.Cafe.TrustedRemoteCertificates",
                    Description = CoreModel.CoreModelStrings.CafeTrustedRemoteCertificatesDescription,
                    IsEncrypted = true,
                    IsHidden = true,
                    IsReadOnly = true,
                    Value = ScramblerHelpers.Scramble(trustedHashesAsString), 
                    GlobalPropertySubGroup = cafePropSubGroup
                });

                // The delete and the insert commit in this one call.
                context.SaveChanges();
            }
        }


        /// <summary>
        /// All five rows are looked up and checked before anything is built, so a missing row
        /// throws an ApplicationException naming that property and no partial RegistrationData is
        /// returned.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", Scope = "method")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static RegistrationData ReadRegistrationDataFromDB(string sqlServer, string databaseName, String sqlUserName, String sqlPassword, bool sqlEncryptConnection)
        {
            string providerConnectionString = ConnectionFactory.GetAdoConnectionString(sqlServer, databaseName, sqlEncryptConnection, sqlUserName, sqlPassword);
            String entityConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities", providerConnectionString);

            using (var context = new CoreModelEntities(entityConnectionString))
            {
                var tenantId = (from gpi in context.GlobalPropertyItems where gpi.Name == "Installation.Cafe.TenantId" select gpi).FirstOrDefault();
                if (tenantId == null)
                {
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Required registration property not found : {0}", "Installation.Cafe.TenantId"));
                }

                var componentRegistryUrl = (from gpi in context.GlobalPropertyItems where gpi.Name == "Installation.Cafe.ComponentRegistryUrl" select gpi).FirstOrDefault();
                if (componentRegistryUrl == null)
                {
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Required registration property not found : {0}", "Installation.Cafe.ComponentRegistryUrl"));
                }

                var scrambledUserCertificate = (from gpi in context.GlobalPropertyItems where gpi.Name == "Installation.Cafe.SolutionUserCert" select gpi).FirstOrDefault();
                if (scrambledUserCertificate == null)
                {
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Required registration property not found : {0}", "Installation.Cafe.SolutionUserCert"));
                }

                var componentRegistryId = (from gpi in context.GlobalPropertyItems where gpi.Name == "Installation.Cafe.ComponentRegistryId" select gpi).FirstOrDefault();
                if (componentRegistryId == null)
                {
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Required registration property not found : {0}", "Installation.Cafe.ComponentRegistryId"));
                }

                var scrambledTrustedCertHashes = (from gpi in context.GlobalPropertyItems where gpi.Name == "Installation.Cafe.TrustedRemoteCertificates" select gpi).FirstOrDefault();
                if (scrambledTrustedCertHashes == null)
                {
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Required registration property not found : {0}", "Installation.Cafe.TrustedRemoteCertificates"));
                }

                // The trusted hashes are split on ',' with no trimming, so "a,b" gives two
                // thumbprints and an empty stored list gives a single empty entry.
                RegistrationData regData = new RegistrationData();

                // remote registry info
                regData.SetComponentRegistryInfo(new Uri(componentRegistryUrl.Value), tenantId.Value);

                // The component registry id must parse as a Guid or the constructor throws, and
                // the third argument is a fresh Guid.NewGuid on every read that is never stored.
                regData.AddSolutionInfo(RegistrationData.ConvertCertStringToCertificate(ScramblerHelpers.Unscramble(scrambledUserCertificate.Value)),
                    new Guid(componentRegistryId.Value), Guid.NewGuid());

                // add in all of our trusted certificates
                regData.SetTrustedThumbprints(ScramblerHelpers.Unscramble(scrambledTrustedCertHashes.Value).Split(','));
                // The object is built from the row values inside the using block, before the
                // context is disposed.
                return regData;
            }

        }
    }
}
