/*
 * Talks to a storage array through the NetApp management SDK. LogOn opens an NaServer session, and
 * every other public call builds an NaElement request, sends it through SendRequest over that
 * shared connection, and reads named children of the reply. LogOn must run before any request,
 * since the connection field stays null until then. CloneFile starts a file clone and, unless the
 * array's release text parses as 8.1 or later, polls the clone status every three seconds until it
 * completes or fails. Read and Write move text as hex of its UTF-8 bytes, and the feature checks
 * query the license list.
 */
using System;
using System.Linq;
using System.Text;
using WellaNor.Vrm.Agent.Common;
using NetApp.Manage;

namespace WellaNor.Vrm.Agent.vSphere.NetApp
{
    /// <summary>
    /// Implementation of INetAppService that implements NetApp API Managment SDK Server Calls.
    /// </summary>
    internal class NetAppServiceProvider : INetAppService
    {
        /// <summary>
        /// Parsed with TimeSpan.Parse in WaitForCloneToComplete as zero hours, zero minutes and
        /// three seconds, the pause between clone status polls.
        /// </summary>
        private const string POLL_INTERVAL = "00:00:03";

        /// <summary>
        /// This and MIN_MINOR_VERSION are passed to the NaServer constructor in LogOn;
        /// IsVersionSupported checks the same 1.9 threshold with its own numbers.
        /// </summary>
        private const int MIN_MAJOR_VERSION = 1;

        private const int MIN_MINOR_VERSION = 9;

        /// <summary>
        /// With MIN_MINOR_SYNCCLONE_VERSION, this sets the release from which IsCloneSynchronous
        /// treats clone-start as done when it returns: 8.1 or later, or any major above 8.
        /// </summary>
        private const int MIN_MAJOR_SYNCCLONE_VERSION = 8;

        private const int MIN_MINOR_SYNCCLONE_VERSION = 1;

        private const string COMMAND_CLONE_START = "clone-start";

        private const string COMMAND_CLONE_STATUS = "clone-list-status";

        private const string COMMAND_CLONE_CLEAR = "clone-clear";

        private const string COMMAND_ONTAP_API_VERSION = "system-get-ontapi-version";

        private const string COMMAND_ONTAP_VERSION = "system-get-version";

        private const string COMMAND_LICENSED_COMPONENTS = "license-list-info";

        private const string COMMAND_RESOLVE_NFS_MOUNT_POINT = "nfs-exportfs-storage-path";

        private const string COMMAND_READ_FILE = "file-read-file";

        private const string COMMAND_WRITE_FILE = "file-write-file";

        private const string ELEMENT_VERSION = "version";

        private const string ELEMENT_MAJOR_VERSION = "major-version";

        private const string ELEMENT_MINOR_VERSION = "minor-version";

        private const string ELEMENT_CLONE_SOURCE_PATH = "source-path";

        private const string ELEMENT_CLONE_TARGET_PATH = "destination-path";

        private const string ELEMENT_CLONE_NO_SNAP_FLAG = "no-snap";

        private const string ELEMENT_CLONE_ID = "clone-id";

        private const string ELEMENT_CLONE_STATE = "clone-state";

        private const string ELEMENT_FILE_DATA = "data";

        private const string ELEMENT_FILE_LENGTH = "length";

        private const string ELEMENT_FILE_OFFSET = "offset";

        private const string ELEMENT_FILE_PATH = "path";

        private const string ELEMENT_FILE_OVERWRITE = "overwrite";

        private const string ELEMENT_REASON = "reason";

        private const string ELEMENT_STATUS = "status";

        private const string ELEMENT_OPS_INFO = "ops-info";

        private const string ELEMENT_LICENSES = "licenses";

        private const string ELEMENT_SERVICE = "service";

        private const string ELEMENT_IS_LICENSED = "is-licensed";

        private const string ELEMENT_NFS_PATH_NAME = "pathname";

        private const string ELEMENT_NFS_ACTUAL_PATH_NAME = "actual-pathname";

        private const string FEATURE_FLEX_CLONE = "flex_clone";

        private const string FEATURE_DEDUPLICATION = "a_sis";

        /// <summary>
        /// Matched exactly and case-sensitively against the clone-state text in
        /// CheckCloneStatusCommandResult; any other state keeps polling.
        /// </summary>
        private const string COMPLETED = "completed";

        private const string FAILED = "failed";

        private readonly string username;

        private readonly string password;

        private readonly string hostname;

        private readonly string datastoreName;

        /// <summary>
        /// Set only by LogOn and used by every request.
        /// </summary>
        private NaServer connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetAppServiceProvider"/> class.
        /// </summary>
        /// <param name="username">
        /// The username.
        /// </param>
        /// <param name="password">
        /// The password.
        /// </param>
        /// <param name="hostname">
        /// The hostname.
        /// </param>
        /// <param name="datastoreName">
        /// Name of the datastore.
        /// </param>
        public NetAppServiceProvider(string username, string password, string hostname, string datastoreName)
        {
            this.username = username;
            this.password = password;
            this.hostname = hostname;
            this.datastoreName = datastoreName;
        }

        #region INetAppService Members

        /// <summary>
        /// Name of the NetApp Service Provider.
        /// </summary>
        public string Name
        {
            // The provider's name is the datastore name given to the constructor, not the host.
            get
            {
                return datastoreName;
            }
        }

        /// <summary>
        /// Reads the API version from the array; a missing major or minor element becomes -1
        /// through GetChildIntValue.
        /// </summary>
        private bool IsVersionSupported()
        {
            NaElement response = SendRequest(COMMAND_ONTAP_API_VERSION);
            int majorVersion = GetChildIntValue(response, ELEMENT_MAJOR_VERSION, -1);
            int minorVersion = GetChildIntValue(response, ELEMENT_MINOR_VERSION, -1);

            // Major 0 is refused and major 1 needs minor 9 or more, so 1.8 gives false and 1.9
            // true; any other major, including -1 from a missing element, gives true.
            switch (majorVersion)
            {
                case 0:
                    return false;
                case 1:
                    return minorVersion >= 9;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true if Deduplication is enabled on the NetApp array, false otherwise.
        /// </summary>
        /// <returns>
        /// True if Deduplication is enabled, false otherwise 
        /// </returns>
        public bool IsDeduplicationEnabled()
        {
            return IsFeatureLicensed(FEATURE_DEDUPLICATION);
        }

        /// <summary>
        /// Returns true if FlexClone is licensed and enabled on the NetApp array, false otherwise.
        /// </summary>
        /// <returns>
        /// True if FlexClone is enabled, false otherwise
        /// </returns>
        public bool IsFlexCloneEnabled()
        {
            // The version check runs first, so the license list is only requested when the API
            // version passes.
            return IsVersionSupported() && IsFeatureLicensed(FEATURE_FLEX_CLONE);
        }

        /// <summary>
        /// Looks up one service in the license list; a missing licenses element or no matching
        /// entry yields false rather than an error.
        /// </summary>
        private bool IsFeatureLicensed(string name)
        {
            NaElement result = SendRequest(COMMAND_LICENSED_COMPONENTS).GetChildByName(ELEMENT_LICENSES);
            if (result == null)
            {
                return false;
            }

            // Takes the first entry whose service name matches ignoring case, so "FLEX_CLONE"
            // finds flex_clone; later duplicates are ignored.
            NaElement feature = result.GetChildren().FirstOrDefault(x => 0 == string.Compare(x.GetChildContent(ELEMENT_SERVICE), name, ignoreCase: true));
            if (feature == null)
            {
                return false;
            }

            // Compared ignoring case with bool.TrueString, so "true" or "True" counts as licensed
            // and anything else, including a missing value, does not.
            return 0 == string.Compare(feature.GetChildContent(ELEMENT_IS_LICENSED), bool.TrueString, ignoreCase: true);
        }

        /// <summary>
        /// Resolves the NFS mount point to physical path.
        /// </summary>
        /// <param name="nfsMountPoint">The NFS mount point.</param>
        /// <returns>
        /// The physical path for the directory.
        /// </returns>
        public string ResolveNfsMountPointToPhysicalPath(string nfsMountPoint)
        {
            NaElement request = new NaElement(COMMAND_RESOLVE_NFS_MOUNT_POINT);
            request.AddNewChild(ELEMENT_NFS_PATH_NAME, nfsMountPoint);

            NaElement response = SendRequest(request);

            return response.GetChildContent(ELEMENT_NFS_ACTUAL_PATH_NAME);
        }

        /// <summary>
        /// Clones the file synchronously.
        /// </summary>
        /// <param name="source">The file to be cloned.</param>
        /// <param name="target">The target file.</param>
        public void CloneFile(string source, string target)
        {
            NaElement startCommand = GetCloneFileCommand(source, target);

            // The clone is started before the release is checked, so each call sends clone-start
            // and then a version request.
            NaElement startResult = SendRequest(startCommand);
            // On 8.1 or later the start call is treated as complete and the clone-id is never
            // read.
            if (IsCloneSynchronous())
            {
                return;
            }

            // The clone-id element from the start reply is placed in each status request built by
            // GetClonePollCommand.
            NaElement cloneId = startResult.GetChildByName(ELEMENT_CLONE_ID);
            WaitForCloneToComplete(cloneId);
        }

        private NaElement GetCloneFileCommand(string source, string target)
        {
            NaElement cloneCommand = new NaElement(COMMAND_CLONE_START);
            cloneCommand.AddNewChild(ELEMENT_CLONE_SOURCE_PATH, source);
            cloneCommand.AddNewChild(ELEMENT_CLONE_TARGET_PATH, target);
            // no-snap is sent as the lowercase text "true".
            cloneCommand.AddNewChild(ELEMENT_CLONE_NO_SNAP_FLAG, bool.TrueString.ToLower());

            return cloneCommand;
        }

        private NaElement GetCloneClearCommand(NaElement cloneResult)
        {
            NaElement cloneClearCommand = new NaElement(COMMAND_CLONE_CLEAR);
            // The given element, a clone-id from the status reply, becomes the only child of the
            // clone-clear request.
            cloneClearCommand.AddChildElement(cloneResult);

            return cloneClearCommand;
        }

        private NaElement GetClonePollCommand(NaElement cloneId)
        {
            NaElement cloneStatusCommand = new NaElement(COMMAND_CLONE_STATUS);
            cloneStatusCommand.AddChildElement(cloneId);

            return cloneStatusCommand;
        }

        /// <summary>
        /// Returns false on any exception, so an unreadable release text makes CloneFile fall back
        /// to polling rather than fail.
        /// </summary>
        private bool IsCloneSynchronous()
        {
            try
            {
                NaElement cmdResult = SendRequest(COMMAND_ONTAP_VERSION);
                NaElement version = cmdResult.GetChildByName(ELEMENT_VERSION);
                string sVersion = version.GetContent();

                string digits = "0123456789";
                char[] numbers = digits.ToCharArray();
                // For a version text such as "Release 8.1.2 7-Mode", the first digit is the 8 and
                // the next dot follows it, so the major is "8", the minor is "1", and the result
                // is true.
                int indexMajorVersionStart = sVersion.IndexOfAny(numbers);
                // With no digit in the text, IndexOfAny returns -1 and this IndexOf throws; with
                // no dot after the digit, indexDot is -1 and Substring throws; the catch below
                // turns both into false.
                int indexDot = sVersion.IndexOf('.', indexMajorVersionStart);
                string strMajorVersion = sVersion.Substring(indexMajorVersionStart, indexDot - indexMajorVersionStart);
                // Only one character after the dot is taken, so a two-digit minor is read by its
                // first digit, e.g. "9.12" gives minor 1.
                string strMinorVersion = sVersion.Substring(indexDot + 1, 1);

                int intMajorVersion = Convert.ToInt32(strMajorVersion);
                int intMinorVersion = Convert.ToInt32(strMinorVersion);

                if ((intMajorVersion == MIN_MAJOR_SYNCCLONE_VERSION && intMinorVersion >= MIN_MINOR_SYNCCLONE_VERSION) || intMajorVersion > MIN_MAJOR_SYNCCLONE_VERSION)  // NetApp Release is 8.1 or higher
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            return false;
        }

        private void WaitForCloneToComplete(NaElement cloneId)
        {
	        TimeSpan pollInterval = TimeSpan.Parse(POLL_INTERVAL);
            // Returns only when the status reports completed; a failed clone throws out of the
            // loop, and every other state repeats the poll after the pause.
            while (true)
            {
                // A fresh clone-list-status request is built each round around the same clone-id
                // element.
                NaElement command = GetClonePollCommand(cloneId);
                NaElement result = SendRequest(command);

                bool commandSucceded = CheckCloneStatusCommandResult(result);
                if (commandSucceded)
                {
                    return;
                }

                System.Threading.Thread.Sleep(pollInterval);
            }
        }

        private bool CheckCloneStatusCommandResult(NaElement result)
        {
            // Descends into status and then ops-info; when ops-info is absent the clone is treated
            // as still running.
            NaElement info = result.GetChildByName(ELEMENT_STATUS).GetChildByName(ELEMENT_OPS_INFO);
            
            if (info == null)
		    {
                return false;
            }

            string cloneState = info.GetChildContent(ELEMENT_CLONE_STATE);
            // Only the exact texts completed and failed end polling; any other state, or a missing
            // one, returns false.
            switch (cloneState)
            {
                case COMPLETED:
                    return true; //successful
                case FAILED:
                    // The failed clone is cleared on the array before the error is raised, passing
                    // the clone id from the status result in the clear request.
                    SendRequest(GetCloneClearCommand(info.GetChildByName(ELEMENT_CLONE_ID)));
                    string message = string.Format(
                        Resource.ErrorFlexCloneFailedTemplate, info.GetChildContent(ELEMENT_REASON));
                    throw new ApplicationException(message);
            }

            return false;
        }

        /// <summary>
        /// Logs the on.
        /// </summary>
        public void LogOn()
        {
            string host;
            Uri uri;

            host = Uri.TryCreate(hostname, UriKind.Absolute, out uri) ? uri.Host : hostname;

            // Each call replaces the previous connection object; later requests use the one
            // created last.
            connection = new NaServer(host, MIN_MAJOR_VERSION, MIN_MINOR_VERSION);
            connection.SetAdminUser(username, password);
            if (uri != null)
            {
                connection.Port = uri.Port;
                if (uri.Scheme.CompareTo("https") == 0)
                {
                    connection.TransportType = NaServer.TRANSPORT_TYPE.HTTPS;
                }
            }
        }

        /// <summary>
        /// Logs the off.
        /// </summary>
        public void LogOff()
        {
            // NetApp API Managment SDK does not provide a Logoff method.
        }
        #endregion

        /// <summary>
        /// Each pair of hex digits becomes one byte and the bytes are decoded as UTF-8, so "4869"
        /// gives "Hi" and text round-trips with the encoder. An odd length throws.
        /// </summary>
        private string DecodeHexString(string data)
        {
            byte[] bytes = new byte[(data.Length + 1) / 2];
            for (int index = 0; index < data.Length; index += 2)
            {
                bytes[index / 2] = Convert.ToByte(data.Substring(index, 2), 16);
            }

            return Encoding.UTF8.GetString(bytes);
        }

        private string EncodeHexString(string data)
        {
            // BitConverter writes bytes as uppercase pairs joined by dashes, such as "48-69" for
            // "Hi", and removing the dashes leaves "4869".
            return BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(data)).Replace("-", "");
        }

        #region INetAppService Members

        public string Read(string path, int offset, int count)
        {
            NaElement request = new NaElement(COMMAND_READ_FILE);
            request.AddNewChild(ELEMENT_FILE_LENGTH, count.ToString());
            request.AddNewChild(ELEMENT_FILE_OFFSET, offset.ToString());
            request.AddNewChild(ELEMENT_FILE_PATH, path);

            NaElement response = SendRequest(request);
            // A reply without data decodes an empty string to a zero-length array and so returns
            // empty text; count is in bytes, so a UTF-8 character cut off at the end decodes as a
            // replacement character.
            return DecodeHexString(response.GetChildContent(ELEMENT_FILE_DATA) ?? string.Empty);
        }

        public void Write(string path, string data, int offset)
        {
            NaElement request = new NaElement(COMMAND_WRITE_FILE);
            // data is sent as uppercase hex of its UTF-8 bytes, e.g. "Hi" as "4869", which
            // DecodeHexString in Read turns back into text.
            request.AddNewChild(ELEMENT_FILE_DATA, EncodeHexString(data));
            request.AddNewChild(ELEMENT_FILE_OFFSET, offset.ToString());
            // overwrite is sent as the lowercase text "false".
            request.AddNewChild(ELEMENT_FILE_OVERWRITE, bool.FalseString.ToLower());
            request.AddNewChild(ELEMENT_FILE_PATH, path);

            SendRequest(request);
        }

        #endregion
 
        /// <summary>
        /// Used by IsVersionSupported, where a missing child yields the default of -1 instead of
        /// being read from the element.
        /// </summary>
        private int GetChildIntValue(NaElement element, string name, int defaultValue)
        {
            if (element.GetChildByName(name) != null)
            {
                return element.GetChildIntValue(name, defaultValue);
            }

            return defaultValue;
        }

       /// <summary>
        /// Sends the specified command as an NaElement.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>An Nelement object with the results of the command.</returns>
        private NaElement SendRequest(string command)
        {
            // Sends a command with no arguments, as used for the version and license queries.
            return SendRequest(new NaElement(command));
        }

        private NaElement SendRequest(NaElement command)
        {
            // Returns the reply from InvokeElem without catching its exceptions, so they reach the
            // public caller, except inside IsCloneSynchronous.
            return connection.InvokeElem(command);
        }

        public void Log(params String[] strings)
        {
            // Joins the parts with single spaces into one info entry, so Log("a", "b") writes "a
            // b".
            WellaNor.Repository.Tracking.Logs.WriteInfo(string.Join(" ", strings));
        }
    }
}
