using System;
using EvteTo.Cafe.ServiceCatalogTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Specifies constants and utility methods used throughout CSP, primarily for RaldaVik templates and infrastructure services.
    /// </summary>
    public static class Constants
    {
        //---------------------------------------------------------------------
        // Misc constants
        //---------------------------------------------------------------------
        /// <summary>
        /// Specifies the Version Number of CAFE.
        /// </summary>
        public const string CafeVersionNumber = "6.2";

        //---------------------------------------------------------------------

        /// <summary>
        /// Specifies simple name of infrastructure service. Does not contain spaces. This name should be used when addressing a
        /// subscriber to a topic published by this service. NOTE: if you change this, you will break upgrade for
        /// RaldaVik supermarine service. as it uses constant defined in msi: "InfrastructureServiceName".
        /// </summary>
        public const string InfrastructureServiceName = "raldavik-service";

        /// <summary>
        /// A message key that represents the infrastructure service name.
        /// </summary>
        public const string InfrastructureServiceNameMessageKey = "{com.evteto.csp.component.raldavik.proxy.provider@iaasservice.name}";
        //---------------------------------------------------------------------

        public const string EvteToProductIdBase = "com.evteto.csp";

        /// <summary>
        /// Specifies product ID for the RaldaVik service.
        /// </summary>
        public const string InfrastructureServiceProductId = EvteToProductIdBase + ".raldavik";

        /// <summary>
        /// Specifies the prefix for the REST API clients that are to be created in the admin console for
        /// each tenant that hosts their own Solution User.
        /// </summary>
        public const string SolutionClientsNamePrefix = "sso.usr-{0}";
        /// <summary>
        /// Short service type ID; InfrastructureServiceType below is the fully qualified form,
        /// "com.evteto.csp.raldavik.blueprint.service".
        /// </summary>
        public const string InfrastructureServiceTypeId = "blueprint.service";

        /// <summary>
        /// Specifies the service type ID for the infrastructure service.
        /// </summary>
        public const string InfrastructureServiceType = EvteToProductIdBase + ".raldavik" + ".blueprint.service";
        /// <summary>
        /// This is the catalog service provider type for plug-in resource usage.
        /// </summary>
        public const string InfrastructureServiceCatalogProviderType = "com.evteto.csp.raldavik.blueprint.service";

        /// <summary>
        /// Specifies the prefix for the Solution User that is to be created in vCac-Identity for
        /// each tenant in CAFE.
        /// </summary>
        public const string SolutionUserNamePrefix = "raldavik.usr-{0}";

        /// <summary>
        /// Specifies the prefix for the Management Agent certificates.
        /// </summary>
        public const string ManagementAgentCertificatePrefix = "EvteTo Management Agent ";
        //---------------------------------------------------------------------

        /// <summary>
        /// Specifies the base endpoint type ID for the RaldaVik service endpoint.
        /// </summary>
        public const string InfrastructureBaseEndpointTypeId = "com.evteto.csp.raldavik";

        /// <summary>
        /// Specifies the endpoint type ID for the RaldaVik service UI.
        /// </summary>
        public const string InfrastructureUiEndpointTypeId = InfrastructureBaseEndpointTypeId + ".ui";

        /// <summary>
        /// Specifies the endpoint type ID for the RaldaVik service API.
        /// </summary>
        public const string InfrastructureApiEndpointTypeId = InfrastructureBaseEndpointTypeId + ".api";

        /// <summary>
        /// Specifies the endpoint type ID for the RaldaVik service tenant repository.
        /// </summary>
        public const string InfrastructureRepositoryEndpointTypeId = InfrastructureBaseEndpointTypeId + ".repository";

        /// <summary>
        /// Specifies the endpoint type ID for the RaldaVik service status.
        /// </summary>
        public const string InfrastructureStatusEndpointTypeId = "com.evteto.csp.core.cafe.service.registry.status";

        /// <summary>
        /// Specifies the endpoint type ID for the callback to the Cafe appliance configuration service.
        /// </summary>
        public const string SslCallbackEndpointTypeId = "com.evteto.csp.cafe.shell.ssl-callback";
        //---------------------------------------------------------------------

        /// <summary>
        /// Specifies the plug-in ID for the RaldaVik service virtual plug-in.
        /// </summary>
        public const string UIPluginId = "com.evteto.csp.components.raldavik-proxy-provider"; 

        /// <summary>
        /// Specifies the product URL for the RaldaVik service virtual plug-in.
        /// </summary>
        public const string UIPluginUrl = "https://com.evteto.csp.component.raldavik.proxy.provider.plugin.vproxy";

        /// <summary>
        /// Specifies the plug-in ID for the RaldaVik service ui plug-in.
        /// </summary>
        public const string UIFormsPluginId = "com.evteto.csp.components.raldavik-ui.forms";

        /// <summary>
        /// Specifies the product URL for the RaldaVik service ui plug-in.
        /// </summary>
        public const string UIFormsPluginUrl = "https://" + InfrastructureUiEndpointTypeId + ".vproxy";
        //---------------------------------------------------------------------

        /// <summary>
        /// Specifies the ID of the shell UI plug-in tab associated with work item interfaces.
        /// </summary>
        public const string ShellUIInboxTab = "cafe.work.items.list";
        //---------------------------------------------------------------------

        /// <summary>
        /// Specifies the ID of the shell UI plug-in tab associated with Items.
        /// </summary>
        public const string ShellUIItemsTab = "csp.catalog.item.list";


        //---------------------------------------------------------------------
        // Custom properties 
        //---------------------------------------------------------------------

        /// <summary>
        /// Specifies the custom properties used for capturing computed "user provisioned" hostnames of
        /// a tenant's machine based on the naming patterns in Tenant Configuration.
        /// </summary>
        public const string MachineNamePrefix = "Request.ServiceCatalog.Machine";

        /// <summary>
        /// Contains the "Request.ServiceCatalog.Machine" prefix for failed virtual machine names.
        /// </summary>
        public const string FailedVMProp = MachineNamePrefix + "FailedName";

        /// <summary>
        /// Contains the "Request.ServiceCatalog.Machine" prefix for successfully provisioned virtual machine names.
        /// </summary>
        public const string ProvisionedVMProp = MachineNamePrefix + "ProvisionedName";

        /// <summary>
        /// Specifies the custom properties used for capturing computed "user provisioned" names of
        /// a tenant's component A based on the naming patterns in Tenant Configuration.
        /// </summary>
        public const string ComponentMachineNamePrefix = "Request.ServiceCatalog.Component";

        /// <summary>
        /// Contains the "Request.ServiceCatalog.Component" prefix for failed component virtual machine names.
        /// </summary>
        public const string FailedComponentProp = ComponentMachineNamePrefix + "FailedName";

        /// <summary>
        /// Contains the "Request.ServiceCatalog.Component" prefix for successfully provisioned component virtual machine names.
        /// </summary>
        public const string ProvisionedComponentProp = ComponentMachineNamePrefix + "ProvisionedName";

        /// <summary>
        /// Specifies the custom property used for capturing the number of machine items a 
        /// user has requested (and if any of these succeed) within a top level request.
        /// </summary>
        public const string NumberRequestedProperty = "NumRequested";

        /// <summary>
        /// Specifies the custom property used for capturing the callback service ID for the RaldaVik service.
        /// </summary>
        public const string RequestCallbackServiceIdProperty = "Request.Cafe.Callback.Service.Id";

        /// <summary>
        /// Specifies the custom property used for capturing the request ID associated with a parent request.
        /// </summary>
        public const string RequestParentRequestIdProperty = "Request.Cafe.Parent.Request.Id";

        /// <summary>
        /// Specifies the custom property used for capturing the list of machine IDs associated with a top-level request.
        /// </summary>
        public const string RequestMachineIdsProperty = "Request.Cafe.Machine.Ids";

        /// <summary>
        /// Specifies the custom property used to define the action name associated with a request (e.g. CreateNetwork).
        /// </summary>
        public const string RequestActionNameProperty = "Request.Cafe.Action.Name";

        /// <summary>
        /// Specifies the custom property used for capturing the tracking ID associated with an action request.
        /// </summary>
        public const string RequestActionTrackingIdProperty = "Request.Action.Tracking.Id";

        //---------------------------------------------------------------------

        public const int RegisterCatalogTypesRetryAttempts = 5;
        /// <summary>
        /// Used with RegisterCatalogTypesRetryAttempts: 5 attempts 5 seconds apart wait about 20
        /// seconds in total between tries.
        /// </summary>
        public const int RegisterCatalogTypesRetryIntervalInSeconds = 5;
        /// <summary>
        /// 1800 seconds is 30 minutes; registration gets a much longer timeout than ordinary calls.
        /// </summary>
        public const int HttpClientTimeoutForServiceRegistrationInSeconds = 1800; // 30 mins
        /// <summary>
        /// In seconds, like the other timeouts; 900 is 15 minutes.
        /// </summary>
        public const int HttpClientTimeoutForUpgradingAdministrators = 900; // 15 mins

        /// <summary>
        /// With a 1 second poll interval, a registration command can be polled up to about 1800
        /// times before it times out.
        /// </summary>
        public const int CommandTimeoutForServiceRegistrationInSeconds = 1800; // 30 mins
        public const int PollIntervalForServiceRegistrationInSeconds = 1;

        /// <summary>
        /// Used when the config key below is absent: 10 items per page.
        /// </summary>
        public const int CafeServiceClientRequestPageSizeDefault = 10;
        /// <summary>
        /// 3600 seconds is one hour; used when "cafeTimeoutInSeconds" is not set.
        /// </summary>
        public const int CafeServiceClientRequestDefaultTimeoutInSeconds = 3600;
        /// <summary>
        /// Configuration key names; changing them makes existing settings be ignored and the
        /// defaults above used.
        /// </summary>
        public const string CafeRequestPageSizeConfigKey = "cafeRequestPageSize";
        public const string CafeRequestTimeoutConfigKey = "cafeTimeoutInSeconds";

        /// <summary>
        /// Together with the unit below, the cost basis is 1 day.
        /// </summary>
        public const int MachineCostBasisTimeAmount = 1;
        public const TimeUnitType MachineCostBasisTimeUnit = TimeUnitType.Days;

        /// <summary>
        /// Media type for the admin OAuth2 client payload; the server compares it as an exact
        /// string.
        /// </summary>
        public const string HorizonAdminClientContentType = "application/vnd.evteto.horizon.manager.oauth2client+json";
    }
}
