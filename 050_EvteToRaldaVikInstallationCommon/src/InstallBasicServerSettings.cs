namespace EvteTo.RaldaVik.Installation.Common
{
    #region Using Directives

    using System;
    using System.IO;
    using System.ServiceProcess;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Utilities;

    using File = System.IO.File;

    #endregion

    /// <summary>
    /// This class represents information about an RaldaVik installation.
    /// </summary>
    public class InstallBasicServerSettings : ComponentInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstallBasicServerSettings"/> class.
        /// </summary>
        public InstallBasicServerSettings()
        {
            // Default port for GetServerAsHttps, set in both constructors so components loaded
            // from a ComponentInfo also get it.
            this.Port = 443;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallBasicServerSettings"/> class.
        /// </summary>
        /// <param name="component">Input component.</param>
        protected InstallBasicServerSettings(ComponentInfo component)
            : base(component)
        {
            this.Port = 443;
        }

        /// <summary>
        /// Gets or sets the server name (e.g, RaldaVik Server etc).
        /// </summary>
        /// <value>The name of the server.</value>
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the name of the service user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password of the service user.
        /// </summary>
        /// <value>The password of user.</value>
        [JsonIgnore]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the server port.
        /// </summary>
        /// <value>The server port.</value>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the name of the Service.
        /// </summary>
        /// <value>The name of the RaldaVik Service</value>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets the address of the server as Https.
        /// </summary>
        /// <value>The path to the server.</value>
        public string GetServerAsHttps
        {
            get
            {
                UriBuilder uriToServer = new UriBuilder("https", this.Server, this.Port);
                return uriToServer.ToString();
            }
        }

        /// <summary>
        /// Changes the condition of the selected component in the registry.
        /// </summary>
        /// <param name="state">The component upgrade status.</param>
        /// <returns>True if successful.</returns>
        public override bool ChangeCondition(ComponentCondition state)
        {
            base.ChangeCondition(state);

            // Ok is stored by removing the value, so an absent ComponentCondition value means Ok;
            // other states are written as their enum names.
            if (state == ComponentCondition.Ok)
            {
                return CommonUtilityHelper.RemoveLocalRegistryValue(this.RegistryKey, "ComponentCondition");
            }
            else
            {
                return CommonUtilityHelper.SetLocalRegistryValue(this.RegistryKey, "ComponentCondition", RegistryValueKind.String, state.ToString());
            }
        }
    }
}
