/*
 * Holds the outcome of one prerequisite rule check: its status, name, description, result text,
 * success or troubleshooting messages and error code. ToString gives a one-line "Status -
 * description" summary for display.
 */
using System.Globalization;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Utilities;

namespace WellaNor.Tools.PrereqChecker
{
    public class CheckerRules
    {
    
        public string Status { get; set; }

        public string RuleName { get; set; }
        
        public string RuleDescription { get; set; }
        
        public string Result { get; set; }

        public string SuccessMessage { get; set; }
           
        public string TroubleshootingGuide { get; set; }

        public PrereqErrorCode ErrorCode { get; set; }
        

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} - {1}", Status, RuleDescription);
        }
    }
}
