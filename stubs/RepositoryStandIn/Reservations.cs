// Part of the repository stand-in: the management model's AllocateReservationRequest invoke (an AllocateRequest,
// XML-serialized), as 030's StorageOperation sends it for a reconfigure. The machine's reservation is checked against
// the CPUs, memory and storage asked for: memory and storage against the reservation's sizes less what its other
// machines hold, CPUs against the processors of the reservation's host (where the data gives them). IsCommit false
// only checks; true also records the sizes on the machine. A refusal is an error reply, which the client reads as its
// message. New disks (no external id) come back with an id and the reservation's storage path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace WellaNor.Repository.StandIn
{
    public sealed partial class RepositoryStandIn
    {
        private Reply AllocateReservationRequest(Model model, byte[] body)
        {
            var request = XDocument.Parse(Encoding.UTF8.GetString(body)).Root;
            Func<XElement, string, XElement> child = (parent, name) => parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            Func<string, long> number = name => long.Parse(child(request, name).Value, CultureInfo.InvariantCulture);
            Guid machineId = Guid.Parse(child(request, "VirtualMachineID").Value);
            long cpus = number("CpuCount"), memory = number("MemorySize"), storage = number("DiskSize");
            var storages = (child(request, "StorageRequests") ?? new XElement("StorageRequests")).Elements().ToList();

            var machines = model.GetSet("VirtualMachines", true).Items;
            var machine = machines.FirstOrDefault(e => ODataExpression.Equal(Value(e.Prop("VirtualMachineID")), machineId));
            var reservation = machine == null ? null : model.Read(machine, "HostReservation").FirstOrDefault();
            if (reservation == null) throw new Fault(404, "No machine " + machineId + " on a reservation.");
            string name = Value(reservation.Prop("HostReservationName")) as string;
            var others = machines.Where(e => e != machine && !true.Equals(Value(e.Prop("IsDeleted"))) && model.Read(e, "HostReservation").Contains(reservation)).ToList();
            Func<string, long> held = property => others.Sum(e => Convert.ToInt64(Value(e.Prop(property)) ?? 0L, CultureInfo.InvariantCulture));
            Check(name, "MB of memory", Value(reservation.Prop("ReservationMemorySizeMB")), held("VMTotalMemoryMB"), memory);
            if (storages.Count > 0) Check(name, "GB of storage", Value(reservation.Prop("ReservationStorageSizeGB")), held("VMTotalStorageGB"), storage);
            var host = model.Read(reservation, "Host").FirstOrDefault();
            Check(name, "CPUs", host == null ? null : Value(host.Prop("HostProcessors")), 0, cpus);

            string path = model.Read(reservation, "HostReservationToStorages").SelectMany(s => model.Read(s, "HostToStorage"))
                .Select(s => Value(s.Prop("StoragePath")) as string).FirstOrDefault(p => p != null);
            foreach (var disk in storages.Where(d => string.IsNullOrEmpty((string)child(d, "ExternalDiskID"))))
            {
                disk.Elements().Where(e => e.Name.LocalName == "ExternalDiskID").Remove();
                disk.AddFirst(new XElement(disk.Name.Namespace + "ExternalDiskID", Guid.NewGuid().ToString()));
                var pathName = child(disk, "PathName");
                if (pathName == null && path != null) disk.Add(new XElement(disk.Name.Namespace + "PathName", path));
            }

            if (bool.Parse(child(request, "IsCommit").Value))
            {
                Record(machine, "VMCPUs", "Edm.Int32", cpus);
                Record(machine, "VMTotalMemoryMB", "Edm.Int64", memory);
                if (storages.Count > 0) Record(machine, "VMTotalStorageGB", "Edm.Int64", storage);
            }
            return Xml(new XElement(D + "AllocateReservationRequest", request.ToString(SaveOptions.DisableFormatting)), "application/xml");
        }

        /// <summary>Refuses what is asked for where it exceeds the limit (none: no limit) less what is held.</summary>
        private static void Check(string reservation, string what, object limit, long held, long asked)
        {
            if (limit == null) return;
            long free = Convert.ToInt64(limit, CultureInfo.InvariantCulture) - held;
            if (asked > free)
                throw new Fault(400, string.Format(CultureInfo.InvariantCulture,
                    "The reservation '{0}' has {1} {2} left for this machine; {3} is asked for.", reservation, Math.Max(free, 0), what, asked));
        }

        private static void Record(Entry machine, string property, string type, long value)
        {
            machine.Props.RemoveAll(p => p.Name.LocalName == property);
            machine.Props.Add(new XElement(D + property, new XAttribute(M + "type", type), value));
        }
    }
}
