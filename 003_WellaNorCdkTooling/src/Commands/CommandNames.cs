namespace WellaNor.Cdk.Tooling.Commands {
	/// <summary>
	/// The names of main Cdk Shell commands
	/// </summary>
	/// <remarks>Should not be changed.</remarks>
	public static class CommandNames {
		/// <summary>
		/// "DEM-Add-Skills"
		/// </summary>
		public const string DEMAddSkills = "DEM-Add-Skills";

		/// <summary>
		/// <para>The 'DEM-List' command</para>
		/// </summary>
		public const string DEMList = "DEM-List";

		/// <summary>
		/// <para>The 'DEM-Remove-Skills' command</para>
		/// </summary>
		public const string DEMRemoveSkills = "DEM-Remove-Skills";

		/// <summary>
		/// <para>The 'Assembly-Install' command</para>
		/// <para>Adds a skill to the model.</para>
		/// </summary>
		public const string AssemblyInstall = "Assembly-Install";

		/// <summary>
		/// <para>The 'Assembly-List' command</para>
		/// </summary>
		public const string AssemblyList = "Assembly-List";

		/// <summary>
		/// <para>The 'Assembly-Uninstall' command</para>
		/// </summary>
		public const string AssemblyUninstall = "Assembly-Uninstall";

		/// <summary>
		/// <para>The 'Client-Generate' command</para>
		/// </summary>
		public const string ClientGenerate = "Client-Generate";

		/// <summary>
		/// <para>The 'Events-Install' command</para>
		/// <para>Adds skills to the model with skills, events and event handlers.</para>
		/// </summary>
		public const string EventsInstall = "Events-Install";

		/// <summary>
		/// <para>The 'Events-List' command</para>
		/// <para>Lists events with event handlers in the model</para>
		/// </summary>
		public const string EventsList = "Events-List";

		/// <summary>
		/// <para>The 'Events-Uninstall' command</para>
		/// <para>Removes schedules, events, and event handlers added to the model</para>
		/// </summary>
		public const string EventsUninstall = "Events-Uninstall";

		/// <summary>
		/// <para>The 'File-Export' command</para>
		/// <para>Copies a file from the repository to the local file system.</para>
		/// </summary>
		public const string FileExport = "File-Export";

		/// <summary>
		/// <para>The 'File-Import' command</para>
		/// <para>Copies a file from the local file system to the repository.</para>
		/// </summary>
		public const string FileImport = "File-Import";

		/// <summary>
		/// <para>The 'File-List' command</para>
		/// <para>Displays a list of files that are stored in the specified repository.</para>
		/// </summary>
		public const string FileList = "File-List";

		/// <summary>
		/// <para>The 'File-Remove-All' command</para>
		/// <para>Removes all revisions of the specified file.</para>
		/// </summary>
		public const string FileRemoveAll = "File-Remove-All";

		/// <summary>
		/// <para>The 'File-Remove-Revision' command</para>
		/// <para>Removes a revision of a file (or removes all revisions).</para>
		/// </summary>
		public const string FileRemoveRevision = "File-Remove-Rev";

		/// <summary>
		/// <para>The 'File-Rollback' command</para>
		/// </summary>
		public const string FileRollback = "File-Rollback";

		/// <summary>
		/// <para>The 'File-Update' command</para>
		/// <para>Updates the latest revision of a file in a repository.</para>
		/// </summary>
		public const string FileUpdate = "File-Update";


        /// <summary>
        /// <para>The 'ModelConfig-Export' command</para>
        /// <para>Copies a Model Config file from the repository to the local file system.</para>
        /// </summary>
        public const string ModelConfigExport = "Model-Config-Export";

        /// <summary>
        /// <para>The 'ModelConfigImport' command</para>
        /// <para>Copies a Model Config file from the local file system to the repository.</para>
        /// </summary>
        public const string ModelConfigImport = "Model-Config-Import";

		/// <summary>
		/// <para>The 'Model-Install' command</para>
		/// </summary>
		public const string ModelInstall = "Model-Install";

		/// <summary>
		/// <para>The 'Model-List' command</para>
		/// </summary>
		public const string ModelList = "Model-List";

		/// <summary>
		/// <para>The 'Model-Uninstall' command</para>
		/// </summary>
		public const string ModelUninstall = "Model-Uninstall";

		/// <summary>
		/// <para>The 'Operation-Create' command</para>
		/// <para>Creates a new Model Operation Function in the repository.</para>
		/// </summary>
		public const string OperationCreate = "Operation-Create";

		/// <summary>
		/// <para>The 'Operation-Delete' command</para>
		/// <para>Deletes an existing Model Operation Function in the repository.</para>
		/// </summary>
		public const string OperationDelete = "Operation-Delete";

		/// <summary>
		/// <para>The 'Operation-List' command</para>
		/// </summary>
		public const string OperationList = "Operation-List";

		/// <summary>
		/// <para>The 'Package-Export' command</para>
		/// </summary>
		public const string PackageExport = "Package-Export";

		/// <summary>
		/// <para>The 'Package-Import' command</para>
		/// </summary>
		public const string PackageImport = "Package-Import";

		/// <summary>
		/// <para>The 'Schedule-Install' command</para>
		/// <para>Create or update a schedule in the repository and on the server.</para>
		/// </summary>
		public const string ScheduleInstall = "Schedule-Install";

		/// <summary>
		/// <para>The 'Schedule-List' command</para>
		/// <para>Display a list of schedules that are stored in the specified repository.</para>
		/// </summary>
		public const string ScheduleList = "Schedule-List";

		/// <summary>
		/// <para>The 'Schedule-Uninstall' command</para>
		/// <para>Remove a schedule on the server and optionally, from the repository.</para>
		/// </summary>
		public const string ScheduleUninstall = "Schedule-Uninstall";

		/// <summary>
		/// <para>The 'Skill-Install' command</para>
		/// <para>Adds a skill to the model.</para>
		/// </summary>
		public const string SkillInstall = "Skill-Install";

		/// <summary>
		/// <para>The 'Skill-List' command</para>
		/// </summary>
		public const string SkillList = "Skill-List";

		/// <summary>
		/// <para>The 'Skill-Uninstall' command</para>
		/// </summary>
		public const string SkillUninstall = "Skill-Uninstall";

		/// <summary>
		/// <para>The 'Workflow-Add-Skills' command</para>
		/// </summary>
		public const string WorkflowAddSkills = "Workflow-Add-Skills";

		/// <summary>
		/// <para>The 'Workflow-Install' command</para>
		/// <para>trigger installation of new activities, based on marker.</para>
		/// </summary>
		public const string WorkflowInstall = "Workflow-Install";

		/// <summary>
		/// <para>The 'Workflow-List' command</para>
		/// </summary>
		public const string WorkflowList = "Workflow-List";

		/// <summary>
		/// <para>The 'Workflow-Remove-Skills' command</para>
		/// </summary>
		public const string WorkflowRemoveSkills = "Workflow-Remove-Skills";

		/// <summary>
		/// <para>The 'Workflow-Rollback' command</para>
		/// </summary>
		public const string WorkflowRollback = "Workflow-Rollback";

		/// <summary>
		/// <para>The 'Workflow-Uninstall' command</para>
		/// </summary>
		public const string WorkflowUninstall = "Workflow-Uninstall";

		/// <summary>
		/// <para>The 'Workflow-Update' command</para>
		/// </summary>
		public const string WorkflowUpdate = "Workflow-Update";
	}
}
