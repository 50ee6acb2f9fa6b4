using System;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating an <see cref="Agent"/>.
	/// </summary>
	public class AgentInputModel : ValidatableObject<AgentInputModel>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AgentInputModel"/> class.
		/// </summary>
		public AgentInputModel()
		{
		}
	}

	/// <summary>
	/// Provides a model object for view and display scenarios for an <see cref="Agent"/>.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class AgentViewModel : AgentInputModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AgentViewModel"/> class.
		/// </summary>
        public AgentViewModel()
        {
            // A new view model gets a fresh identifier so it is distinct before it is saved.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AgentViewModel"/> class.
        /// </summary>
        /// <param name="agent">The data source from which the model will be initialized.</param>
        internal AgentViewModel(Agent agent)
        {
            Id = agent.AgentID;
            Name = agent.AgentName;
            HostName = agent.AgentHostName;
            Version = agent.AgentVersion;
            // Missing counts and liveness flags become 0 and false, so the view cannot tell an
            // unknown value from a real zero or a dead agent.
            WorkItemsProcessedCount = agent.WorkItemsProcessed.GetValueOrDefault();
            IsAlive = agent.AgentAlive.GetValueOrDefault();
            // LastAccessed stays nullable, so an agent never contacted shows no time rather than a
            // default date.
            LastAccessed = agent.LastAccessed;
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the host name.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the service version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the number of work items the service has processed.
        /// </summary>
        public long WorkItemsProcessedCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the service is alive.
        /// </summary>
        public bool IsAlive { get; set; }

        /// <summary>
        /// Gets or sets the time of last contact with the service.
        /// </summary>
        public DateTime? LastAccessed { get; set; }
	}
}
