#if !REFERERENCE_STC_NO_COMPILE
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using EvteTo.Cafe.GenericRestClient;

namespace EvteTo.Cafe.ManagementEndpointTypes
{
    [JsonObject]
    public class EnvironmentInfo
    {
        [JsonProperty(PropertyName = "time")]
        public static string CurrentTime
        {
            get { return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        }

        [JsonProperty(PropertyName = "timeZone")]
        public static string TimeZone
        {
            get
            {
                TimeZoneInfo machineTimezone = TimeZoneInfo.Local;
                return machineTimezone.IsDaylightSavingTime(DateTime.Now)
                    ? machineTimezone.DaylightName
                    : machineTimezone.StandardName;
            }
        }

        public EnvironmentInfo(
            string version,
            IList<ComponentInfo> components,
            MemoryInfo memory,
            ProcessorInfo processor,
            IList<DriveInfo> drives,
            IList<LatencyInfo> latency,
            string hostName,
            long managementAgentPollingInterval)
        {
            this.Version = version;
            this.Components = components;
            this.Memory = memory;
            this.Processor = processor;
            this.Drives = drives;
            this.Latency = latency;
            this.HostName = hostName;
            this.ManagementAgentPollingInterval = managementAgentPollingInterval;
        }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; private set; }

        [JsonProperty(PropertyName = "components")]
        public IList<ComponentInfo> Components { get; private set; }

        [JsonProperty(PropertyName = "memory")]
        public MemoryInfo Memory { get; private set; }

        [JsonProperty(PropertyName = "processor")]
        public ProcessorInfo Processor { get; private set; }

        [JsonProperty(PropertyName = "drives")]
        public IList<DriveInfo> Drives { get; private set; }

        [JsonProperty(PropertyName = "latency")]
        public IList<LatencyInfo> Latency { get; private set; }

        [JsonProperty(PropertyName = "hostName")]
        public string HostName { get; private set; }

        [JsonProperty(PropertyName = "managementAgentPollingInterval")]
        public long ManagementAgentPollingInterval { get; private set; }
    }

    [JsonObject]
    public class PingResult
    {
        [JsonProperty(PropertyName = "pollingInterval")]
        public long PollingInterval { get; set; }
    }

    [JsonObject]
    public class ComponentInfo
    {
        public ComponentInfo()
        {
            this.Metrics = new ComponentMetrics();
            this.Certificate = new CertificateInfo();
        }

        [JsonProperty(PropertyName = "type")]
        public string ComponentType { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "condition", NullValueHandling = NullValueHandling.Ignore)]
        public string Condition { get; set; }

        [JsonProperty(PropertyName = "installationDrive")]
        public string InstallationDrive { get; set; }

        [JsonProperty(PropertyName = "certificate", NullValueHandling = NullValueHandling.Ignore)]
        public CertificateInfo Certificate { get; set; }

        [JsonProperty(PropertyName = "metrics")]
        public ComponentMetrics Metrics { get; private set; }
    }

    [JsonObject]
    public class ComponentMetrics
    {
        [JsonProperty(PropertyName = "cpuPercentage")]
        public double CpuPercentage { get; set; }

        [JsonProperty(PropertyName = "memory")]
        public long Memory { get; set; }
    }

    [JsonObject]
    public class CertificateInfo
    {
        [JsonProperty(PropertyName = "port", NullValueHandling = NullValueHandling.Ignore)]
        public string Port { get; set; }

        [JsonProperty(PropertyName = "thumbprint", NullValueHandling = NullValueHandling.Ignore)]
        public string Thumbprint { get; set; }

        [JsonProperty(PropertyName = "expirationDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ExpirationDate { get; set; }
    }

    [JsonObject]
    public class MemoryInfo
    {
        [JsonProperty(PropertyName = "total")]
        public long Total { get; set; }

        [JsonProperty(PropertyName = "free")]
        public long Free { get; set; }
    }

    [JsonObject]
    public class ProcessorInfo
    {
        [JsonProperty(PropertyName = "cpuPercentage")]
        public long CpuPercentage { get; set; }
    }

    [JsonObject]
    public class DriveInfo
    {
        public DriveInfo(string name)
        {
            this.Name = name;
            // Mono gives no system directory (an empty string, which GetPathRoot rejects): no drive is the system drive there.
            if (!string.IsNullOrEmpty(Environment.SystemDirectory) && Path.GetPathRoot(Environment.SystemDirectory).Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                this.SystemDrive = true;
            }
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; private set; }

        [JsonProperty(PropertyName = "systemDrive", NullValueHandling = NullValueHandling.Ignore)]
        public bool? SystemDrive { get; private set; }

        [JsonProperty(PropertyName = "size")]
        public long Size { get; set; }

        [JsonProperty(PropertyName = "freeSpace")]
        public long FreeSpace { get; set; }
    }

    [JsonObject]
    public class LatencyInfo
    {
        [JsonProperty(PropertyName = "type")]
        public string ComponentType { get; set; }

        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "ping")]
        public long Ping { get; set; }
    }
}
#endif
