namespace EvteTo.Cafe
{
   using System;
   using System.Collections.Generic;
   using System.Diagnostics.CodeAnalysis;
   using System.Globalization;
   using System.Threading.Tasks;

   using EvteTo.Cafe.BlueprintDocumentTypes;
   using EvteTo.Cafe.ComponentRegistryTypes;

   /// <summary>
   /// REST API Client for composition endpoint of Cafe.
   /// </summary>
   [EndpointTypeId("com.evteto.csp.component.cafe.composition.api")]
   public class BlueprintDocumentClient : CafeServiceClientBase
   {
      /// <summary>
      /// The base URI for blueprint documents.
      /// </summary>
      private const string BaseUri = "blueprintdocuments/";     

      /// <summary>
      /// Initializes a new instance of the <see cref="BlueprintDocumentClient"/> class.
      /// </summary>
      /// <param name="factory">The factory to be used to create a new BlueprintDocumentClient.</param>
      /// <param name="endpoint">The endpoint on which the BlueprintDocumentClient should properly connect.</param>
      /// <param name="user">The user which the BlueprintDocumentClient connects with.</param>
      public BlueprintDocumentClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user) : base(factory, endpoint, user)
      {                   
      }

      /// <summary>
      /// Get all blueprint documents.
      /// </summary>
      /// <param name="tenant">The specific tenant to fetch from.</param>
      /// <returns>
      /// An awaitable <see cref="Task{TResult}"/> that returns <see cref="IEnumerable{T}"/> of <see cref="BlueprintDocument"/>.
      /// </returns>
      [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This cannot be a property, sice its a http get operation.")]
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Framework design guideline.")]
      public async Task<IEnumerable<BlueprintDocument>> GetAllBlueprintDocuments(string tenant)
      {            
         // The tenant value is inserted unescaped inside the quotes of the filter, so a quote
         // character in it changes the filter text. Results are sorted by id/id, which gives the
         // paged results a fixed order.
         var queryFilter = string.Format(CultureInfo.InvariantCulture, "$orderby=id/id&$filter=id/tenantId eq '{0}'", tenant);
         var uriFilter = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}?{1}", BaseUri, queryFilter), UriKind.Relative);
         // ConfigureAwait(false) keeps the continuation off the caller's synchronization context,
         // so a caller that blocks on the task does not deadlock on a UI or ASP.NET context.
         return await this.GetPagedResource<BlueprintDocument>(uriFilter).ConfigureAwait(false);
      }

      /// <summary>
      /// Get all published blueprint documents.
      /// </summary>
      /// <param name="tenant">The specific tenant to fetch from.</param>
      /// <returns>
      /// An awaitable <see cref="Task{TResult}"/> that returns <see cref="IEnumerable{T}"/> of <see cref="BlueprintDocument"/>.
      /// </returns>
      [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This cannot be a property, sice its a http get operation.")]
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Framework design guideline.")]
      public async Task<IEnumerable<BlueprintDocument>> GetAllPublishedBlueprintDocuments(string tenant)
      {
         // The all-zero snapshotVersion selects the working copy of each document, not its
         // snapshots. Combined with the PUBLISHED status, only live published documents are
         // returned.
         var queryFilter = string.Format(CultureInfo.InvariantCulture, "$orderby=id/id&$filter=id/snapshotVersion eq '00000000-0000-0000-0000-000000000000' and id/tenantId eq '{0}' and publishStatus eq 'PUBLISHED'", tenant);
         var uriFilter = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}?{1}", BaseUri, queryFilter), UriKind.Relative);
         return await this.GetPagedResource<BlueprintDocument>(uriFilter).ConfigureAwait(false);
      }

      /// <summary>
      /// Gets a blueprint document.
      /// </summary>
      /// <param name="id">The id of the blueprint document.</param>
      /// <returns>
      /// An awaitable <see cref="Task{TResult}"/> that returns <see cref="BlueprintDocument"/>.
      /// </returns>
      public async Task<BlueprintDocument> GetBlueprintDocument(string id)
      {
         // The id is appended directly to the relative base, for example "abc" gives
         // "blueprintdocuments/abc". It is not escaped, so a slash or query character in the id
         // changes the path.
         var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}{1}", BaseUri, id), UriKind.Relative);
         return await this.GetResource<BlueprintDocument>(uri).ConfigureAwait(false);
      }
   }
}
