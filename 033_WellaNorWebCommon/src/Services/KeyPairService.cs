/*
 * Manages key pairs that belong to cloud hosts, pairing each KeyPair with the Host of its region
 * as a HostKeyPair. Reads of hosts and host key pairs open sessions created with the
 * ManagementModelEntities type and a "Manage Hosts" entry. Writes and most validation queries use
 * the factory's default session, and each method creates its own session. Host lookups go through
 * GetHostsForKeyPair, which limits hosts to the cloud machine type. Create and update check that a
 * key pair and host are present and that the name is unique, while delete refuses key pairs still
 * referenced by Amazon host reservations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.Web.Common.Models;
using WellaNor.AmazonWSModel;
using WellaNor.ManagementModel;
using WellaNor.Core.Common;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;
using System.Globalization;


namespace WellaNor.Web.Common.Services
{
    public class KeyPairService : IKeyPairService
    {
        public KeyPairService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Builds the result in memory. Hosts are loaded once into a dictionary keyed by HostID,
        /// and ToDictionary throws if two hosts share an id. Each key pair whose region's host is
        /// in that dictionary is then paired with it. Key pairs that belong to a provisioning group
        /// or virtual machine, are deleted or being deleted, or have no region are left out.
        /// </summary>
        public IEnumerable<HostKeyPair> GetAllHostKeyPairs(Guid? hostId)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }));

            Dictionary<Guid, Host> hosts = GetHostsForKeyPair(hostId).ToEnumerable().ToDictionary(h => h.HostID);

            List<HostKeyPair> hostKeyPairs = new List<HostKeyPair>();

            var keyPairs = session.GetRepository<KeyPair>().GetAll()
                   .Filter(kp => kp.ProvisioningGroupId == null && kp.VirtualMachineId == null)
                   .Filter(kp => !kp.IsBeingDeleted && !kp.IsDeleted);
                   
                   if(hostId!=null)
                   {
                       keyPairs.Filter(kp => kp.Region.HostId == hostId.Value);
                   }

                   // The key pair query is materialized with ToList before the loop, so the
                   // per-key-pair host lookups run in memory against the already loaded
                   // dictionary.
                   keyPairs.ToList()
                   .ForEach(kp =>
                   {
                       Guid? regionHostId = kp.Region == null ? null : (Guid?)kp.Region.HostId;
                       if (regionHostId!=null && hosts.ContainsKey((Guid)regionHostId))
                       {
                           hostKeyPairs.Add(new HostKeyPair()
                           {
                               KeyPair = kp,
                               Host = hosts[(Guid)regionHostId]
                           });
                       }
                   });

            return hostKeyPairs;
        }
      

        /// <summary>
        /// A null id returns a blank KeyPair with no Host, as the starting point for a new entry.
        /// For an existing id, null is returned when the key pair is not found, has no region, or
        /// GetHostsForKeyPair returns no host for the region's host id.
        /// </summary>
        public virtual HostKeyPair GetHostKeyPair(int? keyPairId)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }));
            if (keyPairId != null)
            {
                var keyPair = session.GetRepository<KeyPair>().GetById(keyPairId);

                if (keyPair != null)
                {
                    Guid? hostId = keyPair.Region == null ? null : (Guid?)keyPair.Region.HostId;
                    Host host = hostId == null ? null : GetHostsForKeyPair(hostId).FirstOrDefault();
                    if (host != null)
                    {
                        return new HostKeyPair()
                        {
                            KeyPair = keyPair,
                            Host = host
                        };
                    }
                }
            }
            else
            {
                var blankKeyPair = new KeyPair();
                
                return new HostKeyPair()
                {
                    KeyPair = blankKeyPair,
                };
            }

            return null;
        }

        public virtual void CreateKeyPair(HostKeyPair hostKeyPair)
        {
            ValidateKeyPair(hostKeyPair);
            var host = hostKeyPair.Host;
            var keyPair = hostKeyPair.KeyPair;

            var session = SessionFactory.CreateSession();

            // The region is the first one whose HostId equals the chosen host's HostID. If the
            // host has no region, the key pair is added with Region left null.
            keyPair.Region = session.GetRepository<Region>().GetAll().Filter(r => r.HostId == host.HostID).FirstOrDefault();

            session.GetRepository<KeyPair>().Add(keyPair);
            session.Save();
        }

        public virtual void UpdateKeyPair(HostKeyPair hostKeyPair)
        {
            ValidateKeyPair(hostKeyPair);

            var session = SessionFactory.CreateSession();
            session.GetRepository<KeyPair>().Update(hostKeyPair.KeyPair);
            session.Save();
        }

        public virtual void DeleteKeyPair(int hostKeyPairId)
        {
            // GetHostKeyPair returns null for an unknown id or for a key pair without a resolvable
            // cloud host. ValidateDeleteKeyPair then throws CannotFindKeyPair, so Delete is only
            // reached with a loaded key pair.
            var hostKeyPair = GetHostKeyPair(hostKeyPairId);
            ValidateDeleteKeyPair(hostKeyPair);
            var session = SessionFactory.CreateSession();

            session.GetRepository<KeyPair>().Delete(hostKeyPair.KeyPair);
            session.Save();
        }

        /// <summary>
        /// Calls ToList on the cloud-host query, so callers receive a fixed list instead of a query
        /// that runs later.
        /// </summary>
        public virtual IEnumerable<Host> GetAvailableHostsForKeyPair()
        {
            return GetHostsForKeyPair(null).ToList();
        }
      

        #region Private Helper Methods

        private static void ValidateKeyPairExistence(HostKeyPair hostKeyPair)
        {
            if (hostKeyPair == null || hostKeyPair.KeyPair == null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { ValidationMessages.CannotFindKeyPair },
                };
            }
        }

        /// <summary>
        /// The existence check runs first so that the later reads of hostKeyPair.Host and
        /// hostKeyPair.KeyPair never hit null. Names must match exactly here, unlike the
        /// case-insensitive ApiName check for instance types. The key pair's own Id is excluded, so
        /// an update that keeps its name still passes.
        /// </summary>
        private void ValidateKeyPair(HostKeyPair hostKeyPair)
        {
            ValidateKeyPairExistence(hostKeyPair);

            if (hostKeyPair.Host == null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { ValidationMessages.KeyPairMissingHost },
                };
            }

            var session = SessionFactory.CreateSession();
            var keyPair = session.GetRepository<KeyPair>()
                                 .GetAll()
                                 .Filter(kp => kp.Name == hostKeyPair.Name
                                               && (kp.Id != hostKeyPair.KeyPair.Id))
                                 .FirstOrDefault();

            if (keyPair != null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { ValidationMessages.NameAlreadyInUse },
                };
            }
        }

        private void ValidateDeleteKeyPair(HostKeyPair hostKeyPair)
        {
            ValidateKeyPairExistence(hostKeyPair);

            var session = SessionFactory.CreateSession();
            var hostReservationQuery = session.GetRepository<AmazonHostReservation>()
                                              .GetAll()
                                              .Filter(ahr => ahr.KeyPair.Id == hostKeyPair.KeyPair.Id);

            // The count is refreshed on the filtered query before TotalCount is read. For example,
            // 3 reservations format CannotDeleteKeyPair with 3 and block the deletion.
            hostReservationQuery.RefreshCount();

            Int32 hostReservations = hostReservationQuery.TotalCount;

            if (hostReservations > 0)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { 
                        String.Format(CultureInfo.CurrentCulture, ValidationMessages.CannotDeleteKeyPair, hostReservations) 
                    },
                };
            }
        }

        /// <summary>
        /// Returns the query itself rather than a list, so each caller decides when it runs.
        /// MachineType is stored as an int, so MachineTypeT.Cloud is cast to Int32 before the
        /// comparison.
        /// </summary>
        private IServerBackedCollection<Host> GetHostsForKeyPair(Guid? hostId)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }));

            var hosts = session.GetRepository<Host>().GetAll()
                                                     .Filter(h => h.MachineType == (Int32)MachineTypeT.Cloud);
       
            if(hostId != null)
            {
                hosts.Filter(h => h.HostID == hostId.Value && true);
            }

            return hosts;
        }
        #endregion
    }
}
