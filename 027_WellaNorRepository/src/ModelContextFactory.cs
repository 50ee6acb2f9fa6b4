using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.Services.Client;
using System.Net;
using System.Text;
using EvteTo.Cafe;

namespace WellaNor.Repository
{
    /// <summary>
    /// Creates the client contexts of the repository models. The repository root comes from the
    /// appSettings entry "repositoryAddress" (e.g. https://host/repository/) unless one is given, and
    /// the credentials from the "repositoryClientCredentials" section written by Repo-SetCredentials,
    /// else those of the running account. With the appSetting EnableSSOAuthentication set to true,
    /// every request is also signed for the SSO solution user.
    /// </summary>
    public static class ModelContextFactory
    {
        public const string RepositoryAddressAppSetting = "repositoryAddress";

        private const string CredentialsSectionName = "repositoryClientCredentials";
        private static readonly object ssoLock = new object();

        public static T CreateModelContext<T>() where T : DataServiceContext
        {
            return CreateModelContext<T>(GetModelDataUri(typeof(T).Name, null));
        }

        public static T CreateModelContext<T>(Uri modelDataUri) where T : DataServiceContext
        {
            var context = (T)Activator.CreateInstance(typeof(T), modelDataUri);
            context.Credentials = GetCredentials();

            bool enableSso;
            if (bool.TryParse(ConfigurationManager.AppSettings[AppSettingsConstants.EnableSSOAuthenticationAppSetting], out enableSso) && enableSso)
            {
                lock (ssoLock)
                {
                    if (!SignRepositoryRequestMessageHandler.IsInitialized())
                    {
                        SSOCafeClientFactory.Initialize();
                        SignRepositoryRequestMessageHandler.ComponentRegistryClientFactory = (ComponentRegistryClientFactory)SSOCafeClientFactory.Instance.ClientFactory;
                    }
                }
                context.SendingRequest += SignRepositoryRequestMessageHandler.OnSendingRequest2AddSSOAuthenticationHeader;
            }

            return context;
        }

        /// <summary>
        /// Creates a context whose requests act for the given user (header "Identity", the name in
        /// base64) with the given tasks (header "Tasks", comma separated); the service honours them
        /// for callers allowed to impersonate.
        /// </summary>
        public static T CreateModelContext<T>(string userName, params string[] tasks) where T : DataServiceContext
        {
            var context = CreateModelContext<T>();
            var identity = Convert.ToBase64String(Encoding.UTF8.GetBytes(userName));
            var taskList = tasks == null ? string.Empty : string.Join(",", tasks);
            context.SendingRequest += (sender, e) =>
            {
                e.RequestHeaders["Identity"] = identity;
                if (taskList.Length > 0)
                {
                    e.RequestHeaders["Tasks"] = taskList;
                }
            };
            return context;
        }

        /// <summary>
        /// Creates a context that acts, with the given tasks, for the user of the web request.
        /// </summary>
        public static T GetServiceContext<T>(this System.Web.HttpContext httpContext, params string[] tasks) where T : DataServiceContext
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            var user = httpContext.User;
            return CreateModelContext<T>(user == null ? string.Empty : user.Identity.Name, tasks);
        }

        /// <summary>
        /// The data service address of a model under a repository root: root + "Data/" + model + ".svc".
        /// A context class name stands for its model ("ManagementModelEntities" for ManagementModel,
        /// "SecurityModelContext" for SecurityModel, "RepositoryModelEntities" for MetaModel). A null
        /// or empty root takes the configured repository address.
        /// </summary>
        public static Uri GetModelDataUri(string modelName, string repositoryAddress)
        {
            if (string.IsNullOrEmpty(repositoryAddress))
            {
                repositoryAddress = ConfigurationManager.AppSettings[RepositoryAddressAppSetting];
                if (string.IsNullOrEmpty(repositoryAddress))
                {
                    throw new ConfigurationErrorsException("AppSettings missing required setting: " + RepositoryAddressAppSetting);
                }
            }

            foreach (var suffix in new[] { "Entities", "Context" })
            {
                if (modelName.EndsWith(suffix, StringComparison.Ordinal) && modelName.Length > suffix.Length)
                {
                    modelName = modelName.Substring(0, modelName.Length - suffix.Length);
                }
            }
            if (modelName == "RepositoryModel")
            {
                modelName = "MetaModel";
            }

            return new Uri(new Uri(repositoryAddress.EndsWith("/", StringComparison.Ordinal) ? repositoryAddress : repositoryAddress + "/"), "Data/" + modelName + ".svc");
        }

        private static ICredentials GetCredentials()
        {
            var section = ConfigurationManager.GetSection(CredentialsSectionName);
            var settings = section as NameValueCollection;
            if (settings == null && section is AppSettingsSection)
            {
                settings = new NameValueCollection();
                foreach (KeyValueConfigurationElement element in ((AppSettingsSection)section).Settings)
                {
                    settings[element.Key] = element.Value;
                }
            }

            if (settings != null && !string.IsNullOrEmpty(settings["repositoryClientUserName"]))
            {
                return new NetworkCredential(settings["repositoryClientUserName"], settings["repositoryClientPassword"], settings["repositoryClientDomain"]);
            }

            return CredentialCache.DefaultCredentials;
        }
    }
}
