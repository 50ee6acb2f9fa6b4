namespace WellaNor.Repository.Runtime
{
    using System.Data.Services;
    using System.Globalization;
    using System.Net;

    /// <summary>
    /// Errors that the data services return to the client with an HTTP status.
    /// </summary>
    internal static class RepositoryExceptions
    {
        /// <summary>
        /// A DataServiceException with the given status and a message formatted from a resource string.
        /// </summary>
        public static DataServiceException DataServiceException(HttpStatusCode statusCode, string format, params object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
            return new DataServiceException((int)statusCode, message);
        }
    }
}
