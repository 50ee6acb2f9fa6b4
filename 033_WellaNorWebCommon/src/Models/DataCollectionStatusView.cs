/*
 * Turns a data collection status record into display text and an editable frequency. The labels
 * come from CommonLabels and depend on whether a collection is running (CollectionStartTime set)
 * and whether one has finished before. The filter group name decides between inventory and state,
 * and inventory also switches the frequency unit from minutes to hours.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using WellaNor.Web.Common.Resources;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
    public class DataCollectionStatusView
    {
        public DataCollectionStatusView()
            : this(null)
        { }

        public DataCollectionStatusView(DataCollectionStatus dataCollectionStatus)
        {
            DataCollectionStatus = dataCollectionStatus;
        }

        public DataCollectionStatus DataCollectionStatus { get; set; }

        /// <summary>
        /// A null status or one with CollectionStartTime set gives InProgress. An idle status shows
        /// the last collection time in the current culture's general short format, or InQueue if it
        /// has never run.
        /// </summary>
        public string LastCompleted
        {
            get
            {
                return 
                    DataCollectionStatus != null &&
                    DataCollectionStatus.CollectionStartTime == null
                        ? DataCollectionStatus.LastCollectedTime != null
                            ? DataCollectionStatus.LastCollectedTime.Value.ToString("g", System.Globalization.CultureInfo.CurrentCulture)
                            : CommonLabels.InQueue
                        : CommonLabels.InProgress;
            }
        }

        /// <summary>
        /// Only an idle status that has run before reports Succeeded or Failed; a
        /// LastCollectedStatus of null counts as Failed, just as false does.
        /// </summary>
        public string DisplayStatus
        {
            get
            {
                return DataCollectionStatus != null &&
                           DataCollectionStatus.CollectionStartTime == null &&
                           DataCollectionStatus.LastCollectedTime != null
                       ? DataCollectionStatus.LastCollectedStatus != true
                             ?   CommonLabels.Failed
                             :   CommonLabels.Succeeded
                       : CommonLabels.NotApplicable;
            }
        }

        public FrequencyUnit FrequencyUnit
        {
            get { return IsInventory ? FrequencyUnit.Hours : FrequencyUnit.Minutes; }
        }

        /// <summary>
        /// Converts the stored Frequency into the current unit by dividing by the unit's integer
        /// value. Math.Round rounds halves to even, so a result of 2.5 units shows as 2.
        /// </summary>
        public int? FrequencyInUnit
        {
            get
            {
                if (DataCollectionStatus != null)
                {
                    int factor = (int)FrequencyUnit;
                    return DataCollectionStatus.Frequency != null
                               ? (int?)Math.Round((DataCollectionStatus.Frequency.Value / (factor*1.0)))
                               : (int?)null;
                }
                
                return null;
            }
            // Multiplies back by the unit's value; a null input stays null through lifted int?
            // arithmetic. Writes are dropped when there is no status.
            set
            {
                if (DataCollectionStatus != null)
                {
                    int factor = (int)FrequencyUnit;
                    DataCollectionStatus.Frequency = value*factor;
                }
            }
        }

        /// <summary>
        /// True only when the whole chain down to the filter group is present and its name is
        /// exactly inventory, compared case-sensitively.
        /// </summary>
        public bool IsInventory
        {
            get { return DataCollectionStatus != null && DataCollectionStatus.FilterSpec != null &&
                         DataCollectionStatus.FilterSpec.FilterSpecGroup != null &&
                         DataCollectionStatus.FilterSpec.FilterSpecGroup.FilterSpecGroupName == "inventory"; }
        }

        public bool IsState
        {
            get
            {
                return DataCollectionStatus != null && 
                        DataCollectionStatus.FilterSpec != null &&
                        DataCollectionStatus.FilterSpec.FilterSpecGroup != null &&
                        DataCollectionStatus.FilterSpec.FilterSpecGroup.FilterSpecGroupName == "state";

            }
        }
    }
}
