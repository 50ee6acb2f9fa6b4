/*
 * Data-service entity for a principal, keyed by Sid, with a display Name.
 */
using System.Data.Services.Common;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    [DataServiceKey("Sid")]
    public class Identity
    {
        public string Sid { get; set; }
        public string Name { get; set; }
    }
}
