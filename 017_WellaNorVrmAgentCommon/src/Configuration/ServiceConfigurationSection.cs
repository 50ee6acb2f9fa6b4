using System;
using System.Configuration;
namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// Extension of core section
    /// </summary>
    public class ServiceConfigurationSection : ConfigurationSection
    {
        #region constructor
        /// <summary>
        /// This is the fallback queue size used when activeQueueSize is 0 or left unset.
        /// </summary>
        private int qSize=10;
        /// <summary>
        /// Service Configuration section.
        /// </summary>
        public ServiceConfigurationSection()
        {
        }
        #endregion

        #region Credentials2
        /// <summary>
        /// User name
        /// </summary>
        [ConfigurationProperty("user", IsRequired = false)]
        public string User
        {
            get
            {
                return base["user"].ToString();
            }
        }

        /// <summary>
        /// password file. 
        /// </summary>
        [ConfigurationProperty("passwordfile", IsRequired = false)]
        public string Passwordfile
        {
            get
            {
                return base["passwordfile"].ToString();
            }
        }

        /// <summary>
        /// Key file
        /// </summary>
        [ConfigurationProperty("keyfile", IsRequired = false)]
        public string Keyfile
        {
            get
            {
                return base["keyfile"].ToString();
            }
        }
        #endregion

        #region Settings
        /// <summary>
        /// State Timer interval
        /// </summary>
        [ConfigurationProperty("stateTimerInterval", IsRequired = true)]
        public TimeSpan StateTimerInterval
        {
            get
            {
                // TimeSpan.Parse expects the form "d.hh:mm:ss", so "00:00:30" is 30 seconds. A
                // malformed value throws FormatException on every read.
                return TimeSpan.Parse(base["stateTimerInterval"].ToString());
            }
        }

        /// <summary>
        /// Whether execute state or not
        /// </summary>
        [ConfigurationProperty("executeState", IsRequired = true)]
        public bool ExecuteState
        {
            get
            {
                // bool.Parse accepts only "true" or "false" in any case. Anything else throws
                // FormatException on read.
                return bool.Parse(base["executeState"].ToString());
            }
        }

        /// <summary>
        /// Whether execute ping or not
        /// </summary>
        [ConfigurationProperty("executePing", IsRequired = true)]
        public bool ExecutePing
        {
            get
            {
                return bool.Parse(base["executePing"].ToString());
            }
        }

        /// <summary>
        /// Whether execute work item retrieval or not
        /// </summary>
        [ConfigurationProperty("executeWorkitemRetrieval", IsRequired = true)]
        public bool ExecuteWorkitemRetrieval
        {
            get
            {
                return bool.Parse(base["executeWorkitemRetrieval"].ToString());
            }
        }

        /// <summary>
        /// Controls weather the agent should start any tasks or not.
        /// </summary>
        [ConfigurationProperty("executeTaskRetrieval", IsRequired = false, DefaultValue = true)]
        public bool ExecuteTaskRetrieval {
            get
            {
                // Unlike the required flags above, this one is optional and defaults to true, so
                // task retrieval runs unless it is set to false.
                return (bool)base["executeTaskRetrieval"];
            }
        }
        
        /// <summary>
        /// Workitem timer interval
        /// </summary>
        [ConfigurationProperty("workitemTimerInterval", IsRequired = true)]
        public TimeSpan WorkItemTimerInterval
        {
            get
            {
                return TimeSpan.Parse(base["workitemTimerInterval"].ToString());
            }
        }

        /// <summary>
        /// Ping timer interval
        /// </summary>
        [ConfigurationProperty("pingTimerInterval", IsRequired = true)]
        public TimeSpan PingTimerInterval
        {
            get
            {
                return TimeSpan.Parse(base["pingTimerInterval"].ToString());
            }
        }

        /// <summary>
        /// Name of the agent
        /// </summary>
        [ConfigurationProperty("agentName", IsRequired = true)]
        public string AgentName
        {
            get
            {
                return (string)base["agentName"];
            }
        }


        /// <summary>
        /// Boolean value stating whether the agent is in guest or not
        /// </summary>
        [ConfigurationProperty("isGuestAgent", IsRequired = false, DefaultValue = false)]
        public bool IsGuestAgent
        {
            get
            {
                // This defaults to false when the attribute is absent.
                return (bool)base["isGuestAgent"];
            }
        }

        /// <summary>
        /// Gets the size of the queue being used to keep track of active work items.
        /// </summary>
        /// <value>
        /// The size of the active queue.
        /// </value>
        [ConfigurationProperty("activeQueueSize", IsRequired = false)]
        public int ActiveQueueSize
        {
            get
            {
                // Zero, which is also the int value of an unset attribute, maps to 10, so the
                // queue size is never 0.
                if ((int)base["activeQueueSize"] == 0)
                    return qSize;

                return (int)base["activeQueueSize"];
            }
        }

        /// <summary>
        /// Gets the time limit for the WIM customize VM operation.
        /// </summary>
        /// <value>The CUSTOMIZE VM timeout.</value>
        [ConfigurationProperty("customizevmTimeout", IsRequired = false)]
        public TimeSpan CustomizeVMTimeout
        {
            get
            {
                return TimeSpan.Parse(base["customizevmTimeout"].ToString());
            }
        }

        /// <summary>
        /// Gets the time limit for the VIX or VDI CloneVM operation
        /// </summary>
        /// <value>The CloneVM timeout.</value>
        [ConfigurationProperty("clonevmTimeout", IsRequired = false, DefaultValue = "02:00:00")]
        public TimeSpan CloneVMTimeout 
        {
            get {
                // The default "02:00:00" is two hours.
                return TimeSpan.Parse(base["clonevmTimeout"].ToString());
            }
        }

        /// <summary>
        /// Gets the time limit for the retrieval of the CreateVM file.
        /// </summary>
        /// <value>The CreateVm file retrieval timeout.</value>
        [ConfigurationProperty("createvmTimeout", IsRequired = false, DefaultValue = "02:00:00")]
        public TimeSpan CreateVMTimeout 
        {
            get 
            {
              // The default "02:00:00" is two hours.
              return TimeSpan.Parse(base["createvmTimeout"].ToString());
            }

        } 

        /// <summary>
        /// Gets the number of Max Threads an Agent can run.
        /// </summary>
        /// <value>The workitemThreadCount.</value>
        [ConfigurationProperty("workitemThreadCount", IsRequired = true)]
        public int WorkitemThreadCount
        {
            get
            {
                // Nothing here checks the range, so zero or negative counts pass through to
                // callers.
                return (int) base["workitemThreadCount"];
            }

        }
        
        /// <summary>
        /// Gets the total number of workitems retrieved during each retrieval call
        /// </summary>
        /// <value>The workitemRetrievalCount.</value>
        [ConfigurationProperty("workitemRetrievalCount", IsRequired = true)]
        public int WorkitemRetrievalCount
        {
            get
            {
                // Nothing here checks the range, so zero or negative counts pass through to
                // callers.
                return (int)base["workitemRetrievalCount"];
            }
        }

        /// <summary>
        /// VRMUrl.
        /// </summary>
        /// <value>The VRMUrl.</value>
        [ConfigurationProperty("vrmUrl", IsRequired = true)]
        public string VRMUrl
        {
            get
            {
                return (string)base["vrmUrl"];
            }
        }

        /// <summary>
        /// Gets the Location of the Work Item Cache File.
        /// </summary>
        /// <value>The WorkItemCacheFile.</value>
        [ConfigurationProperty("WorkItemCacheFile", IsRequired = true)]
        public string WorkItemCacheFile
        {
            get
            {
                return (string)base["WorkItemCacheFile"];
            }
        }

        /// <summary>
        /// Allow TLS/SSL without requiring a trusted certificate to be installed.
        /// </summary>
        /// <value><c>true</c> if this instance is trust all certificates ; otherwise, <c>false</c>.</value>
        [ConfigurationProperty("trustAllCertificates", IsRequired = false, DefaultValue = false)]
        public bool TrustAllCertificates
        {
            get
            {
                // When true, TLS connections proceed without a trusted certificate. The default is
                // false.
                return (bool)base["trustAllCertificates"];
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether [collect machine endpoint].
        /// </summary>
        /// <value><c>true</c> if [collect machine endpoint]; otherwise, <c>false</c>.</value>
        [ConfigurationProperty("collectMachineEndpoint", IsRequired = false, DefaultValue = true)]
        public bool CollectMachineEndpoint
        {
            get
            {
                // This defaults to true.
                return (bool)base["collectMachineEndpoint"];
            }
        }

        /// <summary>
        /// Gets the network failure retry time interval.
        /// </summary>
        /// <value>
        /// The network failure retry time interval.
        /// </value>
        [ConfigurationProperty("networkFailureRetryTimeInterval", IsRequired = false, DefaultValue ="00:00:01")]
        public TimeSpan NetworkFailureRetryTimeInterval
        {
            get
            {
                // The default "00:00:01" waits one second between retries.
                return TimeSpan.Parse(base["networkFailureRetryTimeInterval"].ToString());
            }
        }

        /// <summary>
        /// Gets the network failure retry count.
        /// </summary>
        /// <value>
        /// The network failure retry count.
        /// </value>
        [ConfigurationProperty("networkFailureRetryCount", IsRequired = false, DefaultValue = 3)]
        public int NetworkFailureRetryCount
        {
            get
            {
                // This defaults to 3 retries. The value is re-parsed as an int on each read.
                return int.Parse(base["networkFailureRetryCount"].ToString());
            }
        }

        /// <summary>
        /// The default is 1024*1024*10 = 10,485,760 bytes, which is 10 MiB.
        /// </summary>
        [ConfigurationProperty("ovfUploadBufferSizeBytes", IsRequired = false, DefaultValue = 1024*1024*10)]
        public int OvfUploadBufferSizeBytes
        {
            get
            {
                return int.Parse(base["ovfUploadBufferSizeBytes"].ToString());
            }
        }

        /// <summary>
        /// The default is 1000*60*60*8 = 28,800,000 ms, which is 8 hours. That is well inside the
        /// int range of 2,147,483,647.
        /// </summary>
        [ConfigurationProperty("ovfGetResponseTimeoutMillis", IsRequired = false, DefaultValue = 1000*60*60*8)]
        public int OvfGetResponseTimeoutMillis
        {
            get
            {
                return int.Parse(base["ovfGetResponseTimeoutMillis"].ToString());
            }
        }

        /// <summary>
        /// The default is 8 hours (28,800,000 ms), the same as the GET timeout.
        /// </summary>
        [ConfigurationProperty("ovfPostResponseTimeoutMillis", IsRequired = false, DefaultValue = 1000*60*60*8)]
        public int OvfPostResponseTimeoutMillis
        {
            get
            {
                return int.Parse(base["ovfPostResponseTimeoutMillis"].ToString());
            }
        }

        /// <summary>
        /// This defaults to 5 attempts.
        /// </summary>
        [ConfigurationProperty("ovfUploadVmdkRetries", IsRequired = false, DefaultValue = 5)]
        public int OvfUploadVmdkRetries
        {
            get
            {
                return int.Parse(base["ovfUploadVmdkRetries"].ToString());
            }
        }

        /// <summary>
        /// The default "00:00:05" waits 5 seconds between retries.
        /// </summary>
        [ConfigurationProperty("provisioningSDRSFailureRetryTimeInterval", IsRequired = false, DefaultValue = "00:00:05")]
        public TimeSpan ProvisioningSDRSFailureRetryTimeInterval
        {
            get
            {
                return TimeSpan.Parse(base["provisioningSDRSFailureRetryTimeInterval"].ToString());
            }
        }

        /// <summary>
        /// This defaults to 5 retries. Together with the 5-second interval, that is about 25
        /// seconds of retrying.
        /// </summary>
        [ConfigurationProperty("provisioningSDRSFailureRetryCount", IsRequired = false, DefaultValue = 5)]
        public int ProvisioningSDRSFailureRetryCount
        {
            get
            {
                return int.Parse(base["provisioningSDRSFailureRetryCount"].ToString());
            }
        }

        #endregion
    }
}
