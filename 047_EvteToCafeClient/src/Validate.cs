/*
 * Checks that records in the management model have counterparts served by Cafe clients: a property
 * definition, a blueprint document, or an equal reservation count. Each check returns true
 * immediately when the SkipValidation app setting parses as true. Each method builds its own model
 * context and client and blocks on every asynchronous call through Result.
 */
namespace EvteTo.Cafe.Client
{
    using System;
    using System.Configuration;
    using System.Linq;

    using WellaNor.Common.Tracking;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;

    public static class Validate
    {
        /// <summary>
        /// True only when Cafe returns a definition and its Id equals the PropertyName of the
        /// management definition found under the same name.
        /// </summary>
        public static bool ValidateUpgradedPropertyDefinition(string propertyDefinitionId)
        {
            if (SkipValidation())
            {
                return true;
            }

            using (var client = CafeClientAbstractFactory.ClientFactory.Create<PropertyDefinitionClient>())
            {
                var cafePropertyDefinition = client.GetPropertyDefinition(propertyDefinitionId).Result;
                var context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                // ToList loads every property definition, so the name match runs in memory.
                var managementPropertyDefinition =
                    context.PropertyDefinitions.ToList().FirstOrDefault(pd => pd.PropertyName == propertyDefinitionId);

                if (cafePropertyDefinition != null && managementPropertyDefinition != null &&
                    cafePropertyDefinition.Id == managementPropertyDefinition.PropertyName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The template must exist, because its TenantID is read without a null check to get a
        /// holder-of-key token signed with the solution certificate. That token opens the document
        /// client, and any non-null document counts as success.
        /// </summary>
        public static bool ValidateUpgradedBlueprint(Guid blueprintId)
        {
            if (SkipValidation())
            {
                return true;
            }

            var mmContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var vt = mmContext.VirtualMachineTemplates.Where(t => t.VirtualMachineTemplateID == blueprintId).FirstOrDefault();

            var solutionContext = CafeClientAbstractFactory.ClientFactory.GetSolutionContext().Result;
            var holderOfKeyToken = CafeClientAbstractFactory.ClientFactory.GetHolderOfKeyTokenAsync(vt.TenantID, solutionContext.Certificate).Result;
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<BlueprintDocumentClient>(holderOfKeyToken).Result)
            {
                var cafeDoc = client.GetBlueprintDocument(blueprintId.ToString()).Result;
                if (cafeDoc != null)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool ValidateReservationSync()
        {
            if (SkipValidation())
            {
                return true;
            }

            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // Host reservations with MachineType 3 are left out of the count before comparing.
            var mmCount =
                managementContext.HostReservations.Where(
                    hr => hr.MachineType != 3).LongCount();
            Logs.WriteInfo("Number of RaldaVik Reservations = {0}", mmCount);

            using (var reservationClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<ReservationClient>().Result)
            {
                var cafeCount = reservationClient.ReservationCount().Result;
                Logs.WriteInfo("Number of Cafe Reservations = {0}", cafeCount);
                // Both counts are logged first; for example, 12 management reservations against 11
                // in Cafe returns false.
                if (mmCount == cafeCount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A missing or unparsable setting means validation runs; for example, "yes" fails
        /// bool.TryParse and gives false, while "True" gives true.
        /// </summary>
        private static bool SkipValidation()
        {
            bool skipValidation;
            if (bool.TryParse(ConfigurationManager.AppSettings["SkipValidation"], out skipValidation))
            {
                return skipValidation;
            }

            return false;
        }
    }
}
