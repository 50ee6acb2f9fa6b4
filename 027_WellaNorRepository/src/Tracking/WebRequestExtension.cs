/*
 * Posts an already-serialized byte payload as Atom XML to a URL with the given credentials. Any
 * failure is passed to Common.Tracking.Logs.WriteException, so callers never see an exception.
 */
using System;
using System.Net;
using System.IO;

namespace WellaNor.Repository.Tracking
{
    public static class WebRequestExtension
    {
        public static void SendRequest(string strURL, byte[] dataBytes, ICredentials credentials)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
                request.Method = "POST";
                request.ContentType = "application/atom+xml";
                request.Credentials = credentials;
                // ContentLength must be set before the request stream is opened, because the
                // headers go out at that point.
                request.ContentLength = dataBytes.Length;

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(dataBytes, 0, dataBytes.Length);
                    requestStream.Close();
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Error statuses make GetResponse throw, so they land in the catch. This check
                    // covers other success codes, such as 200, that are not 201 Created.
                    if (response.StatusCode != HttpStatusCode.Created)
                        Common.Tracking.Logs.WriteException("Error occurred writing to the respository tracking log");
                }
            }
            catch(Exception ex)
            {
                // This also catches a null dataBytes, which throws when its Length is read.
                Common.Tracking.Logs.WriteException("Error occurred writing to the respository tracking log: ", ex);
            }
        }
    }
}
