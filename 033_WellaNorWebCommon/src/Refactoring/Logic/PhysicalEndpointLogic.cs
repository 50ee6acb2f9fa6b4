/*
 * Manages endpoints with endpoint type 0 together with the PhysicalController linked to each one.
 * On delete it also removes the physical and virtual machines recorded under that controller.
 * Every public method works in its own unit of work. The writing methods first let
 * EndpointLogicHelpers handle the endpoint and its properties, then use the
 * ManagementModelEntities context from the same unit of work to create, update, link or delete the
 * controller. They commit once at the end, so endpoint and controller changes are saved together.
 * UpdatePhysicalController is the one place that copies datacenter, rack and row from the input
 * model onto a controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class PhysicalEndpointLogic : IBaseLogic<PhysicalEndpointViewModel, PhysicalEndpointInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public PhysicalEndpointLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        #region IBaseLogic<PhysicalEndpointViewModel,PhysicalEndpointInputModel> Members

        public IEnumerable<PhysicalEndpointViewModel> GetAll(params string[] tasks)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Expand fetches the linked PhysicalController in the same query, so the view
                // model can read it without another load.
                var managementEndpoints =
                    from ep in EndpointLogicHelpers.GetAll(unitOfWork).Expand(ep => ep.PhysicalController)
                    where ep.InterfaceTypeInfo.EndpointType == 0
                    select ep;

                // The query runs here while the unit of work is open; view models are built lazily
                // from this list.
                var all = managementEndpoints.ToList();

                return
                    all.Select(me =>
                    {
                        return new PhysicalEndpointViewModel(me);
                    }
                    );
            }
        }

        public PhysicalEndpointViewModel GetById(object id)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.GetById(unitOfWork, id);
                if (managementEndpoint == null)
                {
                    return null;
                }
                // Loads the PhysicalController navigation property onto the fetched endpoint
                // before the view model is built from it.
                unitOfWork.GetContext<ManagementModelEntities>().LoadProperty(managementEndpoint, ep => ep.PhysicalController);
                
                return new PhysicalEndpointViewModel(managementEndpoint);
            }
        }

        public void Create(PhysicalEndpointInputModel item)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.Convert(item);
                IList<ManagementEndpointProperty> properties = EndpointLogicHelpers.ConvertProperties(item);

                EndpointLogicHelpers.Create(unitOfWork, managementEndpoint, properties);

                ManagementModelEntities context = unitOfWork.GetContext<ManagementModelEntities>();
                // Create always makes a new controller with a fresh Guid. The order matters: the
                // endpoint is created by the helper and the controller is added to the context
                // before SetLink records the link between them.
                PhysicalController controller = new PhysicalController() { PhysicalControllerID = Guid.NewGuid() };
                UpdatePhysicalController(item, controller);
                context.AddToPhysicalControllers(controller);
                context.SetLink(managementEndpoint, ep => ep.PhysicalController, controller);

                unitOfWork.Commit();
            }
        }

        public void Update(PhysicalEndpointInputModel item)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.Convert(item);
                IList<ManagementEndpointProperty> properties = EndpointLogicHelpers.ConvertProperties(item);

                EndpointLogicHelpers.Update(unitOfWork, managementEndpoint, properties);

                ManagementModelEntities context = unitOfWork.GetContext<ManagementModelEntities>();
                // Reads the currently linked controller from the store. If the endpoint has none,
                // a new controller is added, so Update also creates a missing link.
                context.LoadProperty(managementEndpoint, ep => ep.PhysicalController);
                PhysicalController controller = managementEndpoint.PhysicalController;
                if (controller == null)
                {
                    controller = new PhysicalController { PhysicalControllerID = Guid.NewGuid() };
                    context.AddToPhysicalControllers(controller);
                }
                UpdatePhysicalController(item, controller);
                // The link is recorded even when the controller already existed, which re-links
                // the same pair.
                context.SetLink(managementEndpoint, ep => ep.PhysicalController, controller);

                unitOfWork.Commit();
            }
        }

        public void Delete(PhysicalEndpointInputModel item)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.Convert(item);

                ManagementModelEntities context = unitOfWork.GetContext<ManagementModelEntities>();
                // The converted entity must be tracked by the context before its controller can be
                // loaded.
                context.AttachIfNeeded("ManagementEndpoints", managementEndpoint);
                context.LoadProperty(managementEndpoint, ep => ep.PhysicalController);
                PhysicalController controller = managementEndpoint.PhysicalController;
                if (controller != null)
                {
                    // Finds the machines tied to this controller, with each machine's virtual
                    // machine expanded. Each virtual machine is deleted before its physical
                    // machine, and all of them before the controller, so dependents are marked
                    // ahead of what they reference. These deletions are only marked here and are
                    // sent at Commit.
                    IQueryable<PhysicalMachine> physicalMachines =
                        from pm in context.PhysicalMachines.Expand(pm => pm.VirtualMachine)
                        where pm.PhysicalController.PhysicalControllerID == controller.PhysicalControllerID
                        select pm;
                    foreach (PhysicalMachine physicalMachine in physicalMachines)
                    {
                        VirtualMachine virtualMachine = physicalMachine.VirtualMachine;
                        if (virtualMachine != null)
                        {
                            context.DeleteObject(virtualMachine);
                        }
                        context.DeleteObject(physicalMachine);
                    }
                    context.DeleteObject(controller);
                }

                // The endpoint is deleted last, after the controller and machines that hang off
                // it.
                EndpointLogicHelpers.Delete(unitOfWork, managementEndpoint);

                unitOfWork.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Copies only the three location fields and leaves the controller id unchanged.
        /// </summary>
        private static void UpdatePhysicalController(PhysicalEndpointInputModel item, PhysicalController controller)
        {
            controller.DataCenter = item.Datacenter;
            controller.Rack = item.Rack;
            controller.Row = item.Row;
        }
    }
}
