/*
 * Aggregates every component's settings for one installation and converts them to and from JSON
 * with Json.NET. The constructor creates each sub-settings object and the agent and DEM lists, so
 * a fresh instance has no null parts, and records the local FQDN. Deserialize goes through that
 * constructor, and because the setters are private, Json.NET fills the created objects and lists
 * in place.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using EvteTo.RaldaVik.Utilities;

    public class InstallSettings 
    {
        /// <summary>
        /// Used unless InstallDestinationFolder is set afterwards or loaded from JSON.
        /// </summary>
        private const string InstallDestinationDefaultFolder = @"C:\Program Files (x86)\EvteTo\vCAC";

        public InstallSettings()
        {
            this.ManagerService = new ManagerServiceInstallSettings();
            this.ManagementModelWebService = new ManagementModelWebServiceInstallSettings();
            this.ManagementModelData = new ManagementModelDataInstallSettings();
            this.AdminWebApp = new AdminWebAppInstallSettings();
            this.ReportWebAppServer = new ReportWebAppServerInstallSettings();
            this.SqlServer = new MssqlServerInstallSettings();
            this.Iis = new IisInstallSettings();
            this.EmailNotification = new EmailNotification();
            this.Agents = new List<AgentInstallSettings>();
            this.Dems = new List<DemInstallSettings>();
            // Deos reuse the DEM settings type.
            this.Deos = new List<DemInstallSettings>();
            this.ComponentRegistry = new ComponentRegistryInstallSettings();
            this.InstallType = InstallationType.Complete;
            this.InstallDestinationFolder = InstallSettings.InstallDestinationDefaultFolder;
            this.UsePreCreatedDatabase = false;

            // Deserialization overwrites this with the host name stored in the JSON, if present.
            this.CurrentServerHostName = CommonUtilityHelper.GetFQDNHostName();
        }

        public static InstallSettings InitialInstance
        {
            get
            {
                return null;
            }
        }

        public ManagerServiceInstallSettings ManagerService { get; private set; }

        public ManagementModelWebServiceInstallSettings ManagementModelWebService { get; private set; }

        public ManagementModelDataInstallSettings ManagementModelData { get; private set; }

        public AdminWebAppInstallSettings AdminWebApp { get; private set; }

        public ReportWebAppServerInstallSettings ReportWebAppServer { get; private set; }

        public MssqlServerInstallSettings SqlServer { get; private set; }

        public IisInstallSettings Iis { get; private set; }

        public ComponentRegistryInstallSettings ComponentRegistry { get; private set; }

        public EmailNotification EmailNotification { get; private set; }

        public ICollection<AgentInstallSettings> Agents { get; private set; }

        public ICollection<DemInstallSettings> Dems { get; private set; }

        public ICollection<DemInstallSettings> Deos { get; private set; }

        public InstallationType InstallType { get; set; }

        public string InstallDestinationFolder { get; set; }

        public string ServiceUserName { get; set; }

        /// <summary>
        /// Passwords and the passphrase carry JsonIgnore, so Serialize never writes them and
        /// Deserialize leaves them null; they must be set again after loading.
        /// </summary>
        [JsonIgnore]
        public string ServiceUserPassword { get; set; }

        public bool UsePreCreatedDatabase { get; set; }

        public string DatabaseDataPath { get; set; }

        public string DatabaseLogPath { get; set; }

        [JsonIgnore]
        public string SecurityPassphrase { get; set; }

        public string CurrentServerHostName { get; set; }

        public bool ManagerServiceStart { get; set; }

        public bool ManagerServiceStandby { get; set; }

        public string InstallerFolder { get; set; }

        /// <summary>
        /// The Complete getters mirror the manager service and IIS values; Json.NET writes them on
        /// Serialize but skips them on Deserialize, since they have no setter.
        /// </summary>
        public string CompleteInstallMachineName
        {
            get
            {
                return this.ManagerService.Server;
            }
        }

        public string CompleteUserName
        {
            get
            {
                return this.ManagerService.UserName;
            }
        }

        [JsonIgnore]
        public string CompleteInstallPassword
        {
            get
            {
                return this.ManagerService.Password;
            }
        }

        public int CompleteHttpsPort
        {
            get
            {
                return this.Iis.HttpsPort;
            }
        }

        public string CompleteIisWebsite
        {
            get
            {
                return this.Iis.Website;
            }
        }

        /// <summary>
        /// Only checks that the text parses as a JSON object, not that it matches InstallSettings:
        /// "{}" gives true, while "[]" or malformed text makes JObject.Parse throw and gives false.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool CanDeserialize(string json)
        {
            try
            {
                JObject jsonObject = JObject.Parse(json);
                return jsonObject != null;
            }
            catch
            {
                return false;
            }
        }

        public static InstallSettings Deserialize(string json)
        {
            // Throws on text that is not a JSON object, as tested in CanDeserialize; the parsed
            // object is reserialized before being bound to InstallSettings.
            JObject jsonObject = JObject.Parse(json);
            return JsonConvert.DeserializeObject<InstallSettings>(jsonObject.ToString());
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
