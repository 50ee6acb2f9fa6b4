using System.IO;
using System.Web;
using EvteTo.Cafe;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// Request helpers of the SSO modules.
    /// </summary>
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// Hashes the request body the way the client did for the authorization header signature
        /// (an empty body hashes as empty). The input stream is left where it was.
        /// </summary>
        public static byte[] GetBodyHashValue(this HttpRequest request)
        {
            long oldPosition = request.InputStream.Position;
            try
            {
                request.InputStream.Seek(0, SeekOrigin.Begin);
                var sr = new StreamReader(request.InputStream);
                byte[] buffer = request.ContentLength == 0 ? null : request.ContentEncoding.GetBytes(sr.ReadToEnd());
                return AuthorizationHeaderFactory.GenerateAuthorizationHeaderBodyhashValue(buffer);
            }
            finally
            {
                request.InputStream.Seek(oldPosition, SeekOrigin.Begin);
            }
        }
    }
}
