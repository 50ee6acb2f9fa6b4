/*
 * Holds one serializable wizard step: its id, the controller and action it routes to, its display
 * text and its Order.
 */
using System;

namespace WellaNor.Web.Common.Models
{
    [Serializable]
    public class WizardStep
    {
        // Properties
        public string StepId { get; set; }
        public string Action { get; set; }
        public string Controller { get; set; }		
        public string Display { get; set; }
        public int Order { get; set; }
    }
}
