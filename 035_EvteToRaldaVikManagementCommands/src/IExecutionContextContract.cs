/*
 * Describes the context a command runs in, with identifying strings and management endpoints, plus
 * a serializable endpoint value type. Two endpoints are equal when both address and thumbprint
 * match under ordinal case-insensitive comparison, and the operators and hash code follow the same
 * rule.
 */
using System;
using System.AddIn.Contract;

namespace EvteTo.RaldaVik.Management.Commands.Contracts
{
    public interface IExecutionContextContract:IContract
    {
        string Identifier { get; }
        string Thumbprint { get; }
        string InstallLocation { get; }

        ManagementEndpointContract AlternativeEndpoint { get; }
        IListContract<ManagementEndpointContract> Endpoints { get; }
    }

    [Serializable]
    public struct ManagementEndpointContract
    {
        public string Address { get; set; }
        public string Thumbprint { get; set; }


        public static bool operator ==(ManagementEndpointContract endpoint1, ManagementEndpointContract endpoint2)
        {
            return endpoint1.Equals(endpoint2);
        }

        public static bool operator !=(ManagementEndpointContract endpoint1, ManagementEndpointContract endpoint2)
        {
            return !endpoint1.Equals(endpoint2);
        }

        public override int GetHashCode()
        {
            // Each field is hashed with the same case-insensitive comparer that Equals uses, and a
            // null field gives 0. Endpoints that differ only in letter case therefore get equal
            // hash codes.
            return (Address == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Address)) ^ (Thumbprint == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Thumbprint));
        }

        public override bool Equals(object obj)
        {
            // Null and objects of other types return false here.
            if (!(obj is ManagementEndpointContract))
            {
                return false;
            }
            return Equals((ManagementEndpointContract)obj);
        }
        public bool Equals(ManagementEndpointContract other)
        {
            return string.Equals(Address, other.Address, StringComparison.OrdinalIgnoreCase) && string.Equals(Thumbprint, other.Thumbprint, StringComparison.OrdinalIgnoreCase);
        }
    }
}
