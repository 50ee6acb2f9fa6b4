/*
 * Issues reservation calls against the reservation service: it deletes one reservation, counts
 * reservations, and triggers sync of single reservations, reservation policies, or pages of
 * either. Each method builds a relative URI from a fixed prefix and the service type id, then
 * hands it to an inherited request helper. Paged sync instead posts directly through
 * BatchSyncInternal, which turns status codes into exceptions.
 */
using WellaNor.Common;
using WellaNor.Common.Client;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace EvteTo.Cafe
{
   [EndpointTypeId("com.evteto.vcac.core.cafe.reservation.api")]
   public class ReservationClient : CafeServiceClientBase
   {
      private const string BaseUri = "reservations/";
      private const string ReservationSyncBaseUriString = "reservations/sync/";
      private const string ReservationPolicyBaseUriString = "reservations/policies/sync/";
      /// <summary>
      /// Fixed path segment placed between the sync prefix and the id or query in every sync URI.
      /// </summary>
      private const string ServiceTypeId = "com.evteto.csp.raldavik.blueprint.service";

      public ReservationClient(
         ICafeServiceClientFactory factory,
         EvteTo.Cafe.ComponentRegistryTypes.Endpoint endpoint,
         SecurityContext user)
      : base(factory, endpoint, user)
      {
      }

      public Task<bool> DeleteReservation(Guid reservationId)
      {
         // A Guid formats as lowercase hex with hyphens, for example
         // "reservations/0f8fad5b-d9cb-469f-a165-70867728950e".
         var resource = new Uri(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", BaseUri, reservationId), System.UriKind.Relative);
         return this.DeleteResource(resource);
      }

      public async Task SyncReservation(string reservationId)
      {
         // Path is "reservations/sync/com.evteto.csp.raldavik.blueprint.service/{id}".
         var resource = new Uri(String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}/{2}", ReservationSyncBaseUriString, ServiceTypeId, reservationId), System.UriKind.Relative);
         await this.PostResource(resource).ConfigureAwait(false);
      }

      public async Task SyncReservationPolicy(string reservationPolicyId)
      {
         // Builds the same shape as SyncReservation, but under "reservations/policies/sync/".
         var resource = new Uri(String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}/{2}", ReservationPolicyBaseUriString, ServiceTypeId, reservationPolicyId), System.UriKind.Relative);
         await this.PostResource(resource).ConfigureAwait(false);
      }

      [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Console.WriteLine(System.String)")]
      public async Task SyncReservations(int startPage, int pageSize)
      {
         // A pageSize of zero or less falls back to the inherited PageSize, so passing 0 requests
         // the default size.
         int pageSizeToUse = (pageSize > 0) ? pageSize : this.PageSize;
         // Gives ".../com.evteto.csp.raldavik.blueprint.service/?page=2&limit=50" for page 2, size
         // 50. The page value is not checked, so negatives pass through.
         var resourceUri = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}/{2}", ReservationSyncBaseUriString, ServiceTypeId, "?page=" + startPage + "&limit=" + pageSizeToUse);
         var resource = new Uri(resourceUri, System.UriKind.Relative);
         await this.BatchSyncInternal(resource).ConfigureAwait(false);
      }

      public async Task SyncReservationPolicies(int startPage, int pageSize)
      {
         int pageSizeToUse = (pageSize > 0) ? pageSize : this.PageSize;
         // For page 1 and size 20 this gives
         // "reservations/policies/sync/com.evteto.csp.raldavik.blueprint.service/?page=1&limit=20".
         var resourceUri = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}/{2}", ReservationPolicyBaseUriString, ServiceTypeId, "?page=" + startPage + "&limit=" + pageSizeToUse);
         var resource = new Uri(resourceUri, System.UriKind.Relative);
         await this.BatchSyncInternal(resource).ConfigureAwait(false);
      }

      public async Task<long> ReservationCount()
      {
         // Yields "reservations/count". The response body is read as a long.
         var resource = new Uri(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", BaseUri, "count"), System.UriKind.Relative);
         return await this.GetResource<long>(resource);
      }

      /// <summary>
      /// Posts an empty body. Success is a 204 NoContent status only, so any other status,
      /// including 200, throws.
      /// </summary>
      private async Task BatchSyncInternal(System.Uri resource)
      {
         this.CheckDisposed();
         HtmlResponseException htmlResponseException;
         // CancellationToken.None means nothing the caller holds can cancel this request.
         HttpResponseMessage httpResponseMessage = await this.HttpClient.PostAsync(resource, null, CancellationToken.None)
                                                                .ConfigureAwait(false);
         // A 504 or 408 is raised as TaskCanceledException with an empty message, so callers
         // handle it like a cancellation rather than an HTTP error.
         if (HttpStatusCode.GatewayTimeout.Equals(httpResponseMessage.StatusCode) ||
            HttpStatusCode.RequestTimeout.Equals(httpResponseMessage.StatusCode))
         {
            throw new TaskCanceledException(string.Empty);
         }

         if (!HttpStatusCode.NoContent.Equals(httpResponseMessage.StatusCode))
         {
            // Wraps the whole response with no content object, so the catcher can inspect its
            // status.
            htmlResponseException =
               new HtmlResponseException((ObjectContent)null, httpResponseMessage);
            throw htmlResponseException;
         }
      }
   }
}
