/*
 * Fills a Unity dependency injection container with repository and service mappings. The
 * constructor stores the container, and ConfigureContainer registers repositories, then services,
 * then graphical services only when graphicalMode is true. The graphical step resolves concrete
 * objects at once, so the order of registration matters.
 */
using System;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Cdk.Tooling.Services;
using WellaNor.Repository.RepositoryModel;
using Unity;

namespace WellaNor.Cdk.Tooling {
    public class Bootstrapper {
        private Unity.IUnityContainer container;

        /// <summary>
        /// A null container throws ArgumentNullException. Otherwise the container is kept and
        /// changed in place by the registration methods.
        /// </summary>
        public Bootstrapper(Unity.IUnityContainer container) {
            if (null == container)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public void ConfigureContainer(bool graphicalMode) {
            RegisterRepositories();
            RegisterServices();
            if (graphicalMode)
                RegisterGraphicalServices();
        }

        private void RegisterGraphicalServices() {
            container.RegisterType<IUserSettingsService, UserSettingsService>();
            container.RegisterType<IToolboxIconService, ToolboxIconService>();
            // The caching service is resolved now and registered as one instance, so every later
            // resolve of IAssemblyCachingService returns that same object. RegisterType mappings
            // create a new object per resolve by default.
            container.RegisterInstance<IAssemblyCachingService>(container.Resolve<AssemblyCachingService>());
            // This resolve runs after the caching instance is registered, so any
            // IAssemblyCachingService dependency receives that shared object.
            container.RegisterInstance<IToolboxService>(container.Resolve<ToolboxService>());
        }

        private void RegisterServices() {
            container.RegisterType<ILicensingService, LicensingService>();
            container.RegisterType<ISkillService, SkillService>();
        }

        private void RegisterRepositories() {
            container.RegisterType<IRepository<DEM>, AgentRepository>();
            container.RegisterType<IRepository<RepositoryAssembly>, AssemblyRepository>();
            container.RegisterType<IRepository<EntityEventDefinition>, EventDefinitionRepository>();
            container.RegisterType<IRepository<WellaNor.ManagementModel.File>, FileRepository>();
            container.RegisterType<IRepository<WellaNor.Repository.RepositoryModel.Model>, ModelRepository>();
            container.RegisterType<IRepository<WellaNor.ManagementModel.MachineOperation>, OperationRepository>();
            container.RegisterType<IRepository<WellaNor.Repository.RepositoryModel.WorkflowSchedule>, ScheduleRepository>();
            container.RegisterType<IRepository<Skill>, SkillRepository>();
            container.RegisterType<IRepository<WellaNor.Repository.RepositoryModel.WorkflowDefinition>, WorkflowRepository>();
        }
    }
}
