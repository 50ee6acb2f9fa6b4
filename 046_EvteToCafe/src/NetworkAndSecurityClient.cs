namespace EvteTo.Cafe {
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Security.Authentication;
    using System.Threading.Tasks;

    using EvteTo.Cafe.ComponentRegistryTypes;
    using EvteTo.Cafe.NetworkAndSecurityTypes;

    #endregion

    /// <summary>
    /// The Network service client.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.component.network.service.api")]
    public class NetworkAndSecurityClient : CafeServiceClientBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAndSecurityClient"/> class.
        /// </summary>
        /// <param name="factory">
        /// The CAFE service client factory.
        /// </param>
        /// <param name="endpoint">
        /// The network endpoint.
        /// </param>
        /// <param name="user">
        /// The user credentials.
        /// </param>
        public NetworkAndSecurityClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user) : base(factory, endpoint, user) {
        }

        /// <summary>
        /// The create security group.
        /// </summary>
        /// <param name="securityGroupObject">
        /// The security group Object.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="HttpRequestException">
        /// wraps WebException
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// response is not an HttpResponseMessage
        /// </exception>
        /// <exception cref="ServerException">
        /// server returned a WellaNor.Client specific status code
        /// </exception>
        /// <exception cref="TaskCanceledException">
        /// an associated HTTP task is canceled
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// methods parameters cannot be <see langword="null"/>
        /// </exception>
        public async Task<SecurityGroup> CreateSecurityGroup(SecurityGroup securityGroupObject) {
            // The format string has no placeholders, so it passes through unchanged. The path is
            // relative, so the resulting URI depends on the endpoint address supplied to the
            // constructor.
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-groups"), UriKind.Relative);
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context, so a caller that blocks on this task from a UI or ASP.NET thread does not
            // deadlock. The same applies to every await in this class.
            return await this.PostResourceAcceptCreated<SecurityGroup, SecurityGroup>(resource, securityGroupObject).ConfigureAwait(false);
        }

        /// <summary>
        /// The get security group.
        /// </summary>
        /// <param name="securityGroupId">
        /// The security group ID.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// methods parameters cannot be <see langword="null"/>
        /// </exception>
        public async Task<SecurityGroup> GetSecurityGroup(string securityGroupId) {
            // The ID is inserted into the path without escaping, so it must not contain '/', '?'
            // or '#'; such characters would change which resource is addressed. A null ID is
            // formatted as an empty string, which yields "security-groups/" rather than an
            // exception from this line.
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-groups/{0}", securityGroupId), UriKind.Relative);
            return await this.GetResourceOrDefault<SecurityGroup>(resource).ConfigureAwait(false);
        }

        /// <summary>
        /// The list security groups.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="HttpRequestException">
        /// wraps WebException
        /// </exception>
        /// <exception cref="SerializationException">
        /// a serialization error occurrs
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// response is not an HttpResponseMessage
        /// </exception>
        /// <exception cref="ServerException">
        /// server returned a WellaNor.Client specific status code
        /// </exception>
        /// <exception cref="TaskCanceledException">
        /// an associated HTTP task is canceled
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<SecurityGroup>> ListSecurityGroups() {
            // Groups are listed through GetPagedResource rather than a single GET, so the result
            // is collected from the service's paged listing.
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-groups"), UriKind.Relative);
            return await this.GetPagedResource<SecurityGroup>(resource).ConfigureAwait(false);
        }

        /// <summary>
        /// The delete security group.
        /// </summary>
        /// <param name="securityGroupId">
        /// The security group ID.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="HttpRequestException">
        /// wraps WebException
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// response is not an HttpResponseMessage
        /// </exception>
        /// <exception cref="ServerException">
        /// server returned a WellaNor.Client specific status code
        /// </exception>
        /// <exception cref="TaskCanceledException">
        /// an associated HTTP task is canceled
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// methods parameters cannot be <see langword="null"/>
        /// </exception>
        public async Task<bool> DeleteSecurityGroup(string securityGroupId) {
            // The group ID is formatted into the path unescaped, so the same rules apply as for
            // reads: no reserved characters, and null becomes an empty segment.
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-groups/{0}", securityGroupId), UriKind.Relative);
            // The caller gets the outcome of the delete as a bool from DeleteResource, so nothing
            // is returned beyond that flag.
            return await this.DeleteResource(resource).ConfigureAwait(false);
        }

        /// <summary>
        /// The Assign virtual machines to security group.
        /// </summary>
        /// <param name="securityGroupId">
        /// The security group ID which identifies the resource.
        /// </param>
        /// <param name="vmMoRefs">
        /// The list of virtual machine mo ref ids to be assigned.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="HttpRequestException">
        /// wraps WebException
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// response is not an HttpResponseMessage
        /// </exception>
        /// <exception cref="ServerException">
        /// server returned a WellaNor.Client specific status code
        /// </exception>
        /// <exception cref="TaskCanceledException">
        /// an associated HTTP task is canceled
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// methods parameters cannot be <see langword="null"/>
        /// </exception>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "vm")]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Mo")]
        public async Task<bool> AssignMachinesToSecurityGroup(string securityGroupId, Collection<string> vmMoRefs) {
            // The group ID goes into the path unescaped, so the rule about reserved characters and
            // the null-to-empty formatting apply here too. A null ID produces
            // "security-groups//machines".
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-groups/{0}/machines", securityGroupId), UriKind.Relative);
            // The whole vmMoRefs collection is sent as the body of one request, so all machines
            // are assigned together in a single call rather than one request per machine.
            return await this.UpdateOrCreateResource(resource, vmMoRefs).ConfigureAwait(false);
        }

        /// <summary>
        /// The get security tag.
        /// </summary>
        /// <param name="securityTagId">
        /// The security tag.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// methods parameters cannot be <see langword="null"/>
        /// </exception>
        public async Task<SecurityTag> GetSecurityTag(string securityTagId) {
            // The tag ID is inserted unescaped, so it must not contain reserved URI characters. A
            // null ID addresses "security-tags/".
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-tags/{0}", securityTagId), UriKind.Relative);
            return await this.GetResourceOrDefault<SecurityTag>(resource).ConfigureAwait(false);
        }

        /// <summary>
        /// The list security tags.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="HttpRequestException">
        /// wraps WebException
        /// </exception>
        /// <exception cref="SerializationException">
        /// a serialization error occurrs
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// response is not an HttpResponseMessage
        /// </exception>
        /// <exception cref="ServerException">
        /// server returned a WellaNor.Client specific status code
        /// </exception>
        /// <exception cref="TaskCanceledException">
        /// an associated HTTP task is canceled
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<SecurityTag>> ListSecurityTags() {
            // Tags are listed through the paged helper in the same way as security groups.
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-tags"), UriKind.Relative);
            return await this.GetPagedResource<SecurityTag>(resource).ConfigureAwait(false);
        }

        /// <summary>
        /// The Apply security tags to machine.
        /// </summary>
        /// <param name="machineId">
        /// The machine ID which identifies the resource.
        /// </param>
        /// <param name="tagIds">
        /// The list of tag IDs to be applies.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        /// <exception cref="HttpRequestException">
        /// wraps WebException
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// response is not an HttpResponseMessage
        /// </exception>
        /// <exception cref="ServerException">
        /// server returned a WellaNor.Client specific status code
        /// </exception>
        /// <exception cref="TaskCanceledException">
        /// an associated HTTP task is canceled
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// methods parameters cannot be <see langword="null"/>
        /// </exception>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "vm")]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Mo")]
        public async Task<bool> ApplySecurityTagsToMachine(string machineId, Collection<string> tagIds) {
            // The machine ID forms the last path segment unescaped, so it must not contain '/',
            // '?' or '#'. A null ID yields "security-tags/applyToMachine/".
            Uri resource = new Uri(string.Format(CultureInfo.InvariantCulture, "security-tags/applyToMachine/{0}", machineId), UriKind.Relative);
            // All tag IDs are sent together in one request body, so a single call applies every
            // tag in the collection.
            return await this.UpdateOrCreateResource(resource, tagIds).ConfigureAwait(false);
        }
    }
}
