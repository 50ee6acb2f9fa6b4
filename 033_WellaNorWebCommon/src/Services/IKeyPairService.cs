using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IKeyPairService provides all functionality for Key Pairs.
    /// </summary>
    public interface IKeyPairService
    {
        /// <summary>
        /// Gets all key pairs.
        /// </summary>
        /// <param name="hostId">Host id. When null, all key pairs from all hosts are returned; otherwise only the key pairs for the given host are returned.</param>
        /// <returns>List of all key pairs on a host.</returns>
        IEnumerable<HostKeyPair> GetAllHostKeyPairs(Guid? hostId);
        /// <summary>
        /// Gets a key pair by id.
        /// </summary>
        /// <param name="keyPairId">Key pair id.</param>
        /// <returns>Single key pair.</returns>
        HostKeyPair GetHostKeyPair(int? keyPairId);
        /// <summary>
        /// Creates a key pair, if none exists on a host.
        /// </summary>
        /// <param name="hostKeyPair">Host key pair.</param>
        void CreateKeyPair(HostKeyPair hostKeyPair);
        /// <summary>
        /// Updates a key pair on a host; Actually recreates a key pair on a host.
        /// </summary>
        /// <param name="hostKeyPair">Key pair.</param>
        void UpdateKeyPair(HostKeyPair hostKeyPair);
        /// <summary>
        /// Deletes a key pair, if it exists, on host.
        /// </summary>
        /// <param name="hostKeyPairId">Key pair id.</param>
        void DeleteKeyPair(int hostKeyPairId);
        /// <summary>
        /// Lists the hosts that can get a key pair; it fits with CreateKeyPair allowing only one
        /// key pair per host.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<Host> GetAvailableHostsForKeyPair();
    }
}
