using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using EvteTo.Cafe.ServiceCatalogTypes;
using EvteTo.Cafe.ComponentRegistryTypes;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe {
   /// <summary>
   /// Client for the catalog REST API. Every path below is relative and is resolved by the base
   /// class against this endpoint. Methods that return bool report the outcome of the underlying
   /// PUT, DELETE or create call.
   /// </summary>
   [EndpointTypeId("com.evteto.csp.core.cafe.catalog.api")]
   public class ServiceCatalogClient : CafeServiceClientBase {

      public ServiceCatalogClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user) : base(factory, endpoint, user) {}

      #region Service

      /// <summary>
      /// Creates an Catalog Service.
      /// </summary>
      /// <param name="tenantId"></param>
      /// <param name="subtenantId"></param>
      /// <param name="serviceName"></param>
      /// <param name="serviceDescription"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<Guid> CreateCatalogService(
         String tenantId,
         Guid? subtenantId,
         string serviceName,
         string serviceDescription
      ) {
         // The format call has no arguments, so the path is always exactly "services".
         var serviceRelativeUri = new Uri(String.Format(CultureInfo.InvariantCulture, "services"), UriKind.Relative);

         CatalogService serviceInfo = new CatalogService() {
            Organization = CreateOrganization(tenantId, subtenantId),
            Name = serviceName,
            Description = serviceDescription,
            Status = Status.Active
         };

         Uri serviceCreatedUri = await CreateResource(serviceRelativeUri, serviceInfo);

         // The new id is taken from the last path segment of the URI returned by the create call.
         // new Guid throws FormatException if that segment is not a GUID, for example when it has
         // a trailing slash.
         string serviceIdSegment = serviceCreatedUri.Segments.Last();

         return new Guid(serviceIdSegment);
      }

      /// <summary>
      /// Updates Catalog Service Information.
      /// </summary>
      /// <param name="serviceInfo"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> UpdateCatalogService(CatalogService serviceInfo) {
         // The path id comes from serviceInfo.Id. A null Id produces "services/", which addresses
         // the collection.
         var resourceUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "services/{0}", serviceInfo.Id), UriKind.Relative);
         return await PutResource(resourceUri, serviceInfo);
      }

      /// <summary>
      /// Lists all services
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<CatalogService>> ListAllServices() {
         var serviceUri = new Uri("services", UriKind.Relative);
         // GetPagedResource is used here, while most list calls use GetPagedResourceOrDefault, so
         // the two may behave differently when the server finds nothing.
         return await GetPagedResource<CatalogService>(serviceUri);
      }

      /// <summary>
      /// Finds the serviceId for a given service name. If it is not found then it
      /// will import the service based on the given information.
      /// </summary>
      /// <param name="tenantId"></param>
      /// <param name="subtenantId"></param>
      /// <param name="serviceName"></param>
      /// <param name="serviceDescription"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<Guid> FindOrCreateCatalogService(string tenantId, Guid? subtenantId, string serviceName, string serviceDescription) {
         // Every page of services is fetched before searching, so the cost of this call grows with
         // the size of the catalog.
         var services = await ListAllServices();
         // The match is an exact, case-sensitive comparison on Name only. Tenant and subtenant are
         // ignored, and when several services share the name, the first one in page order wins.
         CatalogService service = services.Where(s => s.Name == serviceName).FirstOrDefault();

         if (service != null) {
            // Value throws if the server returned a service without an Id.
            return service.Id.Value;
         }

         // A service is created only when no name matched. Two callers running at the same time
         // can both miss the name and create duplicates.
         return await CreateCatalogService(tenantId, subtenantId, serviceName, serviceDescription);
      }

      /// <summary>
      /// Finds the metdata for a CatalogService
      /// </summary>
      /// <param name="serviceId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<CatalogService> FindService(Guid serviceId) {
         Uri itemUri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}", serviceId.ToString()), UriKind.Relative);
         // The OrDefault variant is used so a missing service can be reported without throwing.
         // Callers should check the result for null.
         return await GetResourceOrDefault<CatalogService>(itemUri);
      }
      #endregion

      #region ResourceAction

      /// <summary>
      /// Lists all provider/resourceActions
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<ResourceAction>> ListAllResourceActions() {
         var resourceActionUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/resourceActions"), UriKind.Relative);
         return await GetPagedResource<ResourceAction>(resourceActionUri);
      }

      /// <summary>
      /// Creates a new resource action.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      /// <param name="id"></param>
      /// <param name="name"></param>
      /// <param name="description"></param>
      /// <param name="providerTypeId"></param>
      /// <param name="targetResourceTypeId"></param>
      /// <returns></returns>
      public async Task<bool> UpdateOrCreateResourceAction(string id, string name, string description, string providerTypeId, string targetResourceTypeId) {
         // ResourceActionType is always fixed to the literal ResourceAction. The same id is used
         // both in the body and in the PUT path.
         var resourceAction = new ResourceAction() {
            Id = id,
            ResourceActionType = "ResourceAction",
            Name = name,
            Description = description,
            ProviderTypeId = providerTypeId,
            TargetResourceTypeId = targetResourceTypeId
         };

         // PUT to the id-specific path creates the action or replaces it, depending on whether it
         // already exists.
         var resourceActionUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "provider/resourceActions/{0}", id), UriKind.Relative);
         return await PutResource(resourceActionUri, resourceAction);
      }

      /// <summary>
      /// Updates an action.
      /// </summary>
      /// <param name="resourceAction"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> UpdateResourceAction(ResourceAction resourceAction) {
         var resourceActionUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "provider/resourceActions/{0}", resourceAction.Id), UriKind.Relative);
         return await PutResource(resourceActionUri, resourceAction);
      }

      /// <summary>
      /// Finds a resource action.
      /// </summary>
      /// <param name="resourceActionId"></param>
      /// <returns></returns>
      public async Task<ResourceAction> FindResourceAction(string resourceActionId) {
         var resourceActionUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/resourceActions/{0}", resourceActionId), UriKind.Relative);
         return await GetResourceOrDefault<ResourceAction>(resourceActionUri);
      }

      #endregion

      /// <summary>
      /// Submit a resource action
      /// </summary>
      /// <param name="catalogResourceRequest"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<Guid> SubmitResourceActionRequest(
         CatalogResourceRequest catalogResourceRequest
      ) {
         // Both ResourceId and ActionId go directly into the path. A null value leaves an empty
         // segment.
         Uri requestUri = new Uri(
            string.Format(
               CultureInfo.InvariantCulture,
               "consumer/resources/{0}/actions/{1}/requests",
               catalogResourceRequest.ResourceId,
               catalogResourceRequest.ActionId
            ),
            UriKind.Relative
         );

         Uri requestCreatedUri = await CreateResource(requestUri, catalogResourceRequest);

         // The request id is read the same way as in CreateCatalogService, from the last segment
         // of the created URI, so the same FormatException rule applies.
         string requestIdSegment = requestCreatedUri.Segments.Last();

         return new Guid(requestIdSegment);
      }


      #region ResourceType

      /// <summary>
      /// Creates a resource type.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="tenantId"></param>
      /// <param name="subtenantId"></param>
      /// <param name="resourceId"></param>
      /// <param name="name"></param>
      /// <param name="description"></param>
      /// <param name="parentResourceTypeId"></param>
      /// <returns></returns>
      public Task<bool> UpdateOrCreateResourceType(
         string providerId,
         string tenantId,
         Guid? subtenantId,
         string resourceId,
         string name,
         string description,
         string parentResourceTypeId
      ) {
         // An empty or null tenant leaves Organization null, and in that case subtenantId is
         // ignored entirely.
         Organization org = null;
         if (!String.IsNullOrEmpty(tenantId)) {
            org = CreateOrganization(tenantId, subtenantId);
         }

         var resourceType = 
            new CatalogResourceType() { 
               Id = resourceId,
               ProviderTypeId = providerId,
               Organization = org, 
               Name = name,
               Description = description,
               ParentResourceTypeId = parentResourceTypeId
            };

         // Both overloads finish in the same PUT, and the id in the path comes from resourceId.
         return UpdateOrCreateResourceType(resourceType);
      }

      /// <summary>
      /// Creates a new resource type.
      /// </summary>
      /// <param name="resourceType"></param>
      /// <returns></returns>
      public async Task<bool> UpdateOrCreateResourceType(CatalogResourceType resourceType) {
         // The path id and the body id both come from resourceType.Id, so they always agree.
         var resourceUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "provider/resourceTypes/{0}", resourceType.Id), UriKind.Relative);
         return await PutResource(resourceUri, resourceType);
      }

      /// <summary>
      /// Finds a resource type.
      /// </summary>
      /// <param name="resourceTypeId"></param>
      /// <returns></returns>
      public async Task<CatalogResourceType> FindResourceType(string resourceTypeId) {
         var resourceTypeUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/resourceTypes/{0}", resourceTypeId), UriKind.Relative);
         return await GetResourceOrDefault<CatalogResourceType>(resourceTypeUri);
      }

      /// <summary>
      /// Deletes a resource type.
      /// </summary>
      /// <param name="resourceTypeId"></param>
      /// <returns></returns>
      public async Task<bool> DeleteResourceType(string resourceTypeId) {
         var resourceTypeUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/resourceTypes/{0}", resourceTypeId), UriKind.Relative);
         return await DeleteResource(resourceTypeUri);
      }

      #endregion

      #region CatalogItemType

      /// <summary>
      /// Creates a new catalog item type.
      /// </summary>
      /// <param name="id"></param>
      /// <param name="name"></param>
      /// <param name="description"></param>
      /// <param name="outputTypeId"></param>
      /// <param name="providerTypeId"></param>
      /// <returns></returns>
      public Task<bool> UpdateOrCreateCatalogItemType(
         string id,
         string name,
         string description,
         string outputTypeId,
         string providerTypeId
      ) {

         var catalogItemType = new CatalogItemType() {
            Id = id,
            Name = name,
            Description = description,
            OutputResourceTypeId = outputTypeId,
            ProviderTypeId = providerTypeId,
            ProviderId = null //This field is not currently used in the model.
         };

         return UpdateOrCreateCatalogItemType(catalogItemType);
      }

      /// <summary>
      /// Create a new catalog item type.
      /// </summary>
      /// <param name="catalogItemType"></param>
      /// <returns></returns>
      public async Task<bool> UpdateOrCreateCatalogItemType(CatalogItemType catalogItemType) {
         // The path id is taken from catalogItemType.Id, so the id inside the body decides which
         // type is written.
         var catalogItemTypeUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "provider/catalogItemTypes/{0}", catalogItemType.Id), UriKind.Relative);
         return await PutResource(catalogItemTypeUri, catalogItemType);
      }

      /// <summary>
      /// Finds a catalog item type.
      /// </summary>
      /// <param name="catalogItemTypeId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<CatalogItemType> FindCatalogItemType(string catalogItemTypeId) {
         var catalogItemTypeUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/catalogItemTypes/{0}", catalogItemTypeId), UriKind.Relative);
         return await GetResourceOrDefault<CatalogItemType>(catalogItemTypeUri);
      }

      /// <summary>
      /// Deletes a catalog item type.
      /// </summary>
      /// <param name="catalogItemTypeId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> DeleteCatalogItemType(string catalogItemTypeId) {
         var catalogItemTypeUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/catalogItemTypes/{0}", catalogItemTypeId), UriKind.Relative);
         return await DeleteResource(catalogItemTypeUri);
      }

      #endregion

      #region CatalogItem

      /// <summary>
      /// Creates a new catalog item.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="tenantId"></param>
      /// <param name="subtenantId"></param>
      /// <param name="bindingId"></param>
      /// <param name="name"></param>
      /// <param name="description"></param>
      /// <param name="typeId"></param>
      /// <param name="outputResourceTypeId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public Task<bool> UpdateOrCreateCatalogItem(
         Guid providerId,
         String tenantId,
         Guid? subtenantId,
         string bindingId,
         string name,
         string description,
         string typeId,
         string outputResourceTypeId
      ) {

         // Id is the binding id. Organization is always built here, even when tenantId is null.
         CatalogItem item = new CatalogItem() {
            Id = bindingId,
            Name = name,
            Description = description,
            IconId = null, //The API does not currently use this.
            TypeId = typeId,
            Organization = CreateOrganization(tenantId, subtenantId),
            OutputResourceTypeId = outputResourceTypeId
         };

         return UpdateOrCreateCatalogItem(providerId, item);
      }

      /// <summary>
      /// Adds or udpates the specified catalog item association to the specified service.  A null value for serviceId will disassocate from a service.
      /// </summary>
      /// <param name="bindingId"></param>
      /// <param name="serviceId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException">We may not have permissions to CatalogItems or Services or resources.</exception>
      public async Task<bool> AssociateCatalogItemToService(string bindingId, Guid? serviceId) {
         // Only the first catalog item whose provider binding matches is used. Any further matches
         // are left untouched.
         var catalogItem = FindAdminCatalogItemByBindingId(bindingId);

         //No catalogItem with the binding specified, nothing works.
         if (catalogItem == null) {
            // False here means no item carries this binding. No request is sent in that case.
            return false;
         }

         // The admin catalogItems path uses the item's own Id, not the binding id that was used to
         // find it.
         Uri catalogUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "catalogItems/{0}", catalogItem.Id), UriKind.Relative);
         // A null serviceId clears ServiceRef, which detaches the item from its service. The
         // modified admin item is then written back as a whole.
         catalogItem.ServiceRef = serviceId.HasValue ? new ServiceRef() { Id = serviceId.Value.ToString() } : null;
         return await PutResource(catalogUri, catalogItem);
      }

      /// <summary>
      /// Creates a new CatalogItem from the specified information.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="item"></param>
      /// <returns></returns>
      public async Task<bool> UpdateOrCreateCatalogItem(Guid providerId, CatalogItem item) {
         // The item is addressed under its provider, so the same binding id under a different
         // providerId refers to a different item.
         var catalogItemUri = new Uri(String.Format(System.Globalization.CultureInfo.InvariantCulture, "provider/providers/{0}/catalogItems/{1}", providerId, item.Id), UriKind.Relative);

         return await PutResource(catalogItemUri, item);
      }

      /// <summary>
      /// Finds a catalog item by id.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<CatalogItem> FindCatalogItem(Guid providerId, string bindingId) {
         var catalogItemUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/providers/{0}/catalogItems/{1}", providerId, bindingId), UriKind.Relative);
         return await GetResourceOrDefault<CatalogItem>(catalogItemUri);
      }

      /// <summary>
      /// Finds an admin catalog item that matches the specified id.
      /// </summary>
      /// <param name="id"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<AdminCatalogItem> FindAdminCatalogItem(string id) {
         var adminCatalogItemUri = new Uri(String.Format(CultureInfo.InvariantCulture, "catalogItems/{0}", id), UriKind.Relative);
         return await GetResourceOrDefault<AdminCatalogItem>(adminCatalogItemUri);
      }

      /// <summary>
      /// Finds catalog items by bindingId.
      /// </summary>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<AdminCatalogItem>> FindCatalogItemByBindingId(string bindingId) {
         // Single quotes are doubled so the value stays inside the quoted OData literal. For
         // example, O'Brien becomes O''Brien. A null bindingId is sent as an empty literal ('')
         // rather than throwing.
         var escapedBindingId = (bindingId ?? String.Empty).Replace("'", "''");
         // The value is inserted into the query string without percent-encoding. The Uri
         // constructor is left to handle any characters that are not allowed in a URI.
         var itemFilter = string.Format(CultureInfo.InvariantCulture, "$filter=providerBinding/bindingId eq '{0}'", escapedBindingId);
         var adminCatalogItemUri = new Uri(string.Format(CultureInfo.InvariantCulture, "catalogItems?{0}", itemFilter), UriKind.Relative);
         return await GetPagedResourceOrDefault<AdminCatalogItem>(adminCatalogItemUri);
      }


      /// <summary>
      /// Finds only the 1st item.
      /// </summary>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public AdminCatalogItem FindAdminCatalogItemByBindingId(string bindingId) {
         // This blocks the calling thread until every page has been fetched. Any failure surfaces
         // wrapped in an AggregateException rather than as the original exception.
         var items = FindCatalogItemByBindingId(bindingId).Result.ToList();
         // The result is null when no item matches the binding.
         return items.FirstOrDefault();
      }

      /// <summary>
      /// Lists all catalog items.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<AdminCatalogItem>> ListAllCatalogItems() {
         var adminCatalogItemUri = new Uri(String.Format(CultureInfo.InvariantCulture, "catalogItems"), UriKind.Relative);
         return await GetPagedResourceOrDefault<AdminCatalogItem>(adminCatalogItemUri);
      }

      /// <summary>
      /// Lists all consumer/resources.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<ConsumerResource>> ListAllCatalogResources() {
         var consumerResourceUri = new Uri(String.Format(CultureInfo.InvariantCulture, "consumer/resources"), UriKind.Relative);
         return await GetPagedResourceOrDefault<ConsumerResource>(consumerResourceUri);
      }

      /// <summary>
      /// Lists all the catalogItems in the service.
      /// </summary>
      /// <param name="serviceId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<AdminCatalogItem>> ListAllServiceCatalogItems(Guid serviceId) {
         // serviceId is formatted in the default Guid form, with hyphens and no braces.
         var adminCatalogItemUri = new Uri(String.Format(CultureInfo.InvariantCulture, "services/{0}/catalogItems", serviceId), UriKind.Relative);
         return await GetPagedResourceOrDefault<AdminCatalogItem>(adminCatalogItemUri);
      }

      /// <summary>
      /// Deletes a catalogItem.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> DeleteCatalogItem(Guid providerId, string bindingId) {
         var catalogItemUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/providers/{0}/catalogItems/{1}", providerId, bindingId), UriKind.Relative);
         return await DeleteResource(catalogItemUri);
      }

      #endregion 

      #region CatalogResource

      /// <summary>
      /// Updates or creates a new CatalogResource from the specified information.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public Task<bool> UpdateOrCreateCatalogResource(
         String id,
         String name,
         String description,
         string resourceTypeId,
         string catalogItemId,
         string tenantId,
         Guid subtenantId,
         Guid providerId,
         string requestId,
         string parentResourceId,
         MoneyTimeRate resourceCost,
         LiteralMap data,
         string cafeRequestId
      ) {

         // The Organization is always built here. A subtenantId of Guid.Empty is still sent as a
         // value, not as null.
         var item = new CatalogResource() {
            Id = id,
            Name = name,
            Description = description,
            ResourceTypeId = resourceTypeId,
            CatalogItemId = catalogItemId,
            CatalogItemRequestId = requestId,
            CafeRequestId = cafeRequestId,
            ParentResourceId = parentResourceId,
            Organization = CreateOrganization(tenantId, subtenantId),
            ResourceData = data,
         };

         // Costs is always set, even when resourceCost is null, so the body then carries a Costs
         // object with a null LeaseRate.
         item.Costs = new ResourceCosts() {
            LeaseRate = resourceCost
         };

         return UpdateOrCreateCatalogResource(providerId, item);
      }

      public async Task<bool> UpdateOrCreateCatalogResource(Guid providerId, CatalogResource item) {
         var catalogResourceUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/providers/{0}/resources/{1} ", providerId, item.Id), UriKind.Relative);

         return await PutResource(catalogResourceUri, item);
      }

      /// <summary>
      /// Finds a catalog resource by id.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<CatalogResource> FindCatalogResource(Guid providerId, string bindingId) {
         // This is the provider view of a resource. FindConsumerResource reads the consumer view
         // under a different path.
         var catalogResourceUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/providers/{0}/resources/{1}", providerId, bindingId), UriKind.Relative);
         return await GetResourceOrDefault<CatalogResource>(catalogResourceUri);
      }

      /// <summary>
      /// Finds Root Resource for the specified catalog resource by id.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<CatalogResource> FindCatalogResourceRootResource(Guid providerId, string bindingId) {
         // The root is resolved by the server from the resource identified by the binding id.
         var catalogRootResourceUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/providers/{0}/resources/{1}/root", providerId, bindingId), UriKind.Relative);
         return await GetResourceOrDefault<CatalogResource>(catalogRootResourceUri);
      }

      /// <summary>
      /// Finds a consumer resource for the specified catalog resource by id.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<ConsumerResource> FindConsumerResource(string id) {
         var consumerResourceUri = new Uri(String.Format(CultureInfo.InvariantCulture, "consumer/resources/{0}", id), UriKind.Relative);
         return await GetResourceOrDefault<ConsumerResource>(consumerResourceUri);
      }


      /// <summary>
      /// Deletes a catalogResource.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="bindingId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> DeleteCatalogResource(Guid providerId, string bindingId) {
         var catalogResourceUri = new Uri(String.Format(CultureInfo.InvariantCulture, "provider/providers/{0}/resources/{1} ", providerId, bindingId), UriKind.Relative);
         return await DeleteResource(catalogResourceUri);
      }

      /// <summary>
      /// Completes the specified request.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="requestId"></param>
      /// <param name="completionState"></param>
      /// <param name="completionDetails"></param>
      /// <returns></returns>
      public Task<bool> CompleteRequest(
         Guid providerId,
         string requestId,
         RequestCompletionState completionState,
         string completionDetails
      ) {

         // This overload only wraps its arguments. Truncation of the details happens in the
         // overload it calls.
         CatalogRequestCompletion completion = new CatalogRequestCompletion() {
            CompletionState = completionState,
            CompletionDetails = completionDetails
         };

         return CompleteRequest(providerId, requestId, completion);
      }


      /// <summary>
      /// Completes a catalog request.
      /// </summary>
      /// <param name="providerId"></param>
      /// <param name="requestId"></param>
      /// <param name="requestCompletion"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> CompleteRequest(
         Guid providerId,
         string requestId,
         CatalogRequestCompletion requestCompletion
      ) {
         // The substring keeps the full length of the TruncatedString template free, so the
         // formatted result stays within 255 characters as long as the template holds its
         // placeholder. For example, 300 characters of details and a 10-character template keep
         // the first 245 characters. This rewrites CompletionDetails on the caller's object, not
         // on a copy.
         int detailsMaxLen = 255;
         if (requestCompletion.CompletionDetails != null && requestCompletion.CompletionDetails.Length > detailsMaxLen) {
            // This check runs before the request is sent, so the server never receives details
            // longer than the limit. Null details and details of 255 characters or fewer are sent
            // unchanged.
            requestCompletion.CompletionDetails = String.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.TruncatedString,
               requestCompletion.CompletionDetails.Substring(0, detailsMaxLen - EvteToCafeStrings.TruncatedString.Length));
         }

         var requestUri = new Uri(
            string.Format(
               CultureInfo.InvariantCulture,
               "provider/providers/{0}/requests/{1}/complete",
               providerId,
               requestId
            ),
            UriKind.Relative
         );

         // Completion goes through UpdateOrCreateResource rather than PutResource, unlike the
         // other writes to provider paths in this class.
         return await UpdateOrCreateResource(requestUri, requestCompletion);
      }

      #endregion

      #region Entitlements

      /// <summary>
      /// Lists all entitlements.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<Entitlement>> ListAllEntitlements() {
         // The trailing slash here matches the path that CreateEntitlement uses.
         var entitlementsUri = new Uri("entitlements/", UriKind.Relative);
         return await GetPagedResourceOrDefault<Entitlement>(entitlementsUri);
      }

      /// <summary>
      /// Searches for an entitlement by name.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<Entitlement>> FindEntitlementByName(string entitlementName) {
         // Quotes are doubled first and the result is percent-encoded afterwards. For example, a
         // b's becomes a b''s and then a%20b%27%27s. Doing it in the other order would leave the
         // quotes unescaped for OData.
         var escapedName = entitlementName.Replace("'", "''");
         var entitlementFilter = string.Format(CultureInfo.InvariantCulture, "$filter=name eq '{0}'", Uri.EscapeDataString(escapedName));
         var entitlementUri = new Uri(string.Format(CultureInfo.InvariantCulture, "entitlements?{0}", entitlementFilter), UriKind.Relative);
         return await GetPagedResourceOrDefault<Entitlement>(entitlementUri);
      }

      /// <summary>
      /// Finds a given entitlement.
      /// </summary>
      /// <param name="entitlementId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<Entitlement> FindEntitlement(string entitlementId) {
         var entitlementUri = new Uri(String.Format(CultureInfo.InvariantCulture, "entitlements/{0}", entitlementId), UriKind.Relative);
         return await GetResourceOrDefault<Entitlement>(entitlementUri);
      }

      /// <summary>
      /// Creates an entitlement.
      /// </summary>
      /// <param name="entitlement"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> CreateEntitlement(Entitlement entitlement) {
         // The new entitlement is sent to the collection path. Its id, if any, is not placed in
         // the URI.
         var entitlementUri = new Uri("entitlements/", UriKind.Relative);
         return await UpdateOrCreateResource(entitlementUri, entitlement);
      }

      /// <summary>
      /// Updates an entitlement.
      /// </summary>
      /// <param name="entitlement"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> UpdateEntitlement(Entitlement entitlement) {
         // An update is addressed by entitlement.Id. A null Id would target the collection path
         // instead.
         var entitlementUri = new Uri(String.Format(CultureInfo.InvariantCulture, "entitlements/{0}", entitlement.Id), UriKind.Relative);
         return await PutResource(entitlementUri, entitlement);
      }

      /// <summary>
      /// Deletes an entitlement.
      /// </summary>
      /// <param name="entitlementId"></param>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      public async Task<bool> DeleteEntitlement(string entitlementId) {
         var entitlementUri = new Uri(String.Format(CultureInfo.InvariantCulture, "entitlements/{0}", entitlementId), UriKind.Relative);
         return await DeleteResource(entitlementUri);
      }

      #endregion

      /// <summary>
      /// Lists all the resource operations.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="CafeRequestException"></exception>
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
      public async Task<IEnumerable<ResourceOperation>> ListAllResourceOperations() {
         var resourceOperationsUri = new Uri("resourceOperations/", UriKind.Relative);
         return await GetPagedResourceOrDefault<ResourceOperation>(resourceOperationsUri);
      }

      /// <summary>
      /// A null subtenant becomes a null Subtenant, and the tenant is copied exactly as given,
      /// including null.
      /// </summary>
      private static Organization CreateOrganization(string tenantId, Guid? subtenantId) {
         Organization org = new Organization() {
            Subtenant = subtenantId.HasValue ? subtenantId.Value.ToString() : null,
            Tenant = tenantId
         };

         return org;
      }
   }
}
