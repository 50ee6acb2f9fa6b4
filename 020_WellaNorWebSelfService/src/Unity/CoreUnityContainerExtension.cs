#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

using System.Diagnostics.CodeAnalysis;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Services;
using WellaNor.Web.SelfService.Controllers;
using WellaNor.Web.SelfService.Services;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace WellaNor.Web.SelfService.Unity
{
    /// <summary>
    /// IoC Container Extension for Web
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class CoreUnityContainerExtension : UnityContainerExtension
    {
        #region Unity Extension Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            // Unity builds objects only when they are resolved, so these groups can run in any
            // order. If the same mapping were registered twice, the later call would replace the
            // earlier one.
            RegisterControllers();
            RegisterRepositories();
            RegisterServices();
        }

        #region Private Methods

        /// <summary>
        /// Registers the controllers.
        /// </summary>
        private void RegisterControllers()
        {
            // Each controller is mapped to itself with no lifetime manager, so it is transient and
            // every resolve returns a fresh controller. MVC needs a fresh controller for each
            // request, so adding a singleton lifetime here would share one controller across
            // requests.
            Container.RegisterType<AccountController, AccountController>();
            Container.RegisterType<AppServiceController, AppServiceController>();
            Container.RegisterType<BlueprintController, BlueprintController>();
            Container.RegisterType<DisplayIconController, DisplayIconController>();
            Container.RegisterType<ErrorController, ErrorController>();
            Container.RegisterType<HomeController, HomeController>();
            Container.RegisterType<MachineController, MachineController>();
            Container.RegisterType<RequestController, RequestController>();
            Container.RegisterType<StorageVolumeController, StorageVolumeController>();
            Container.RegisterType<UserLogController, UserLogController>();
            Container.RegisterType<UserPreferencesController, UserPreferencesController>();
        }

        /// <summary>
        /// Registers the repositories.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void RegisterRepositories()
        {
            // The session factory is the only singleton among the repository registrations. The
            // container owns the lifetime manager and the factory it creates, which is why the
            // CA2000 warning about the undisposed manager is suppressed on this method.
            Container.RegisterType<IBusinessSessionFactory, BusinessSessionFactory>(new ContainerControlledLifetimeManager());
            // Each helper below covers one model area. The calls only add mappings, so splitting
            // or reordering them changes nothing at resolve time.
            RegisterManagementModelRepositories();
            RegisterSecurityModelRepositories();
            RegisterAmazonWSModelRepositories();
            RegisterProfileModelRepositories();
            RegisterRepositoryModelRepositories();
        }

        /// <summary>
        /// Registers the repositories.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void RegisterManagementModelRepositories()
        {
            // Lookup is by exact closed generic type. A constructor parameter of
            // IRepository<ManagementModel.Announcement> gets a new AnnouncementRepository. An
            // entity type that is not listed has no mapping, and Unity cannot build the interface
            // on its own.
            Container.RegisterType<IRepository<ManagementModel.Announcement>, AnnouncementRepository>();
            Container.RegisterType<IRepository<ManagementModel.AppAppearance>, AppAppearanceRepository>();
            Container.RegisterType<IRepository<ManagementModel.ApprovalInstanceItem>, ApprovalInstanceItemRepository>();
            // This maps only the base reservation type. A request for IRepository of a type
            // derived from BaseReservation is a different closed type and does not match this
            // line.
            Container.RegisterType<IRepository<Common.Models.BaseReservation>, ReservationRepository<Common.Models.BaseReservation>>();
            Container.RegisterType<IRepository<ManagementModel.ControlLayout>, ControlLayoutRepository>();
            Container.RegisterType<IRepository<ManagementModel.CostProfile>, CostProfileRepository>();
            Container.RegisterType<IRepository<ManagementModel.DisplayIcon>, DisplayIconRepository>();
            Container.RegisterType<IRepository<ManagementModel.HostProperty>, HostPropertyRepository>();
            Container.RegisterType<IRepository<ManagementModel.HostNicToReservation>, HostNicToReservationRepository>();
            Container.RegisterType<IRepository<ManagementModel.HostReservationProperty>, HostReservationPropertyRepository>();
            Container.RegisterType<IRepository<ManagementModel.HostStorageReservationPolicy>, HostStorageReservationPolicyRepository>();
            // Types from Common.Models and ManagementModel are separate keys, even where their
            // short names look alike. Each needs its own line, and changing the namespace on
            // either side changes which mapping a consumer gets.
            Container.RegisterType<IRepository<Common.Models.LeaseExtensionRequest>, LeaseExtensionRequestRepository>();
            Container.RegisterType<IRepository<Common.Models.MachineRequest>, MachineRequestRepository>();
            Container.RegisterType<IRepository<ManagementModel.PropertyDefinition>, PropertyDefinitionRepository>();
            Container.RegisterType<IRepository<ManagementModel.ProvisioningGroup>, ProvisioningGroupRepository>();
            Container.RegisterType<IRepository<Common.Models.ReclamationRequest>, ReclamationRequestRepository>();
            Container.RegisterType<IRepository<ManagementModel.Request>, RequestRepository>();
            Container.RegisterType<IRepository<ManagementModel.User>, UserRepository>();
            Container.RegisterType<IRepository<ManagementModel.UserLog>, UserLogRepository>();
            // The repository class names do not always follow the entity names: VirtualMachine
            // maps to MachineRepository, VirtualMachineTemplate to TemplateRepository, and
            // VMSnapshot to SnapshotRepository. Search by the interface's type argument, not the
            // class name, when tracing a dependency.
            Container.RegisterType<IRepository<ManagementModel.VirtualMachine>, MachineRepository>();
            Container.RegisterType<IRepository<ManagementModel.VirtualMachineProperty>, VirtualMachinePropertyRepository>();
            Container.RegisterType<IRepository<ManagementModel.VirtualMachineTemplate>, TemplateRepository>();
            Container.RegisterType<IRepository<ManagementModel.VMSnapshot>, SnapshotRepository>();
            Container.RegisterType<IRepository<ManagementModel.WorkflowOperation>, WorkflowOperationRepository>();
            Container.RegisterType<IRepository<ManagementModel.WorkflowOperationArgument>, WorkflowOperationArgumentRepository>();
            Container.RegisterType<IRepository<ManagementModel.WorkflowStateEvent>, WorkflowStateEventRepository>();
            Container.RegisterType<IRepository<ManagementModel.AppServiceTemplate>, AppServiceTemplateRepository>();
        }

        /// <summary>
        /// Registers the repositories.
        /// </summary>
        private void RegisterSecurityModelRepositories()
        {
            // This area has a single entity type, the identity task, so the helper registers one
            // mapping.
            Container.RegisterType<IRepository<Repository.SecurityModel.IdentityTask>, IdentityTaskRepository>();
        }

        /// <summary>
        /// Registers the repositories.
        /// </summary>
        private void RegisterAmazonWSModelRepositories()
        {
            // Amazon entities map to repositories prefixed with Amazon. For example,
            // ElasticBlockStorageVolume resolves to AmazonVolumeRepository, and Image resolves to
            // AmazonImageRepository.
            Container.RegisterType<IRepository<AmazonWSModel.AmazonHostReservation>, AmazonHostReservationRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.AmazonVirtualMachineTemplate>, AmazonVirtualMachineTemplateRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.ElasticBlockStorageVolume>, AmazonVolumeRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.ElasticLoadBalancer>, AmazonLoadBalancerRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.ElasticLoadBalancerInstanceState>, AmazonLoadBalancerInstanceStateRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.Image>, AmazonImageRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.Instance>, AmazonInstanceRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.InstanceType>, AmazonInstanceTypeRepository>();
            Container.RegisterType<IRepository<AmazonWSModel.KeyPair>, AmazonKeyPairRepository>();
        }

        /// <summary>
        /// Registers the profile model repositories.
        /// </summary>
        private void RegisterProfileModelRepositories()
        {
            // The profile and profile-default repositories are transient like the other
            // repositories. Their lifetime comes from whatever consumes them; inside a singleton
            // service, one instance lives as long as the container.
            Container.RegisterType<IRepository<ProfileModel.Profile>, ProfileRepository>();
            Container.RegisterType<IRepository<ProfileModel.ProfileDefault>, ProfileDefaultRepository>();
        }

        /// <summary>
        /// Registers the repository model repositories.
        /// </summary>
        private void RegisterRepositoryModelRepositories()
        {
            // The DEM entity type is used exactly as named in the repository model namespace.
            Container.RegisterType<IRepository<Repository.RepositoryModel.DEM>, DemRepository>();
        }

        /// <summary>
        /// Registers the services.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void RegisterServices()
        {
            // Each service is a container-wide singleton shared by all requests and threads. Its
            // constructor runs once, so any transient repository injected into it is created then
            // and kept for the life of the container. Per-request data therefore must not be
            // stored in service fields.
            Container.RegisterType<IAccountService, AccountService>(new ContainerControlledLifetimeManager());
            // Every registration gets its own new lifetime manager because a manager tracks a
            // single object. Unity rejects one manager instance being reused for a second
            // registration.
            Container.RegisterType<IAppAppearanceService, AppAppearanceService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IBlueprintService, BlueprintService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ICostProfileService, CostProfileService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDisplayIconService, DisplayIconService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IEditableCustomPropertyService, EditableCustomPropertyService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IMachineService, MachineService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IMachineConnectionService, MachineConnectionService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRequestService, RequestService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IReservationPolicyService, ReservationPolicyService>(new ContainerControlledLifetimeManager());
            // The site-map node service is registered like the other services, so one instance
            // backs every request that resolves ISiteMapNodeService.
            Container.RegisterType<ISiteMapNodeService, SiteMapNodeService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IStorageVolumeService, StorageVolumeService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IUserService, UserService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IUserActionService, UserActionService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IUserLogService, UserLogService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IUserPreferencesService, UserPreferencesService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IProfileService, ProfileService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IServerStatusService, ServerStatusService>(new ContainerControlledLifetimeManager());
            // AppServiceService is the last service registration. Any new service interface needs
            // a line in this method with its own lifetime manager; otherwise, resolving a
            // controller that depends on it fails.
            Container.RegisterType<IAppServiceService, AppServiceService>(new ContainerControlledLifetimeManager());
        }

        #endregion
        #endregion
    }
}

#pragma warning restore 1591
