/*
 * Manages one SOAP session with a vSphere endpoint. The constructor builds the service client and
 * the root reference. Either Connect overload must then run, because it fetches the ServiceContent
 * that Session, DefaultFolder and DefaultPropertyCollector read from. IsApiVersionSupported
 * downloads the server's version list on first use and caches it. Disconnect, also reached through
 * Dispose, logs out and drops the client, and Connect cannot be called again afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    class VSphereSession : IDisposable, ISession<ServiceContent>
    {
        private readonly Uri _endpoint;
        private VimService _vimService;
        private ManagedObjectReference _vSphere;
        private ServiceContent _session;
        private List<string> _apiVersions;

        public Uri Endpoint
        {
            get { return _endpoint; }
        }

        /// <summary>
        /// Only exposed for debugging.
        /// </summary>
        public VimService VimService
        {
            get { return _vimService; }
        }

        private void Initialize()
        {
            _vimService = new VimService();
            _vimService.Url = Endpoint.ToString();
            // A value of -1 is the infinite timeout, so calls wait for the server however long it
            // takes.
            _vimService.Timeout = -1;
            // Keeps the session cookie returned by Login so that later calls run inside the
            // logged-in session.
            _vimService.CookieContainer = new CookieContainer();
            // This fixed "ServiceInstance" reference is the root object that
            // RetrieveServiceContent is called on.
            _vSphere = new ManagedObjectReference();
            _vSphere.type = "ServiceInstance";
            _vSphere.Value = "ServiceInstance";
        }

        public VSphereSession(Uri endpoint)
        {
            _endpoint = endpoint;
            Initialize();
        }

        public ManagedObjectReference DefaultFolder
        {
            // Session is null until Connect runs, so reading this earlier throws
            // NullReferenceException.
            get { return Session.rootFolder; }
        }

        public ManagedObjectReference DefaultPropertyCollector
        {
            get { return Session.propertyCollector; }
        }

        public void Connect(string username, string password)
        {
            // The content has to be fetched first because Login targets its sessionManager.
            _session = VimService.RetrieveServiceContent(_vSphere);
            VimService.Login(Session.sessionManager, username, password, null);
        }

        public void Connect()
        {
            _session = VimService.RetrieveServiceContent(_vSphere);
            var sspiHelper = new SSPIHelper();
            // stage 1
            byte[] clientBinaryToken;
            bool sspiComplete;
            // The first token is built with no server input.
            sspiHelper.InitializeClient(out clientBinaryToken, null, out sspiComplete);
            var clientToken = Convert.ToBase64String(clientBinaryToken);
            try 
            {
                // When the server needs another round, it rejects the call with a SoapException
                // whose detail carries its base64 challenge. The handler answers that challenge
                // once; any failure on the second attempt propagates to the caller.
                VimService.LoginBySSPI(Session.sessionManager, clientToken, null);
            }
            catch(SoapException e)
            {
                var serverBinaryToken = Convert.FromBase64String(e.Detail.InnerText);
                sspiHelper.InitializeClient(out clientBinaryToken, serverBinaryToken, out sspiComplete);
                clientToken = Convert.ToBase64String(clientBinaryToken);
                VimService.LoginBySSPI(Session.sessionManager, clientToken, null);
            }
        }

        public bool IsApiVersionSupported(string version)
        {
            if (_apiVersions == null)
            {
                GetSupportedVersions();
                if (_apiVersions == null)
                    return false;
            }
            var bApiVersionSupported = false;
            // string.Equals is ordinal and case-sensitive, so "4.0" matches only an entry of
            // exactly "4.0".
            for (var i = 0; i < _apiVersions.Count; i++)
            {
                if (_apiVersions[i].Equals(version))
                {
                    bApiVersionSupported = true;
                    break;
                }
            }
            return bApiVersionSupported;
        }

        private void GetSupportedVersions()
        {
            if (_apiVersions != null)
                return;
            var index = VimService.Url.IndexOf("/sdk") + 4;
            var pingableUrl = VimService.Url.Substring(0, index) + "/vimServiceVersions.xml";
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(pingableUrl);
                req.AuthenticationLevel = AuthenticationLevel.None;
                req.ContentType = "text/xml";
                var resp = (HttpWebResponse)req.GetResponse();
                var sr = new StreamReader(resp.GetResponseStream(), Encoding.ASCII);
                var respString = sr.ReadToEnd();
                // Other errors are logged and rethrown, leaving _apiVersions null so the next call
                // tries the download again.
                _apiVersions = GetAPIVersions(respString);
            }
            catch (WebException e)
            {
                var response = (HttpWebResponse)e.Response;
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                {
                    // This version of vCenter doesn't support the API version discovery process,
                    // which means it is a 2.5 or 2.5U1 release.
                    _apiVersions = new List<string>(new[] { "pre4.0" });
                }
                else
                {
                    Logs.WriteException("Failed to download " + pingableUrl, e);
                    throw;
                }
            }
        }

        private static List<string> GetAPIVersions(string respString)
        {
            var versions = new List<string>();
            var xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(respString);
            var nameSpace = "urn:vim25";
            var namesPath = "/namespaces/namespace/name";
            var vimNameSpace = xmlDoc.SelectSingleNode(namesPath);
            // SelectSingleNode takes the first match in document order. If that name is not
            // "urn:vim25", the list stays empty and every version check returns false.
            if (vimNameSpace.InnerText.Equals(nameSpace))
            {
                var versionPath = "/namespaces/namespace/version";
                var versionNode = xmlDoc.SelectSingleNode(versionPath);
                // The current version comes first, followed by the prior versions in document
                // order.
                versions.Add(versionNode.InnerText);
                var priorVersionPath = "/namespaces/namespace/priorVersions/version";
                var priorVersionNodes = xmlDoc.SelectNodes(priorVersionPath);
                for (var j = 0; j < priorVersionNodes.Count; j++)
                {
                    var versionNodeRef = priorVersionNodes.Item(j);
                    versions.Add(versionNodeRef.InnerText);
                }
            }
            return versions;
        }

        public void Disconnect()
        {
            // This makes Disconnect and Dispose harmless to call again.
            if (VimService == null)
                return;
            // Logout is skipped if Connect never fetched the service content.
            if (Session != null)
                VimService.Logout(Session.sessionManager);
            VimService.Dispose();
            // The client is created only in the constructor, so clearing it ends the instance's
            // usable life.
            _vimService = null;
            _session = null;
        }

        public ServiceContent Session
        {
            get { return _session; }
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
