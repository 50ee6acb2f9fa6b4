/*
 * Describes a storage service: its name, FlexClone and deduplication checks, file cloning,
 * resolving an NFS mount point to a physical path, offset-based read and write, logging, and
 * log-on and log-off.
 */
using System;

namespace WellaNor.Vrm.Agent.vSphere.NetApp
{
	internal interface INetAppService
	{
		string Name { get; }
		bool IsFlexCloneEnabled();
		bool IsDeduplicationEnabled();
		void CloneFile(string source, string target);
		string ResolveNfsMountPointToPhysicalPath(string nfsMountPoint);
		void Log(params String[] strings);
		string Read(string path, int offset, int count);
		void Write(string path, string data, int offset);
		void LogOn();
		void LogOff();
	}
}
