/*
 * Carries two flags reporting whether the Dem and orchestrator components are online.
 */
using System.Web;

namespace WellaNor.Web.Common.Models
{
    public class ServerStatusModel
    {
        public bool IsDemOnline { get; set; }
        public bool IsOrchestratorOnline { get; set; }
    }
}
