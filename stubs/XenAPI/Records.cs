// Stand-in for the XenAPI SDK object classes (VM, VDI, VBD, VIF, SR, PBD, PIF, Network, Host,
// Pool and their metrics): the record fields and the calls the agent makes, run against the
// in-memory server of the session.
using System;
using System.Collections.Generic;
using System.Linq;

namespace XenAPI
{
    public enum vm_power_state { Halted, Paused, Running, Suspended, unknown }

    public enum vbd_type { CD, Disk, Floppy, unknown }

    public enum vbd_mode { RO, RW, unknown }

    public enum vdi_type { system, user, ephemeral, suspend, crashdump, ha_statefile, metadata, unknown }

    public enum on_crash_behaviour { destroy, coredump_and_destroy, restart, coredump_and_restart, preserve, rename_restart, unknown }

    public enum on_normal_exit { destroy, restart, unknown }

    public class VM : XenObject<VM>
    {
        public string name_label;
        public string name_description;
        public vm_power_state power_state = vm_power_state.Halted;
        public bool is_a_template;
        public bool is_control_domain;
        public long VCPUs_at_startup;
        public long VCPUs_max;
        public long memory_dynamic_max;
        public long memory_dynamic_min;
        public long memory_static_max;
        public long memory_static_min;
        public double HVM_shadow_multiplier;
        public string HVM_boot_policy;
        public Dictionary<string, string> HVM_boot_params = new Dictionary<string, string>();
        public Dictionary<string, string> platform = new Dictionary<string, string>();
        public on_crash_behaviour actions_after_crash;
        public on_normal_exit actions_after_reboot;
        public on_normal_exit actions_after_shutdown;
        public string recommendations;
        public List<XenRef<VBD>> VBDs = new List<XenRef<VBD>>();
        public List<XenRef<VIF>> VIFs = new List<XenRef<VIF>>();
        public XenRef<VM_metrics> metrics;
        public XenRef<VM_guest_metrics> guest_metrics;

        /// <summary>
        /// A new halted machine without devices; the devices are created afterwards.
        /// </summary>
        public static XenRef<VM> create(Session session, VM record)
        {
            var server = session.Server;
            var vm = record.Copy();
            vm.uuid = null;
            vm.power_state = vm_power_state.Halted;
            vm.VBDs = new List<XenRef<VBD>>();
            vm.VIFs = new List<XenRef<VIF>>();
            vm.metrics = server.Add(new VM_metrics { install_time = DateTime.UtcNow, start_time = VM_metrics.Epoch });
            vm.guest_metrics = null;
            return server.Add(vm);
        }

        public static XenRef<VM> get_by_uuid(Session session, string uuid)
        {
            return session.Server.ByUuid<VM>(uuid);
        }

        public static VM get_record(Session session, string vm)
        {
            return session.Server.Get<VM>(vm);
        }

        public static Dictionary<XenRef<VM>, VM> get_all_records(Session session)
        {
            return session.Server.All<VM>();
        }

        /// <summary>
        /// A halted copy under the new name, with copies of its disks and network cards.
        /// </summary>
        public static XenRef<VM> clone(Session session, string vm, string new_name)
        {
            var server = session.Server;
            var source = server.Get<VM>(vm);
            if (source.power_state != vm_power_state.Halted)
            {
                throw new Failure("VM_BAD_POWER_STATE", vm, "halted", source.power_state.ToString());
            }

            var copy = source.Copy();
            copy.name_label = new_name;
            var cloneRef = create(session, copy);
            var clone = server.Stored<VM>(cloneRef);
            clone.is_a_template = source.is_a_template;

            foreach (var vbdRef in source.VBDs)
            {
                var vbd = server.Get<VBD>(vbdRef);
                if (vbd.type == vbd_type.Disk && vbd.VDI != null)
                {
                    vbd.VDI = VDI.copy(server, vbd.VDI);
                }
                vbd.VM = cloneRef;
                VBD.create(session, vbd);
            }
            foreach (var vifRef in source.VIFs)
            {
                var vif = server.Get<VIF>(vifRef);
                vif.VM = cloneRef;
                vif.MAC = null;
                VIF.create(session, vif);
            }
            return cloneRef;
        }

        /// <summary>
        /// Turns a machine cloned from a template into a machine of its own.
        /// </summary>
        public static void provision(Session session, string vm)
        {
            // In this stub provision only clears is_a_template and creates no disks, whereas
            // XenServer's VM.provision also creates the disks described in the machine's
            // other_config.
            session.Server.Stored<VM>(vm).is_a_template = false;
        }

        public static void set_name_description(Session session, string vm, string value)
        {
            session.Server.Stored<VM>(vm).name_description = value;
        }

        public static void set_VCPUs_at_startup(Session session, string vm, long value)
        {
            session.Server.Stored<VM>(vm).VCPUs_at_startup = value;
        }

        public static void set_VCPUs_max(Session session, string vm, long value)
        {
            session.Server.Stored<VM>(vm).VCPUs_max = value;
        }

        public static void set_memory_dynamic_max(Session session, string vm, long value)
        {
            session.Server.Stored<VM>(vm).memory_dynamic_max = value;
        }

        public static void set_memory_dynamic_min(Session session, string vm, long value)
        {
            session.Server.Stored<VM>(vm).memory_dynamic_min = value;
        }

        public static void set_memory_static_max(Session session, string vm, long value)
        {
            session.Server.Stored<VM>(vm).memory_static_max = value;
        }

        public static void set_memory_static_min(Session session, string vm, long value)
        {
            session.Server.Stored<VM>(vm).memory_static_min = value;
        }

        /// <summary>
        /// Removes a halted machine with its drive and network-card records; its disks stay.
        /// </summary>
        public static void destroy(Session session, string vm)
        {
            var server = session.Server;
            var record = server.Stored<VM>(vm);
            if (record.power_state != vm_power_state.Halted && record.power_state != vm_power_state.Suspended)
            {
                throw new Failure("VM_BAD_POWER_STATE", vm, "halted", record.power_state.ToString());
            }
            foreach (var vbd in record.VBDs)
            {
                server.Remove<VBD>(vbd);
            }
            foreach (var vif in record.VIFs)
            {
                var network = server.Get<VIF>(vif).network;
                if (server.Exists<Network>(network))
                {
                    server.Stored<Network>(network).VIFs.Remove(new XenRef<VIF>(vif));
                }
                server.Remove<VIF>(vif);
            }
            server.Remove<VM>(vm);
        }

        private static VM Transition(Session session, string vm, vm_power_state from, vm_power_state to)
        {
            var record = session.Server.Stored<VM>(vm);
            if (record.is_a_template)
            {
                throw new Failure("VM_IS_TEMPLATE", vm);
            }
            if (record.power_state != from)
            {
                throw new Failure("VM_BAD_POWER_STATE", vm, from.ToString(), record.power_state.ToString());
            }
            record.power_state = to;
            return record;
        }

        private static void Started(Session session, VM record)
        {
            session.Server.Stored<VM_metrics>(record.metrics).start_time = DateTime.UtcNow;
        }

        /// <summary>
        /// The force argument is ignored in this stub, so the only checks are that the machine is
        /// halted and not a template; in XenServer, force lets the start go ahead despite pre-boot
        /// checks that would otherwise refuse it.
        /// </summary>
        public static void start(Session session, string vm, bool start_paused, bool force)
        {
            var record = Transition(session, vm, vm_power_state.Halted, start_paused ? vm_power_state.Paused : vm_power_state.Running);
            Started(session, record);
        }

        /// <summary>
        /// Here force is ignored as it is in start, and resume does not update the start time in
        /// VM_metrics the way start does.
        /// </summary>
        public static void resume(Session session, string vm, bool start_paused, bool force)
        {
            Transition(session, vm, vm_power_state.Suspended, start_paused ? vm_power_state.Paused : vm_power_state.Running);
        }

        public static void unpause(Session session, string vm)
        {
            Transition(session, vm, vm_power_state.Paused, vm_power_state.Running);
        }

        public static void suspend(Session session, string vm)
        {
            Transition(session, vm, vm_power_state.Running, vm_power_state.Suspended);
        }

        public static void clean_shutdown(Session session, string vm)
        {
            Transition(session, vm, vm_power_state.Running, vm_power_state.Halted);
        }

        /// <summary>
        /// Halts a running, paused or suspended machine.
        /// </summary>
        public static void hard_shutdown(Session session, string vm)
        {
            var record = session.Server.Stored<VM>(vm);
            if (record.power_state == vm_power_state.Halted)
            {
                throw new Failure("VM_BAD_POWER_STATE", vm, "running", "halted");
            }
            record.power_state = vm_power_state.Halted;
        }

        public static void clean_reboot(Session session, string vm)
        {
            Started(session, Transition(session, vm, vm_power_state.Running, vm_power_state.Running));
        }

        public static void hard_reboot(Session session, string vm)
        {
            Started(session, Transition(session, vm, vm_power_state.Running, vm_power_state.Running));
        }
    }

    public class VM_metrics : XenObject<VM_metrics>
    {
        internal static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public DateTime install_time;
        public DateTime start_time;
        public DateTime last_updated;
        public long memory_actual;
        public Dictionary<long, double> VCPUs_utilisation = new Dictionary<long, double>();

        public static VM_metrics get_record(Session session, string vm_metrics)
        {
            return session.Server.Get<VM_metrics>(vm_metrics);
        }

        public static DateTime get_install_time(Session session, string vm_metrics)
        {
            return session.Server.Get<VM_metrics>(vm_metrics).install_time;
        }

        public static DateTime get_start_time(Session session, string vm_metrics)
        {
            return session.Server.Get<VM_metrics>(vm_metrics).start_time;
        }
    }

    /// <summary>
    /// What the guest tools report; a machine without running tools has none.
    /// </summary>
    public class VM_guest_metrics : XenObject<VM_guest_metrics>
    {
        public Dictionary<string, string> networks = new Dictionary<string, string>();

        public static Dictionary<string, string> get_networks(Session session, string vm_guest_metrics)
        {
            return session.Server.Get<VM_guest_metrics>(vm_guest_metrics).networks;
        }
    }

    public class VDI : XenObject<VDI>
    {
        public string name_label;
        public string name_description;
        public long virtual_size;
        public bool read_only;
        public bool sharable;
        public vdi_type type;
        public XenRef<SR> SR;

        /// <summary>
        /// A new disk in its storage repository, which loses the space.
        /// </summary>
        public static XenRef<VDI> create(Session session, VDI record)
        {
            return Add(session.Server, record.Copy());
        }

        private static XenRef<VDI> Add(InMemoryServer server, VDI vdi)
        {
            var sr = server.Stored<XenAPI.SR>(vdi.SR);
            if (sr.physical_size - sr.physical_utilisation < vdi.virtual_size)
            {
                throw new Failure("SR_FULL", vdi.SR, vdi.virtual_size.ToString());
            }
            vdi.uuid = null;
            var vdiRef = server.Add(vdi);
            sr.VDIs.Add(vdiRef);
            sr.physical_utilisation += vdi.virtual_size;
            return vdiRef;
        }

        internal static XenRef<VDI> copy(InMemoryServer server, string vdi)
        {
            return Add(server, server.Get<VDI>(vdi));
        }

        public static string get_uuid(Session session, string vdi)
        {
            return session.Server.Get<VDI>(vdi).uuid;
        }

        public static XenRef<VDI> get_by_uuid(Session session, string uuid)
        {
            return session.Server.ByUuid<VDI>(uuid);
        }

        public static VDI get_record(Session session, string vdi)
        {
            return session.Server.Get<VDI>(vdi);
        }

        /// <summary>
        /// Removes the disk and gives its space back to its storage repository.
        /// </summary>
        public static void destroy(Session session, string vdi)
        {
            var server = session.Server;
            var record = server.Stored<VDI>(vdi);
            var sr = server.Stored<XenAPI.SR>(record.SR);
            sr.VDIs.Remove(new XenRef<VDI>(vdi));
            sr.physical_utilisation -= record.virtual_size;
            server.Remove<VDI>(vdi);
        }
    }

    /// <summary>
    /// A drive of a machine: a disk, or a CD drive that may be empty.
    /// </summary>
    public class VBD : XenObject<VBD>
    {
        public XenRef<VM> VM;
        public XenRef<VDI> VDI;
        public string userdevice;
        public bool bootable;
        public bool empty;
        public vbd_type type;
        public vbd_mode mode;

        public static XenRef<VBD> create(Session session, VBD record)
        {
            var server = session.Server;
            var vbd = record.Copy();
            vbd.uuid = null;
            vbd.empty = vbd.VDI == null;
            var vm = server.Stored<XenAPI.VM>(vbd.VM);
            var vbdRef = server.Add(vbd);
            vm.VBDs.Add(vbdRef);
            return vbdRef;
        }

        public static VBD get_record(Session session, string vbd)
        {
            return session.Server.Get<VBD>(vbd);
        }

        public static void eject(Session session, string vbd)
        {
            var record = session.Server.Stored<VBD>(vbd);
            if (record.type != vbd_type.CD)
            {
                throw new Failure("VBD_NOT_REMOVABLE_MEDIA", vbd);
            }
            if (record.empty)
            {
                throw new Failure("VBD_IS_EMPTY", vbd);
            }
            record.VDI = null;
            record.empty = true;
        }

        public static void insert(Session session, string vbd, string vdi)
        {
            var server = session.Server;
            var record = server.Stored<VBD>(vbd);
            server.Stored<XenAPI.VDI>(vdi);
            if (record.type != vbd_type.CD)
            {
                throw new Failure("VBD_NOT_REMOVABLE_MEDIA", vbd);
            }
            if (!record.empty)
            {
                throw new Failure("VBD_NOT_EMPTY", vbd);
            }
            record.VDI = new XenRef<XenAPI.VDI>(vdi);
            record.empty = false;
        }
    }

    /// <summary>
    /// A network card of a machine; a card created without a MAC address is given one.
    /// </summary>
    public class VIF : XenObject<VIF>
    {
        public XenRef<VM> VM;
        public XenRef<Network> network;
        public string device;
        public string MAC;
        public long MTU;

        public static XenRef<VIF> create(Session session, VIF record)
        {
            var server = session.Server;
            var vif = record.Copy();
            vif.uuid = null;
            if (string.IsNullOrEmpty(vif.MAC))
            {
                vif.MAC = server.NextMac();
            }
            var vm = server.Stored<XenAPI.VM>(vif.VM);
            var net = server.Stored<Network>(vif.network);
            var vifRef = server.Add(vif);
            vm.VIFs.Add(vifRef);
            net.VIFs.Add(vifRef);
            return vifRef;
        }

        public static VIF get_record(Session session, string vif)
        {
            return session.Server.Get<VIF>(vif);
        }
    }

    public class Network : XenObject<Network>
    {
        public string name_label;
        public string name_description;
        public Dictionary<string, string> other_config = new Dictionary<string, string>();
        public List<XenRef<VIF>> VIFs = new List<XenRef<VIF>>();
        public List<XenRef<PIF>> PIFs = new List<XenRef<PIF>>();

        public static XenRef<Network> get_by_uuid(Session session, string uuid)
        {
            return session.Server.ByUuid<Network>(uuid);
        }

        public static Network get_record(Session session, string network)
        {
            return session.Server.Get<Network>(network);
        }

        public static Dictionary<XenRef<Network>, Network> get_all_records(Session session)
        {
            return session.Server.All<Network>();
        }
    }

    /// <summary>
    /// A physical network card of a host.
    /// </summary>
    public class PIF : XenObject<PIF>
    {
        public string device;
        public string MAC;
        public long MTU;
        public XenRef<Host> host;
        public XenRef<Network> network;

        public static PIF get_record(Session session, string pif)
        {
            return session.Server.Get<PIF>(pif);
        }
    }

    /// <summary>
    /// A storage repository; physical_utilisation grows and shrinks with its disks.
    /// </summary>
    public class SR : XenObject<SR>
    {
        public string name_label;
        public string name_description;
        public string type;
        public long physical_size;
        public long physical_utilisation;
        public bool shared;
        public List<XenRef<PBD>> PBDs = new List<XenRef<PBD>>();
        public List<XenRef<VDI>> VDIs = new List<XenRef<VDI>>();

        public static XenRef<SR> get_by_uuid(Session session, string uuid)
        {
            return session.Server.ByUuid<SR>(uuid);
        }

        public static SR get_record(Session session, string sr)
        {
            return session.Server.Get<SR>(sr);
        }

        public static Dictionary<XenRef<SR>, SR> get_all_records(Session session)
        {
            return session.Server.All<SR>();
        }
    }

    /// <summary>
    /// The connection of a storage repository to a host.
    /// </summary>
    public class PBD : XenObject<PBD>
    {
        public XenRef<Host> host;
        public XenRef<SR> SR;

        public static PBD get_record(Session session, string pbd)
        {
            return session.Server.Get<PBD>(pbd);
        }

        public static Dictionary<XenRef<PBD>, PBD> get_all_records(Session session)
        {
            return session.Server.All<PBD>();
        }
    }

    public class Host : XenObject<Host>
    {
        public string name_label;
        public string name_description;
        public string address;
        public List<XenRef<Host_cpu>> host_CPUs = new List<XenRef<Host_cpu>>();
        public XenRef<Host_metrics> metrics;

        public static Host get_record(Session session, string host)
        {
            return session.Server.Get<Host>(host);
        }

        public static Dictionary<XenRef<Host>, Host> get_all_records(Session session)
        {
            return session.Server.All<Host>();
        }
    }

    public class Host_cpu : XenObject<Host_cpu>
    {
        public long number;
    }

    public class Host_metrics : XenObject<Host_metrics>
    {
        public long memory_total;
        public long memory_free;

        public static Host_metrics get_record(Session session, string host_metrics)
        {
            return session.Server.Get<Host_metrics>(host_metrics);
        }
    }

    public class Pool : XenObject<Pool>
    {
        public string name_label;
        public string name_description;
        public XenRef<Host> master;

        public static Dictionary<XenRef<Pool>, Pool> get_all_records(Session session)
        {
            return session.Server.All<Pool>();
        }
    }
}
