using System.Collections.Generic;
using System.Net;

namespace WellaNor.Common.Tracking.MetricsTracking.Web
{
    /// <summary>
    /// The response codes that MetricsHttpModule meters one by one, with their meter names; every
    /// other code is counted on the "other" meter.
    /// </summary>
    public static class MetricsWebUtils
    {
        public static readonly IDictionary<HttpStatusCode, string> MeterNamesByHttpStatusCodes = new Dictionary<HttpStatusCode, string>
        {
            { HttpStatusCode.OK, "responseCodes.ok" },
            { HttpStatusCode.Created, "responseCodes.created" },
            { HttpStatusCode.NoContent, "responseCodes.noContent" },
            { HttpStatusCode.BadRequest, "responseCodes.badRequest" },
            { HttpStatusCode.Unauthorized, "responseCodes.unauthorized" },
            { HttpStatusCode.Forbidden, "responseCodes.forbidden" },
            { HttpStatusCode.NotFound, "responseCodes.notFound" },
            { HttpStatusCode.InternalServerError, "responseCodes.serverError" }
        };
    }
}
