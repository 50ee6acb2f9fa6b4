// Stand-in for the XenServer management SDK (XenAPI): sessions, object references and failures,
// answered by the in-memory server of InMemoryServer.cs instead of a XenServer pool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace XenAPI
{
    /// <summary>
    /// An error returned by the server; Message is the error code (UUID_INVALID, HANDLE_INVALID...).
    /// </summary>
    public class Failure : Exception
    {
        /// <summary>
        /// The error code first, then its parameters (which only the server log would show).
        /// </summary>
        public Failure(params string[] errorDescription)
            : base(errorDescription.Length > 0 ? errorDescription[0] : "INTERNAL_ERROR")
        {
            ErrorDescription = new List<string>(errorDescription);
        }

        /// <summary>
        /// The error code and its parameters, as the server sent them.
        /// </summary>
        public List<string> ErrorDescription { get; private set; }
    }

    /// <summary>
    /// A reference to a server object, as the server names it.
    /// </summary>
    public class XenRef<T> where T : XenObject<T>
    {
        public XenRef(string opaqueRef)
        {
            opaque_ref = opaqueRef;
        }

        public readonly string opaque_ref;

        public string ServerOpaqueRef
        {
            get { return opaque_ref; }
        }

        public static implicit operator string(XenRef<T> xenRef)
        {
            return xenRef == null ? null : xenRef.opaque_ref;
        }

        public override bool Equals(object obj)
        {
            var other = obj as XenRef<T>;
            return other != null && other.opaque_ref == opaque_ref;
        }

        public override int GetHashCode()
        {
            return opaque_ref == null ? 0 : opaque_ref.GetHashCode();
        }

        public override string ToString()
        {
            return opaque_ref;
        }
    }

    /// <summary>
    /// Base of the server's object records. A record read from the server is a copy: changing it
    /// changes nothing on the server.
    /// </summary>
    public abstract class XenObject<T> where T : XenObject<T>
    {
        public string uuid;

        internal T Copy()
        {
            var copy = (T)MemberwiseClone();
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = field.GetValue(copy);
                if (value is IList || value is IDictionary)
                {
                    field.SetValue(copy, Activator.CreateInstance(field.FieldType, value));
                }
            }
            return copy;
        }
    }

    /// <summary>
    /// A logged-in connection to a server, found by the address it was opened on.
    /// </summary>
    public class Session
    {
        private readonly InMemoryServer _server;
        private bool _loggedIn;

        public Session(string hostname, int port)
        {
            _server = InMemoryServer.Find(hostname);
            if (_server == null)
            {
                throw new System.Net.WebException(string.Format("Unable to connect to the remote server {0}:{1}", hostname, port));
            }
        }

        public void login_with_password(string username, string password)
        {
            if (!_server.Authenticate(username, password))
            {
                throw new Failure("SESSION_AUTHENTICATION_FAILED", username);
            }
            _loggedIn = true;
        }

        internal InMemoryServer Server
        {
            get
            {
                if (!_loggedIn)
                {
                    throw new Failure("SESSION_INVALID");
                }
                return _server;
            }
        }
    }
}
