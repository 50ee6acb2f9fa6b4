namespace WellaNor.Cdk.Tooling
{
	using System.Collections.ObjectModel;
	using System.Linq;

	/// <summary>
	/// The core items the product installs into the repository itself. The tool refuses to
	/// uninstall, export, schedule or attach events to them; protected workflows also cannot be
	/// updated or rolled back, while the unprotected ones (the machine life-cycle stubs and menu
	/// workflows that installations customise) may be edited and sent back from the designer.
	/// </summary>
	public static class PreInstalled
	{
		/// <summary>Assembly files the installers put into the repository (044's profile model); 002's activities
		/// assembly is not among them, as its installer uninstalls the older copy through this tool to upgrade it.</summary>
		public static readonly ReadOnlyCollection<string> Assemblies = new ReadOnlyCollection<string>(new[]
		{
			"WellaNor.ProfileModel.dll",
			"WellaNor.ProfileModel.Client.dll"
		});

		/// <summary>The repository's own models and the product models installed with it.</summary>
		public static readonly ReadOnlyCollection<string> Models = new ReadOnlyCollection<string>(new[]
		{
			"MetaModel",
			"SecurityModel",
			"CoreModel",
			"ManagementModel",
			"ProfileModel"
		});

		/// <summary>Core workflows that only the product itself may change.</summary>
		public static readonly ReadOnlyCollection<string> ProtectedWorkflows = new ReadOnlyCollection<string>(new[]
		{
			"VMPSMasterWorkflow32"
		});

		/// <summary>Core workflows an installation may customise.</summary>
		public static readonly ReadOnlyCollection<string> UnprotectedWorkflows = new ReadOnlyCollection<string>(new[]
		{
			"WFMachineMenu1",
			"WFMachineMenu2",
			"WFMachineMenu3",
			"WFMachineMenu4",
			"WFStubBuildingMachine",
			"WFStubMachineDisposing",
			"WFStubMachineExpired",
			"WFStubMachineProvisioned",
			"WFStubMachineRegistered",
			"WFStubUnprovisionMachine"
		});

		/// <summary>Every core workflow, protected or not.</summary>
		public static readonly ReadOnlyCollection<string> AllWorkflows = new ReadOnlyCollection<string>(ProtectedWorkflows.Concat(UnprotectedWorkflows).ToList());
	}
}
