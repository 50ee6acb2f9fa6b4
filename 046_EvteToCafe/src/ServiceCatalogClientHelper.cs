namespace EvteTo.Cafe
{
    using System.Collections.Generic;
    using System.Linq;
    using EvteTo.Cafe.ServiceCatalogTypes;

    /// <summary>
    /// Provides a synchronize functionality of Service Catalog entities
    /// at client side.
    /// </summary>
    public static class ServiceCatalogClientHelper
    {
        /// <summary>
        /// Sync all Resource Operations with Resource Operations set
        /// for given Entitlement.
        /// </summary>
        /// <param name="entitlement">Entitlement object.</param>
        /// <param name="resourceOperations">Resource Operations as per the Entitlement.</param>
        public static void SyncEntitledResourceOperations(Entitlement entitlement, IEnumerable<ResourceOperation> resourceOperations)
        {
            // Removing all the resourceoperations that are not found in all resource operations
            // Any operation, user removed from definition should not be in Entitled
            for (int i = entitlement.EntitledResourceOperations.Count - 1; i >= 0; i--)
            {
               // Walks backwards so RemoveAt(i) does not shift entries still to be checked; a
               // forward loop would skip the element after each removal. resourceOperations is
               // enumerated once per entitled entry, so a lazy sequence is re-run each time.
               if (!resourceOperations.Any(ro => entitlement.EntitledResourceOperations[i].ResourceOperationRef.Id == ro.Id))
                {
                    entitlement.EntitledResourceOperations.RemoveAt(i);
                }
            }

            // Iterate over all available Operations and add the missing one
            foreach (var operation in resourceOperations)
            {
                // Runs after the removal pass, so only operations still present are matched; an id
                // listed twice in resourceOperations is added once, since the first copy is found
                // on the next iteration.
                var entitledOperation = entitlement.EntitledResourceOperations
                        .Where(ero => ero.ResourceOperationRef.Id == operation.Id)
                        .FirstOrDefault();

                if (entitledOperation == null)
                {
                    // New entries always start active; existing entries keep their Active flag
                    // untouched.
                    entitledOperation = new EntitledResourceOperation
                    {
                        Active = true,
                        ExternalId = operation.ExternalId,
                        ResourceOperationRef = new ResourceOperationRef
                        {
                            Id = operation.Id, // The identifier of the Resource Operation
                            Label = operation.Name, // The display neame of the Resource Operation
                        },

                        // Resource type is included as per documentation though Catalog
                        // service seems to take from the Operations itself.
                        TargetResourceTypeRef = operation.TargetResourceTypeRef
                    };

                    // Type names other than these two leave ResourceOperationType unset on the new
                    // entry.
                    switch (operation.TypeName)
                    {
                        case "ResourceAction":
                            entitledOperation.ResourceOperationType = "ACTION";
                            break;
                        case "ResourceExtension":
                            entitledOperation.ResourceOperationType = "EXTENSION";
                            break;
                    }

                    entitlement.EntitledResourceOperations.Add(entitledOperation);
                }
            }
        }

        /// <summary>
        /// Sync all Catalog Items with Catalog Items set
        /// for given Entitlement.
        /// </summary>
        /// <param name="entitlement">Entitlement object.</param>
        /// <param name="catalogItems">Catalog Items as per the Entitlement.</param>
        public static void SyncEntitledCatalogItems(Entitlement entitlement, IEnumerable<AdminCatalogItem> catalogItems)
        {
            // Removing all the entitled catalog items that are not found in all catalog items
            // Any item, user removed from definition should not be in Entitled
            for (int i = entitlement.EntitledCatalogItems.Count - 1; i >= 0; i--)
            {
                // Reverse index order keeps removals from skipping items. Matching is by Id only,
                // so an entry whose item changed in other fields is kept as is.
                if (!catalogItems.Any(ci => entitlement.EntitledCatalogItems[i].CatalogItem.Id == ci.Id))
                {
                    entitlement.EntitledCatalogItems.RemoveAt(i);
                }
            }

            // Iterate over all available Catalog Items and add the missing one
            foreach (var item in catalogItems)
            {
                // A catalog item repeated in catalogItems is added only once, because the earlier
                // copy is already in the list when the repeat is checked.
                var catalogItem = entitlement.EntitledCatalogItems
                        .Where(eci => eci.CatalogItem.Id == item.Id)
                        .FirstOrDefault();

                if (catalogItem == null)
                {
                    // The entry holds the same AdminCatalogItem instance passed in, not a copy, so
                    // later edits to item show through the entitlement.
                    catalogItem = new EntitledCatalogItems
                    {
                        CatalogItem = item,
                        Active = true
                    };

                    entitlement.EntitledCatalogItems.Add(catalogItem);
                }
            }
        }
    }
}
