/*
 * Adds template-name access and formatted cost text to a request. Both cost properties return
 * "n/a" when no figure can be computed.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineRequest : RequestEx {

        [DataMember()]
        public String VirtualMachineTemplateName {
            get {
                return Template != null ? Template.Name : null;
            }
            set {
                if (Template == null) {
                    // Setting a name when there is no template creates a VirtualMachineTemplateEx
                    // to hold it, even when the name being set is null.
                    Template = new VirtualMachineTemplateEx();
                }
                Template.Name = value;
            }
        }

        public string DailyCostFormatted {
            get {
                // Parses Cost's text; a null Cost is shown as "n/a".
                if (Cost == null) {
                    return "n/a";
                }
                decimal dailyCost = decimal.Parse(Cost.ToString());
                // The format keeps at most two decimal places and drops trailing zeros: 12.50
                // gives "12.5" and 3 gives "3".
                return String.Format("{0:0.##}", dailyCost);
            }
        }

        public string LeaseCostFormatted {
            get {
                string totalCost = "n/a";
                if (Cost != null && Template != null && 0 < Template.LeaseDays) {
                    decimal dailyCost = decimal.Parse(Cost.ToString());
                    if (Template.LeaseDays > 0) {
                        // A total appears only when Cost is above zero and LeaseDays is positive.
                        // For example, a cost of 2.5 over 30 days gives "75", while a zero cost
                        // stays "n/a".
                        if (Cost != null && new decimal(0) < Cost.Value) {
                            dailyCost = Cost.Value * Template.LeaseDays;
                            totalCost = String.Format("{0:0.##}", dailyCost);
                        }
                    }
                }
                return totalCost;
            }
        }
    }

}
