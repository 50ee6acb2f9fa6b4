namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
#pragma warning restore 1591

    /// <summary>
    /// Model for rejecting reclamation requests.
    /// </summary>
    public class RejectReclamationRequestModel
    {
        /// <summary>
        /// Gets the possible reasons for rejecting a request.
        /// </summary>
        public static IEnumerable<string> Reasons
        {
            get
            {
                // Builds a new list on each call from the current resource strings, so the text
                // follows the request culture.
                return new List<string>
                {
                    Resources.Messages.MachineInUseReason1,
                    Resources.Messages.MachineInUseReason2,
                    Resources.Messages.MachineInUseReason3,
                    Resources.Messages.MachineInUseReason4,
                };
            }
        }

        /// <summary>
        /// Gets or sets the request ID.
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets or sets the machine name.
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// Gets or sets the selected reason.
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets the other reason to provide if the customer does not select a reason from the drop down list.
        /// </summary>
        public string OtherReason { get; set; }
    }
}
