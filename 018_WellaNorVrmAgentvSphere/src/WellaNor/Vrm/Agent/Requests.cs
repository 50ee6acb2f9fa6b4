using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// The operations an agent asks of a hypervisor, whatever its kind.
    /// </summary>
    public interface IHypervisor<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        /// <returns>the identity of the new machine</returns>
        string Create(TMachine machine);

        string ImportOvf(TMachine machine, OvfServerInfo serverInfo, Dictionary<string, string> properties);

        void ReconfigureVm(TMachine machine);

        /// <returns>the identity of the new machine</returns>
        string Clone(TMachine machine, TMachine template);

        void Delete(TMachine machine);

        void Reboot(TMachine machine);

        void Restart(TMachine machine);

        void PowerOff(TMachine machine);

        void PowerOn(TMachine machine);

        void Shutdown(TMachine machine);

        void Suspend(TMachine machine);

        void Pause(TMachine machine);

        void Resume(TMachine machine);

        void Snapshot(TMachine machine, SnapshotRequest snapshotRequest);

        void Migrate(TMachine machine, MigrationRequest migrationRequest);

        void EjectCD(TMachine machine);

        void UpdateDescription(TMachine machine);

        void UpdateOwner(TMachine machine);

        void RegisterMachine(TMachine machine);

        void InstallTools(TMachine machine);

        void Ping(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<TMachine> GetTemplates(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<TMachine> GetMachines(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<ResourcePool> GetResourcePools(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<Network> GetNetworks(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<StoragePool> GetStoragePools(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<Host> GetHosts(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<Cluster> GetClusters(ManagementEndpoint managementEndpoint);

        string GetIsoIdentity(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName);

        string GetStoragePoolIdentity(ManagementEndpoint managementEndpoint, string storagePoolName);

        ManagementObjectCollection<BasicMachinePerfMetrics> GetBasicMachinePerfMetrics(ManagementEndpoint managementEndpoint);
    }

    /// <summary>
    /// One operation against a hypervisor, built from what it works on (request data) and how to
    /// reach the hypervisor (hypervisor data).
    /// </summary>
    public abstract class GenericRequest<TRequestData, THypervisorData>
    {
        protected GenericRequest(TRequestData requestData, THypervisorData hypervisorData)
        {
            RequestData = requestData;
            GenericData = hypervisorData;
        }

        public TRequestData RequestData { get; private set; }

        protected THypervisorData GenericData { get; private set; }

        public abstract void Execute();
    }

    /// <summary>Data of a request that acts on one machine.</summary>
    [Serializable]
    public class ActionRequestData<TMachine> where TMachine : class
    {
        public ActionRequestData(TMachine machine)
        {
            Machine = machine;
        }

        public TMachine Machine { get; private set; }
    }

    [Serializable]
    public class HypervisorCreateRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorCreateRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorCloneRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorCloneRequestData(TMachine machine, TMachine template) : base(machine)
        {
            Template = template;
        }

        public TMachine Template { get; private set; }
    }

    [Serializable]
    public class HypervisorDeleteRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorDeleteRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorPowerOnRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorPowerOnRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorPowerOffRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorPowerOffRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorRebootRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorRebootRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorResetRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorResetRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorSuspendRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorSuspendRequestData(TMachine machine) : base(machine)
        {
        }
    }

    [Serializable]
    public class HypervisorShutdownRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorShutdownRequestData(TMachine machine, TimeSpan timeout) : base(machine)
        {
            Timeout = timeout;
        }

        /// <summary>How long to wait for the guest to power off.</summary>
        public TimeSpan Timeout { get; private set; }
    }

    [Serializable]
    public class HypervisorInstallToolsRequestData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorInstallToolsRequestData(TMachine machine, string isoImageIdentity) : base(machine)
        {
            IsoImageIdentity = isoImageIdentity;
        }

        public string IsoImageIdentity { get; private set; }
    }

    [Serializable]
    public class HypervisorRegisterMachineData<TMachine> : ActionRequestData<TMachine> where TMachine : class
    {
        public HypervisorRegisterMachineData(TMachine machine) : base(machine)
        {
        }
    }

    /// <summary>Data of a request that reads from an endpoint.</summary>
    [Serializable]
    public class HypervisorQueryRequestData
    {
        public HypervisorQueryRequestData(ManagementEndpoint managementEndpoint)
        {
            ManagementEndpoint = managementEndpoint;
        }

        public ManagementEndpoint ManagementEndpoint { get; private set; }
    }

    [Serializable]
    public class HypervisorGetHostsRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetHostsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    [Serializable]
    public class HypervisorGetMachinesRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetMachinesRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    [Serializable]
    public class HypervisorGetNetworksRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetNetworksRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    [Serializable]
    public class HypervisorGetStoragePoolsRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetStoragePoolsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }
}
