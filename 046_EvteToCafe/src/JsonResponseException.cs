/*
 * Wraps an HTTP error response together with the error descriptions parsed from it, and builds
 * Message and HelpLink from the first description. The second constructor can also attach the
 * request line and both bodies as debugging text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe {
   [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
   public class JsonResponseException : HttpResponseException
   {
      public JsonResponseException(IList<EvteTo.Cafe.GenericRestClient.ErrorDescription> errors, HttpResponseMessage response) :
         base(response)
      {
         this.Errors = errors;
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public JsonResponseException(ObjectContent requestContent, IList<EvteTo.Cafe.GenericRestClient.ErrorDescription> errors, HttpResponseMessage response) :
         base(response)
      {
         this.Errors = errors;

         // Any failure while gathering the debugging text is swallowed. debuggingInfo then keeps
         // whatever was built before the failure, or stays null.
         try
         {
            if (requestContent != null)
            {
               // Starts with the method, a space and the request URI, then adds the request body
               // and, when present, the response body. Each .Result blocks until that read
               // completes.
               debuggingInfo = string.Concat(base.Response.RequestMessage.Method, " ", response.RequestMessage.RequestUri.ToString());
               debuggingInfo += "\nRequest: \n" + requestContent.ReadAsStringAsync().Result;
               if (base.Response.Content != null)
               {
                  debuggingInfo += "\nResponse: \n" + base.Response.Content.ReadAsStringAsync().Result;
               }
            }
         }
         catch (Exception)
         {
         }
      }

      public IList<EvteTo.Cafe.GenericRestClient.ErrorDescription> Errors { get; private set; }

      public override String Message
      {
         get
         {
            // Uses only the first error. If its Message is null, the result is just debuggingInfo,
            // or null when that is absent too.
            var firstError = this.Errors.FirstOrDefault();

            String message = "(no error message available)";
            if (firstError != null)
            {
               message = firstError.Message;
            }

            // Appended with no separator: for an error "Not found" the text reads "Not foundGET "
            // followed by the URI.
            if (debuggingInfo != null)
            {
               message += debuggingInfo;
            }

            return message;
         }
      }

      public override String HelpLink
      {
         get
         {
            // Prefers the first error's MoreInfoUrl and otherwise falls back to the base HelpLink.
            var firstError = this.Errors.FirstOrDefault();

            if (firstError != null && firstError.MoreInfoUrl != null)
            {
               return firstError.MoreInfoUrl.ToString();
            }
            else
            {
               return base.HelpLink;
            }
         }
      }

      private string debuggingInfo;
   }
}
