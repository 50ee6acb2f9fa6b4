/*
 * Gathers the published blueprint documents of every tenant the authentication client finds into
 * one flat list. One authentication client stays open for the whole walk, while a new blueprint
 * client is created and disposed for each tenant. Each async call is waited on synchronously.
 */
namespace EvteTo.Cafe.Client.Setup
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using EvteTo.Cafe.AuthenticationTypes;
    using EvteTo.Cafe.BlueprintDocumentTypes;

    using WellaNor.Repository;

    public static class CafeBlueprints
    {
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static ICollection<BlueprintDocument> GetBlueprintsFromCafe()
        {
            var docs = new List<BlueprintDocument>();
            using (var authClient = CafeClientAbstractFactory.ClientFactory.Create<AuthenticationClient>())
            {
                // Reading Result blocks until the tenant list arrives; a faulted task throws an
                // AggregateException here.
                var tenants = authClient.FindTenants().Result;

                foreach (var tenant in tenants)
                {
                    using (var client = CafeClientAbstractFactory.ClientFactory.Create<BlueprintDocumentClient>())
                    {
                        var blueprints = client.GetAllPublishedBlueprintDocuments(tenant.Name).Result;
                        foreach (var blueprint in blueprints)
                        {
                            // Stamping TenantId keeps each document's tenant known once all
                            // tenants' documents share one list.
                            blueprint.TenantId = tenant.Id;
                            docs.Add(blueprint);
                        }
                    }
                }
            }

            return docs;
        }
    }
}
