using System;

namespace WellaNor.ManagementModel.Common.Alerts
{
    /// <summary>
    /// Class that holds the data associated with an event that triggeres an alert in the management center
    /// It describes the metric in question and the measured value
    /// </summary>
    [Serializable]
    public class AlertActionedItem
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public AlertActionedItem()
        {
        }

        /// <param name="alertProperty">Metric type that triggered the alert</param>
        /// <param name="currentValue">Measured value</param>
        public AlertActionedItem(string alertProperty, double currentValue)
        {
            // The alert property is stored as given; a null or empty metric name is not rejected
            // here.
            this.AlertProperty = alertProperty;
            this.CurrentValue = currentValue;
        }
        /// <summary>
        /// Metric type that triggered the alert
        /// </summary>
        public string AlertProperty { get; set; }
        /// <summary>
        /// Measured value
        /// </summary>
        public double CurrentValue { get; set; }
    }
}
