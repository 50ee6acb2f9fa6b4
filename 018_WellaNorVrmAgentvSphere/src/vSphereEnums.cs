namespace WellaNor.Vrm.Agent.vSphere
{
	/// <summary>
	/// Host selection policy
	/// </summary>
	public enum VSphereHostSelectionPolicy
	{
		/// <summary>
		/// Match exactly
		/// </summary>
		EXACT_MATCH,
		/// <summary>
		/// Closest match
		/// </summary>
		BEST_MATCH
	}

	/// <summary>
	/// EvteTo network adapter type
	/// </summary>
	internal enum EvteToNetworkAdapterType
	{
		/// <summary>
		/// E1000
		/// </summary>
		E1000,
		/// <summary>
		/// Flexible
		/// </summary>
		Flexible,
		/// <summary>
		/// Vlance
		/// </summary>
		Vlance,
		/// <summary>
		/// VMXNET
		/// </summary>
		VMXNET,
		/// <summary>
		/// VMXNET2
		/// </summary>
		VMXNET2,
		/// <summary>
		/// VMXNET3
		/// </summary>
		VMXNET3,
	};

	/// <summary>
	/// VirtualDisk adapter type
	/// </summary>
	internal enum VirtualDiskAdapterType
	{
		/// <summary>
		/// BusLogic
		/// </summary>
		busLogic,
		/// <summary>
		/// LsiLogic
		/// </summary>
		lsiLogic,
		/// <summary>
		/// LsiLogicSAS
		/// </summary>
		lsiLogicSas,
		/// <summary>
		/// Pv scsi (Paravirtual SCSI)
		/// </summary>
		pvscsi,
		/// <summary>
		/// None
		/// </summary>
		none
	};

	/// <summary>
	/// VirtualDisk type
	/// </summary>
	internal enum VirtualDiskMode
	{
		/// <summary>
		/// append
		/// </summary>
		append,
		/// <summary>
		/// independent_nonpersistent
		/// </summary>
		independent_nonpersistent,
		/// <summary>
		/// independent_persistent
		/// </summary>
		independent_persistent,
		/// <summary>
		/// nonpersistent
		/// </summary>
		nonpersistent,
		/// <summary>
		/// persistent
		/// </summary>
		persistent,
		/// <summary>
		/// undoable
		/// </summary>
		undoable
	};

	/// <summary>
	/// Represents the valid types of security buffers
	/// </summary>
	public enum SecBufferType
	{
		/// <summary>
		/// Version of the buffer structure.
		/// </summary>
		SECBUFFER_VERSION = 0,
		/// <summary>
		/// Indication that the buffer is empty.
		/// </summary>
		SECBUFFER_EMPTY = 0,
		/// <summary>
		/// Indication that this buffer contains data.
		/// </summary>
		SECBUFFER_DATA = 1,
		/// <summary>
		/// An example of a security token is a Kerberos ticket. 
		/// Indicates that this buffer contains a security token.
		/// </summary>
		SECBUFFER_TOKEN = 2,
	}

	/// <summary>
	/// Security handle.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public struct SecHandle
	{
		/// <summary>
		/// Opaque handle fields in native order. The sequential layout keeps the struct matching
		/// the native structure when marshalled.
		/// </summary>
		private System.IntPtr dwLower;
		private System.IntPtr dwUpper;
	}

	/// <summary>
	/// Sizes of the structures used by a security package.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public struct SecPkgContext_Sizes
	{
		/// <summary>
		/// Maximum token size
		/// </summary>
		public uint cbMaxToken;
		/// <summary>
		/// Maximum signature size
		/// </summary>
		public uint cbMaxSignature;
		/// <summary>
		/// Block size
		/// </summary>
		public uint cbBlockSize;
		/// <summary>
		/// Security trailer size
		/// </summary>
		public uint cbSecurityTrailer;
	}

	/// <summary>
	/// VirtualScsiSharing Constant
	/// </summary>
	internal enum VirtualScsiSharing
	{
		/// <summary>
		/// No Sharing
		/// </summary>
		noSharing,
		/// <summary>
		/// Physical Sharing
		/// </summary>
		PhysicalSharing,
		/// <summary>
		/// Virtual Sharing
		/// </summary>
		VirtualSharing
	};
}
