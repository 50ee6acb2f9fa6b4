/*
 * Opens a logged-in XenAPI session for a management endpoint, trying its endpoints in order. For
 * each one, Connect logs in at the host and port taken from the formatted URI, the first pool
 * record supplies the master host reference, and ConnectToMaster opens a new session at the
 * master's address unless the master's UUID is among the hosts the current session lists. LogOn
 * returns the first session that gets that far; any exception moves on to the next endpoint.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    internal class XenLogOn
    {
        private Session _session;
        private readonly ManagementEndpoint _managementEndpoint;
        private readonly string _username;
        private readonly string _password;

        public Session Session
        {
            get { return _session; }
        }

        public ManagementEndpoint ManagementEndpoint
        {
            get { return _managementEndpoint; }
        }

        public XenLogOn(string username, string password, ManagementEndpoint managementEndpoint)
        {
            _username = username;
            _password = password;
            _managementEndpoint = managementEndpoint;
        }

        private Uri GetXenUri(string hostname)
        {
            // Resource.XenUriTemplate is formatted with the hostname and parsed; Connect uses only
            // the host and port of the result.
            var xenUriBuilder = string.Format(Resource.XenUriTemplate, hostname);
            return new Uri(xenUriBuilder);
        }

        protected void Connect(string endpoint)
        {
            var xenUriParts = GetXenUri(endpoint);
            _session = new Session(xenUriParts.Host, xenUriParts.Port);
            _session.login_with_password(_username, _password);
        }

        protected virtual void ConnectToMaster(XenRef<XenAPI.Host> masterHostRef)
        {
            var masterHostRecord = XenAPI.Host.get_record(Session, masterHostRef);
            var hostRecords = XenAPI.Host.get_all_records(Session);
            foreach (var hostRecord in hostRecords)
            {
                if (hostRecord.Value.uuid == masterHostRecord.uuid)
                    return;
            }
            // if connection was made to a slave that doesn't go to the master directly

            Connect(masterHostRecord.address);
        }

        protected bool TryGetMasterOfRequestedPool(out XenRef<XenAPI.Host> masterHostRef)
        {
            var poolRecords = Pool.get_all_records(Session);

            // The loop body returns on its first pass, so only the first pool record counts.
            foreach (var poolRecord in poolRecords)
            {
                masterHostRef = poolRecord.Value.master;
                return true;
            }

            // No pool record means LogOn skips this endpoint even though the login succeeded.
            masterHostRef = null;
            return false;
        }

        public Session LogOn()
        {
            foreach (var endpoint in ManagementEndpoint.Endpoints)
            {
                // Both catches discard the error, XenAPI Failure or otherwise, and move on to the
                // next endpoint.
                try
                {
                    XenRef<XenAPI.Host> masterHostRef = null;
                    Connect(endpoint);
                    if (TryGetMasterOfRequestedPool(out masterHostRef))
                    {
                        ConnectToMaster(masterHostRef);
                        return Session;
                    }
                }
                catch (Failure)
                {
                }
                catch (Exception)
                {

                }
            }

            // Reached when Endpoints is empty or every endpoint failed or had no pool.
            throw new ArgumentException(Resource.FailedToConnect);
        }
    }
}
