/*
 * Tests the nonce rule of the SIGN scheme and supplies the request that both this and the Horizon
 * tests run against. SetRequest registers an application root under the temp directory and
 * installs an HttpContext over WorkerRequest. WorkerRequest answers only the URL, the address pair
 * and the Authorization header, and discards every response write. The module instance is kept
 * across the three calls, so the second call sees the nonce the first one recorded.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web;
using EvteTo.SSOAuthentication;
using Xunit;

namespace EvteTo.SSOAuthentication.Tests
{
    public class Sso2AuthenticationModuleTests
    {
        private const string RawUrl = "/Repository/Data/MetaModel.svc/Models";

        /// <summary>
        /// The nonce of a SIGN header ("milliseconds:random") is accepted once inside the tolerance
        /// window; the same header again is a replay, and an old nonce is refused.
        /// </summary>
        [Fact]
        public void NonceIsAcceptedOnceAndOnlyWhenRecent()
        {
            var module = new SSO2AuthenticationModule();
            // Milliseconds since the Unix epoch, the time part the nonce carries before its colon.
            long now = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            string header = SignHeader(now.ToString(CultureInfo.InvariantCulture) + ":" + Guid.NewGuid());

            // The nonce passes; what follows fails, since the header carries no real token.
            SetRequest(header);
            // Record.Exception gives null or the thrown exception; either passes as long as it is
            // no AuthenticationException, the type the nonce checks throw.
            Assert.IsNotType<AuthenticationException>(Record.Exception(() => module.AuthenticateRequest()));

            SetRequest(header);
            Assert.Equal("Nonce already seen", Assert.Throws<AuthenticationException>(() => module.AuthenticateRequest()).Message);

            // One minute past the edge of the tolerance, so the time the test itself takes cannot
            // bring it back inside; the fresh GUID keeps it from being refused as a repeat first.
            long old = now - SSO2AuthenticationModule.NonceToleranceMillis - 60000;
            SetRequest(SignHeader(old.ToString(CultureInfo.InvariantCulture) + ":" + Guid.NewGuid()));
            Assert.Equal("Nonce time out of range (too old)", Assert.Throws<AuthenticationException>(() => module.AuthenticateRequest()).Message);
        }

        private static string SignHeader(string nonce)
        {
            // Only the nonce changes between calls; every other field is fixed text in the shape
            // of a SIGN header.
            return "SIGN token=\"AAAA\", nonce=\"" + nonce + "\", bodyhash=\"AAAA\", signature_alg=\"RSA-SHA512\", signature=\"AAAA\"";
        }

        internal static void SetRequest(string authorization)
        {
            // The application root, as a web host sets it; configuration is looked up under it.
            AppDomain.CurrentDomain.SetData(".appVPath", "/Repository");
            // Physical root, the same temp path GetAppPathTranslated returns, so both views of the
            // application agree.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            // Replaces any earlier request; each call builds a fresh worker request around the
            // given header.
            HttpContext.Current = new HttpContext(new WorkerRequest(authorization));
        }

        /// <summary>
        /// An empty POST to the repository carrying an Authorization header.
        /// </summary>
        private sealed class WorkerRequest : HttpWorkerRequest
        {
            private readonly string authorization;

            public WorkerRequest(string authorization)
            {
                this.authorization = authorization;
            }

            public override string GetUriPath() { return RawUrl; }
            public override string GetQueryString() { return string.Empty; }
            public override string GetRawUrl() { return RawUrl; }
            public override string GetHttpVerbName() { return "POST"; }
            public override string GetHttpVersion() { return "HTTP/1.1"; }
            public override string GetRemoteAddress() { return "127.0.0.1"; }
            public override int GetRemotePort() { return 50000; }
            public override string GetLocalAddress() { return "127.0.0.1"; }
            public override int GetLocalPort() { return 80; }
            public override string GetServerName() { return "localhost"; }
            public override string GetAppPath() { return "/Repository"; }
            public override string GetAppPathTranslated() { return Path.GetTempPath(); }
            public override string GetFilePath() { return RawUrl; }
            public override string GetPathInfo() { return string.Empty; }
            /// <summary>
            /// Maps a virtual path under the temp directory: /Repository/web.config becomes the
            /// temp path joined with Repository/web.config.
            /// </summary>
            public override string MapPath(string virtualPath) { return Path.Combine(Path.GetTempPath(), virtualPath.TrimStart('/')); }
            /// <summary>
            /// Of the known headers only Authorization has a value; every other one reads as
            /// absent.
            /// </summary>
            public override string GetKnownRequestHeader(int index) { return index == HeaderAuthorization ? this.authorization : null; }
            /// <summary>
            /// Response output goes nowhere; the tests look only at what AuthenticateRequest
            /// returns or throws.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { }
            public override void SendKnownResponseHeader(int index, string value) { }
            public override void SendUnknownResponseHeader(string name, string value) { }
            public override void SendResponseFromMemory(byte[] data, int length) { }
            public override void SendResponseFromFile(string filename, long offset, long length) { }
            public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
            public override void FlushResponse(bool finalFlush) { }
            public override void EndOfRequest() { }
        }
    }
}
