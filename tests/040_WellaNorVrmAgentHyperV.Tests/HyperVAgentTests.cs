/*
 * Exercises the Hyper-V agent's steps that come before any host is reached: its registration, the
 * work item validation, the machine factory and the parsers of WMI text. NewWorkItem builds a work
 * item with a fixed endpoint and machine name plus any name and value pairs given. CreateMachine
 * feeds such a CreateVM item through the property bag into the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Tasks;
using WellaNor.Common.WorkItems;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Utils;
using Xunit;

namespace WellaNor.Vrm.Agent.HyperV.Tests
{
    /// <summary>
    /// The rules of the Hyper-V agent that run before any WMI call (WMI has nothing behind it here).
    /// </summary>
    public class HyperVAgentTests
    {
        public HyperVAgentTests()
        {
            // xUnit builds a new instance for each test, so logging is initialized before every
            // one.
            Logs.Initialize(1);
        }

        private static WorkItem NewWorkItem(string task, params string[] namesAndValues)
        {
            var properties = new Dictionary<string, string>
            {
                { "VirtualMachine.ManagementEndpoint.Name", "hyperv" },
                { "VirtualMachine.ManagementEndpoint.Endpoint0", "hyperv-host" },
                { "VirtualMachine.Admin.Name", "web01" }
            };
            // Arguments are read as name, value pairs that add to or override the defaults:
            // ("HyperV.Network.Type", "Emulated") sets one property; an odd count throws
            // IndexOutOfRangeException on the last name.
            for (var i = 0; i < namesAndValues.Length; i += 2)
            {
                properties[namesAndValues[i]] = namesAndValues[i + 1];
            }
            return new WorkItem { WorkItemID = Guid.NewGuid(), TaskType = task, Properties = properties };
        }

        private static HyperVVirtualMachine CreateMachine(params string[] namesAndValues)
        {
            return new HyperVVirtualMachineFactory(new PropertyBagHelper(NewWorkItem("CreateVM", namesAndValues), null)).CreateMachine();
        }

        [Fact]
        public void AgentRegistersAsHyperVAndRefusesAnUnknownNetworkCardTypeBeforeReachingTheHost()
        {
            // Looked up by assembly-qualified type name and used only through IVRMProxyAgent.
            var agent = VRMAgentFactory<IVRMProxyAgent>.GetAgent(typeof(HyperVAgentService).AssemblyQualifiedName);
            var resources = new List<Resource>();
            agent.AddResources(resources);
            Assert.Contains(resources, r => r.Name == ResourceNames.AgentType && r.Value == ResourceValues.AgentTypes.HyperVHypervisor);

            var response = agent.ProcessWorkitem(NewWorkItem("CreateVM", "HyperV.Network.Type", "Emulated"));

            Assert.False(response.Succeeded);
            // The refusal repeats the given type in lower case.
            Assert.Equal("Invalid network interface card type 'emulated'.", response.Message);
        }

        [Fact]
        public void FactoryTakesTheNetworkCardTypeAndAddsACdDriveOnlyWhenAsked()
        {
            // The type is given in capitals, so it is matched without regard to case; the ISO
            // location becomes the drive's storage pool name.
            var machine = CreateMachine("HyperV.Network.Type", "LEGACY", "VirtualMachine.Network0.Name", "External",
                                        "Image.ISO.Name", "w2k8.iso", "Image.ISO.Location", @"C:\iso");
            Assert.Equal(HyperVNetworkInterfaceCardType.Legacy, machine.HyperVNetworkInterfaceCardType);
            Assert.Equal("External", machine.NetworkInterfaceCards.Single().NetworkName);
            var cdRom = machine.CdRoms.Single();
            Assert.True(cdRom.IsCdInserted);
            Assert.Equal("w2k8.iso", cdRom.IsoImageName);
            Assert.Equal(@"C:\iso", cdRom.StoragePoolName);

            // With no network type the card falls back to Synthetic, and no CD drive is added when
            // attach is false.
            var bare = CreateMachine("VirtualMachine.CDROM.Attach", "false");
            Assert.Equal(HyperVNetworkInterfaceCardType.Synthetic, bare.HyperVNetworkInterfaceCardType);
            Assert.Empty(bare.CdRoms);
        }

        [Fact]
        public void WmiValuesAreReadFromTheirTextForms()
        {
            // Twelve hex digits are split into six colon-separated pairs.
            Assert.Equal("00:15:5D:01:02:03", HyperVGetMachinesRequest.GetFormattedMacAddressFromString("00155D010203"));

            // The disk info is parsed from the XML text of a WMI instance; each PROPERTY value is
            // turned into its typed field or enum value.
            var info = new WmiVirtualHardDiskInfo("<INSTANCE CLASSNAME=\"Msvm_VirtualHardDiskInfo\">" +
                "<PROPERTY NAME=\"MaxInternalSize\" TYPE=\"uint64\"><VALUE>10737418240</VALUE></PROPERTY>" +
                "<PROPERTY NAME=\"Type\" TYPE=\"uint16\"><VALUE>3</VALUE></PROPERTY></INSTANCE>");
            Assert.Equal(10737418240UL, info.MaxInternalSize);
            Assert.Equal(WmiVirtualHardDiskImageType.Dynamic, info.Type);

            // Single quotes and backslashes in the id are escaped with a backslash: a'b\c becomes
            // a\'b\\c.
            Assert.Equal(@"SELECT * FROM Msvm_ComputerSystem WHERE __SERVER != Name AND Name='a\'b\\c'", WmiQuery.VirtualMachineQueryById(@"a'b\c"));
        }
    }
}
