/*
 * Fetches the events of the named types that vSphere recorded for one virtual machine alone, not
 * its children. The filter is rebuilt from EventList on every Query, so names added to the list
 * that EventList returns take effect on the next call. Each QueryEvents call goes through
 * RetryRequestWrapper.Execute.
 */
using System.Collections.Generic;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VirtualMachineEventManager
	{
		private readonly ManagedObjectReference virtualMachineMoRef;
		private readonly List<string> eventList;

		public VirtualMachineEventManager(ManagedObjectReference virtualMachineMoRef, params string[] eventNames)
		{
			this.virtualMachineMoRef = virtualMachineMoRef;
			eventList = new List<string>(eventNames);
		}

		public List<string> EventList
		{
			get { return eventList; }
		}

		private EventFilterSpec CreateEventFilterSpec()
		{
			var eventFilterSpecByEntity = new EventFilterSpecByEntity {
				entity = virtualMachineMoRef,
				recursion = EventFilterSpecRecursionOption.self
			};

			return new EventFilterSpec {entity = eventFilterSpecByEntity, type = EventList.ToArray()};
		}

		public Event[] Query(VimService service, ManagedObjectReference eventManager)
		{
			return RetryRequestWrapper.Execute(() => service.QueryEvents(eventManager, CreateEventFilterSpec()));
		}
	}
}
