/*
 * Keeps provisioning groups, reservation policies and reservations aligned between a local model
 * context and remote authentication, reservation and event-broker clients. SynchronizeDatabases
 * runs three steps in a fixed order, groups then policies then reservations, and stops after a
 * failed step unless continueOnError is set. For each tenant, group sync matches remote subtenants
 * to local groups of type 0 by id. It creates local groups for unmatched subtenants, copies data
 * one way or the other for matched pairs, and creates remote subtenants for the groups left over.
 * Private helpers convert between group fields and a LiteralMap of extension data keyed by fixed
 * strings, with custom properties held as nested complex entries. The reservation methods delegate
 * to ReservationClient, log start and end messages, and turn exceptions into a false result.
 */
namespace EvteTo.Cafe.Client
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    using EvteTo.Cafe;
    using EvteTo.Cafe.AuthenticationTypes;
    using EvteTo.Cafe.EventBrokerTypes;

    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Repository.Tracking;
    using WellaNor.VCNSModel;

    /// <summary>
    /// The synchronization operations between the legacy Raldavik database and the CAFE product database.
    /// </summary>
    public static class Synchronization
    {
        /// <summary>String, stating that we are syncing a reservations</summary>
        public const string SyncTypeReservation = "Reservation";

        /// <summary>String, stating that we are syncing a reservation policies</summary>
        public const string SyncTypeReservationPolicy = "ReservationPolicy";

        /// <summary>String, stating that we are syncing a provisioning group</summary>
        public const string SyncTypeProvisioningGroup = "ProvisioningGroup";

        /// <summary>The RaldaVik source.</summary>
        public const string SyncSourceRaldaVik = "RaldaVik";

        /// <summary>The CAFE source.</summary>
        public const string SyncSourceCafe = "Cafe";

        /// <summary>
        /// Synchronize the Db
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="oppositeDirection">whether to do synchronization in opposite direction.</param>
        /// <param name="continueOnError">whether to continue the sync in case of error.</param>
        /// <param name="pageSize">the maximum number of objects to page.</param>
        /// <param name="operationTimeoutInSeconds">the client timeout to use for this operation.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        /// <returns>true if the sync was done successfully.</returns>
        public static bool SynchronizeDatabases(Action<string> logMessage, bool oppositeDirection, bool continueOnError, int pageSize, int operationTimeoutInSeconds, bool verbose)
        {
            // The overall result starts true and is ANDed with every step's result, so one failed
            // step makes the final value false even when continueOnError lets the later steps run.
            bool result = true;

            // Groups go first. With continueOnError false, a failure here returns at once, so the
            // policy and reservation steps never run.
            bool stepResult = SynchronizeProvisioningGroup(logMessage, oppositeDirection, continueOnError, verbose);
            result = result && stepResult;
            if (!continueOnError && !stepResult)
            {
                return false;
            }

            // The paged overload is blocked on with .Result, so this synchronous method waits for
            // the whole policy sync. Paging always starts at page 1 with the caller's pageSize and
            // timeout. That overload catches its own exceptions and returns false, so .Result
            // yields a bool here.
            stepResult = SynchronizeReservationPolicyAsync(logMessage, startPage: 1, pageSize: pageSize, operationTimeoutInSeconds: operationTimeoutInSeconds, verbose: verbose).Result;
            result = result && stepResult;
            if (!continueOnError && !stepResult)
            {
                return false;
            }

            // The reservation step is last, so there is no early return after it and its result
            // only folds into the total. Example: groups true, policies false with continueOnError
            // true, reservations true gives false overall.
            stepResult = SynchronizeReservationAsync(logMessage, startPage: 1, pageSize: pageSize, operationTimeoutInSeconds: operationTimeoutInSeconds, verbose: verbose).Result;
            result = result && stepResult;

            return result;
        }

        /// <summary>
        /// Synchronise the groups and subtenants
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="oppositeDirection">Whether to process in opposite direction.</param>
        /// <param name="continueOnError">whether to continue the sync in case of error.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        /// <returns>true if the sync was done successfully.</returns>
        public static bool SynchronizeProvisioningGroup(Action<string> logMessage, bool oppositeDirection, bool continueOnError, bool verbose)
        {
            bool result;
            // The authentication client is disposed when the using block ends, so result is
            // assigned inside the block and returned after it.
            using (var authenticationClient = CafeClientAbstractFactory.ClientFactory.Create<AuthenticationClient>())
            {
                // Set if any tenant's helpers report an error. The helpers report errors only when
                // continueOnError is true. Otherwise they rethrow, and the exception leaves this
                // method after the client is disposed.
                bool errorsOccurred = false;

                // One context serves every tenant in the loop, so tracked entities and pending
                // links build up across tenants. The helpers call SaveChanges per group, not once
                // at the end.
                ManagementModelEntities context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationStart, SyncTypeProvisioningGroup, DateTime.Now));

                // Tenants are fetched by blocking on .Result, so a failed request surfaces here as
                // an AggregateException and ends the whole group sync.
                var tenants = authenticationClient.FindTenants().Result;
                foreach (var tenant in tenants)
                {
                    bool groupErrorsOccurred;
                    bool subtenantErrorsOccurred;
                    // This must run before the next call. It returns the local groups that matched
                    // no subtenant, and that list is exactly what CreateMissingSubtenantsInCafe
                    // creates remotely.
                    var unMatchedProvisioningGroups = SyncGroupsWithSubtenants(authenticationClient, context, tenant, updateOppositeDirection: oppositeDirection, continueOnError: continueOnError, logMessage: logMessage, verbose: verbose, errorsOccurred: out groupErrorsOccurred);
                    CreateMissingSubtenantsInCafe(authenticationClient, tenant, unMatchedProvisioningGroups, continueOnError: continueOnError, logMessage: logMessage, verbose: verbose, errorsOccurred: out subtenantErrorsOccurred);
                    errorsOccurred = errorsOccurred || groupErrorsOccurred || subtenantErrorsOccurred;
                }

                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationEnd, SyncTypeProvisioningGroup, DateTime.Now));

                // Success means no swallowed error in any tenant. A run with zero tenants reports
                // true.
                result = !errorsOccurred;
            }

            return result;
        }

        /// <summary>
        /// Disables the reservations of PLR edges.
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PLR")]
        public static void DisablePLREdgeReservations(Action<string> logMessage, bool verbose)
        {
            // Works in two phases. First it deletes every mapping row through the helper while
            // collecting the linked host reservation ids. Then it disables those host reservations
            // that are still enabled and saves both sets of changes.
            logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgDisablePLREdgeReservationsStart, DateTime.Now));
            ManagementModelEntities context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            Util.VcnsHelper vcnsHelper = new Util.VcnsHelper(context);

            // delete the AddressGroupToReservation and association with VCNS HostReservations for PLR edges.
            List<AddressGroupToReservation> addressGroupToReservations = vcnsHelper.GetPLREdgeAddressGroupToReservations();
            // A set, because several mapping rows can point to the same host reservation. Example:
            // three mappings over two reservations give two ids, so each reservation is looked up,
            // disabled and counted once.
            HashSet<Guid> plrEdgeHostReservations = new HashSet<Guid>();
            foreach (var addressGroupToReservation in addressGroupToReservations)
            {
                if (addressGroupToReservation.VCNSHostReservation != null)
                {
                    plrEdgeHostReservations.Add(addressGroupToReservation.VCNSHostReservation.HostReservationId);
                }

                // The mapping row is deleted whether or not it had a linked host reservation; only
                // the id collection depends on the null check.
                vcnsHelper.DeleteAddressGroupToReservation(addressGroupToReservation);
            }

            // The count of deleted mapping rows is logged only in verbose mode, but the final
            // count of disabled reservations is always logged.
            if (verbose)
            {
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationDroppedPLREdgesSummary, addressGroupToReservations.Count()));
            }

            // disable the host reservations
            int updatedHostReservations = 0;
            foreach (var plrEdgeHostReservationId in plrEdgeHostReservations)
            {
                // Only reservations that are still enabled match, so ones already disabled or
                // absent are skipped and not counted. SingleOrDefault throws if more than one row
                // matches the id.
                var plrEdgeHostReservation = context.HostReservations.Where(hr => hr.HostReservationID == plrEdgeHostReservationId && hr.Enabled == true).SingleOrDefault();
                if (plrEdgeHostReservation != null)
                {
                    plrEdgeHostReservation.Enabled = false;
                    // UpdateObject marks the entity as modified in the context. Without it,
                    // context.SaveChanges would not send the new Enabled value.
                    context.UpdateObject(plrEdgeHostReservation);
                    updatedHostReservations++;
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.UpgradePLREdgeReservationsWarning, plrEdgeHostReservation.HostReservationName));
                }
            }

            // The helper saves its deletions first, then the context saves the disabled flags. The
            // summary is logged only after both saves return, so an exception from either save
            // leaves it unwritten.
            vcnsHelper.SaveChanges();
            context.SaveChanges();
            logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.DisabledPLREdgeReservationsSummary, updatedHostReservations));
        }

        /// <summary>
        /// Synchronize a set of reservations.
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="reservationIdList">the set of reservation IDs to sync.</param>
        /// <param name="continueOnError">whether to continue syncing reservations on error.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        /// <returns>true if the reservation sync was successful.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static async Task<bool> SynchronizeReservationAsync(Action<string> logMessage, string[] reservationIdList, bool continueOnError, bool verbose)
        {
            using (var reservationClient = CafeClientAbstractFactory.ClientFactory.Create<ReservationClient>())
            {
                // Stays false unless the loop finishes, so any exception caught by the outer
                // handler yields false.
                bool result = false;
                try
                {
                    bool allSuccessful = true;

                    ManagementModelEntities context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationStart, SyncTypeReservation, DateTime.Now));

                    foreach (string reservationId in reservationIdList)
                    {
                        // new Guid throws FormatException for a malformed id. The outer catch
                        // handles it, which ends the whole loop whatever continueOnError says.
                        var hostReservationGuid = new Guid(reservationId);
                        var hostReservation = context.HostReservations.Where(hr => hr.HostReservationID == hostReservationGuid && true).SingleOrDefault();
                        // An id with no local host reservation always marks the run as failed.
                        // With continueOnError the loop skips to the next id without calling the
                        // server; otherwise it stops.
                        if (hostReservation == null)
                        {
                            logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationNotFound, reservationId));
                            if (!continueOnError)
                            {
                                allSuccessful = false;
                                break;
                            }

                            allSuccessful = false;
                            continue;
                        }

                        try
                        {
                            // Reservations are synced one at a time, each awaited before the next.
                            // ConfigureAwait(false) resumes the continuation without the captured
                            // context, so a caller can block on the task with .Result.
                            await reservationClient.SyncReservation(reservationId).ConfigureAwait(continueOnCapturedContext: false);
                        }
                        catch (Exception ex)
                        {
                            // Verbose mode logs ex.ToString(), which includes the exception type,
                            // stack trace and inner exceptions. Otherwise only the message is
                            // logged.
                            string errorMessage = verbose ? ex.ToString() : ex.Message;
                            logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.SingleReservationSyncFailed, reservationId, errorMessage));
                            if (!continueOnError)
                            {
                                allSuccessful = false;
                                break;
                            }

                            allSuccessful = false;
                        }
                    }

                    // The end message is logged only when the loop completes. When the outer catch
                    // runs, only the failure message is logged, unlike the paged overloads, which
                    // log the end message in finally.
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationEnd, SyncTypeReservation, DateTime.Now));

                    // An empty id list leaves allSuccessful true, so the method returns true
                    // without contacting the server.
                    result = allSuccessful;
                }
                catch (Exception ex)
                {
                    string errorMessage = verbose ? ex.ToString() : ex.Message;
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationSyncFailed, errorMessage));
                }

                return result;
            }
        }

        /// <summary>
        /// Synchronize the Reservations
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="startPage">the starting page.</param>
        /// <param name="pageSize">the maximum number of objects to page.</param>
        /// <param name="operationTimeoutInSeconds">the client timeout to use for this operation.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        /// <returns>true if the sync was done successfully.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static async Task<bool> SynchronizeReservationAsync(Action<string> logMessage, int startPage, int pageSize, int operationTimeoutInSeconds, bool verbose)
        {
            using (var reservationClient = CafeClientAbstractFactory.ClientFactory.Create<ReservationClient>())
            {
                bool result = false;
                // The start message is logged before the try, so it is written even if setting the
                // timeout or the sync itself fails.
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationStart, SyncTypeReservation, DateTime.Now));
                try
                {
                    // The timeout is applied before the first request, because the client cannot
                    // change it after a request has been sent. A value of zero or less keeps the
                    // client's current timeout.
                    TryToSetClientTimeout(operationTimeoutInSeconds, reservationClient);
                    await reservationClient.SyncReservations(startPage, pageSize).ConfigureAwait(continueOnCapturedContext: false);
                    // Success needs both the server-side paged sync to complete and the local
                    // validation to pass. A completed sync that fails validation is logged and
                    // returns false.
                    if (Validate.ValidateReservationSync())
                    {
                        result = true;
                    }
                    else
                    {
                        logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationSyncValidationFailed));
                    }
                }
                catch (TaskCanceledException)
                {
                    // HttpClient signals a timeout with TaskCanceledException. This handler sits
                    // before the general one, so timeouts get their own message instead of the
                    // generic failure text.
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationSyncTimeout));
                }
                catch (Exception ex)
                {
                    string errorMessage = verbose ? ex.ToString() : ex.Message;
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationSyncFailed, errorMessage));
                }
                finally
                {
                    // In finally, so the end message is logged on success, on validation failure
                    // and after either catch.
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationEnd, SyncTypeReservation, DateTime.Now));
                }

                return result;
            }
        }

        /// <summary>
        /// Synchronize a set of reservation policies.
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="reservationPolicyIdList">the set of reservation policy IDs to sync.</param>
        /// <param name="continueOnError">whether to continue syncing reservations on error.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        /// <returns>true if the reservation sync was successful.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static async Task<bool> SynchronizeReservationPolicyAsync(Action<string> logMessage, string[] reservationPolicyIdList, bool continueOnError, bool verbose)
        {
            using (var reservationClient = CafeClientAbstractFactory.ClientFactory.Create<ReservationClient>())
            {
                bool result = false;
                try
                {
                    bool allSuccessful = true;
                    ManagementModelEntities context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationStart, SyncTypeReservationPolicy, DateTime.Now));
                    foreach (string reservationPolicyId in reservationPolicyIdList)
                    {
                        // True once the id is found locally as either kind of policy. Only then is
                        // the remote sync called.
                        bool isASICReservationPolicy = false;
                        var reservationPolicyGuid = new Guid(reservationPolicyId);

                        // First we find out if the RP is a HostReservationPolicy
                        var reservationPolicy = context.HostReservationPolicies.Where(hrp => hrp.id == reservationPolicyGuid && true).SingleOrDefault();
                        // A HostReservationPolicy match skips the second lookup entirely, so an id
                        // present in both sets is treated as the first kind.
                        if (reservationPolicy != null)
                        {
                            isASICReservationPolicy = true;
                        }
                        else
                        {
                            // If it's not a HostReservationPolicy then we try as HostStorageReservationPolicy
                            var reservationPolicyHRP = context.HostStorageReservationPolicies.Where(hrp => hrp.HostStorageReservationPolicyID == reservationPolicyGuid && true).SingleOrDefault();
                            // An id found in neither set marks the run as failed. With
                            // continueOnError the flag stays false and the id is skipped;
                            // otherwise the loop stops.
                            if (reservationPolicyHRP != null)
                            {
                                isASICReservationPolicy = true;
                            }
                            else
                            {
                                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationPolicyNotFound, reservationPolicyId));
                                if (!continueOnError)
                                {
                                    allSuccessful = false;
                                    break;
                                }

                                allSuccessful = false;
                            }
                        }

                        if (isASICReservationPolicy)
                        {
                            try
                            {
                                // Policies are synced one at a time, each awaited with
                                // ConfigureAwait(false) before the next. A failure is logged with
                                // the policy id, and the loop then continues or stops according to
                                // continueOnError.
                                await reservationClient.SyncReservationPolicy(reservationPolicyId).ConfigureAwait(continueOnCapturedContext: false);
                            }
                            catch (Exception ex)
                            {
                                string errorMessage = verbose ? ex.ToString() : ex.Message;
                                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.SingleReservationPolicySyncFailed, reservationPolicyId, errorMessage));
                                if (!continueOnError)
                                {
                                    allSuccessful = false;
                                    break;
                                }

                                allSuccessful = false;
                            }
                        }
                    }

                    // Reflects every id handled. An empty list leaves it true.
                    result = allSuccessful;
                }
                catch (Exception ex)
                {
                    string errorMessage = verbose ? ex.ToString() : ex.Message;
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationPolicySyncFailed, errorMessage));
                }
                finally
                {
                    // Runs on every path, including after the outer catch, so start and end
                    // messages always come in pairs.
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationEnd, SyncTypeReservationPolicy, DateTime.Now));
                }

                return result;
            }
        }

        /// <summary>
        /// Synchronize the Reservation Policies
        /// </summary>
        /// <param name="logMessage">the message logger.</param>
        /// <param name="startPage">the starting page.</param>
        /// <param name="pageSize">the maximum number of objects to page.</param>
        /// <param name="operationTimeoutInSeconds">the client timeout to use for this operation.</param>
        /// <param name="verbose">whether to output the exception details.</param>
        /// <returns>true if the sync was done successfully.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static async Task<bool> SynchronizeReservationPolicyAsync(Action<string> logMessage, int startPage, int pageSize, int operationTimeoutInSeconds, bool verbose)
        {
            using (var reservationClient = CafeClientAbstractFactory.ClientFactory.Create<ReservationClient>())
            {
                bool result = false;
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationStart, SyncTypeReservationPolicy, DateTime.Now));
                try
                {
                    // Same timeout rule as the reservation overload: it applies only when positive
                    // and only if the client has not yet sent a request.
                    TryToSetClientTimeout(operationTimeoutInSeconds, reservationClient);
                    // Unlike the paged reservation sync, no validation follows. Completing this
                    // call is enough to return true.
                    await reservationClient.SyncReservationPolicies(startPage, pageSize);
                    result = true;
                }
                catch (TaskCanceledException)
                {
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationPolicySyncTimeout));
                }
                catch (Exception ex)
                {
                    string errorMessage = verbose ? ex.ToString() : ex.Message;
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ReservationPolicySyncFailed, errorMessage));
                }
                finally
                {
                    logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSynchronizationEnd, SyncTypeReservationPolicy, DateTime.Now));
                }

                return result;
            }
        }

        /// <summary>
        /// This method takes a provisioning group and creates data structure that must be added as extension data to the subtenant
        /// in SSO.
        /// </summary>
        /// <param name="group">The provisioning group for which to build the extension data.</param>
        /// <returns>A Literal map with the extension data collected from the group.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "CAFE json parser requires the boolean values to be lowercase.")]
        public static LiteralMap BuildExtensionDataFromGroup(this ProvisioningGroup group)
        {
            // The prefix is stored as the string form of its Guid id, or null when the group has
            // no prefix. ExtractPrefix reverses this by parsing the Guid and looking the prefix
            // up.
            string hostNamePrefix = group.HostNamePrefix != null ? group.HostNamePrefix.HostnamePrefixID.ToString() : null;

            // The three fixed entries are always present, even when a value is null, so the
            // resulting map is never empty.
            List<Literal> extensionDataEntries = new List<Literal>()
            {
                Literal.Build(CafeKeys.ActiveDirectoryContainerKey, group.AdContainer),
                Literal.Build(CafeKeys.AdministratorEmailKey, group.AdministratorEmail),
                Literal.Build(CafeKeys.MachinePrefixKey, hostNamePrefix),
            };

            // Each group property without a matching complex custom-property entry is appended to
            // this list. Example: with no such match, a group with two properties yields a map of
            // five entries.
            UpdateCustomProperties(group, extensionDataEntries);

            var extensionData = new LiteralMap(extensionDataEntries);

            return extensionData;
        }

        /// <summary>
        /// Sends a ReservationSync event to CAFE
        /// </summary>
        /// <param name="reservations">The reservations to sync</param>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "id")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void SendReservationSyncEvents(List<string> reservations)
        {
            try
            {
                // One broker client sends every event and is disposed after the loop or when an
                // exception leaves the block.
                using (EventBrokerClient ebClient = new EventBrokerClient(CafeClientAbstractFactory.ClientFactory))
                {
                    // Distinct drops repeated ids, so a list with the same reservation twice
                    // produces one event for it.
                    foreach (string reservation in reservations.Distinct())
                    {
                        List<Literal> resData = new List<Literal>()
                        {
                            Literal.Build("providerServiceTypeId", "com.evteto.csp.raldavik.blueprint.service"),
                            Literal.Build("reservationId", reservation)
                        };

                        // The solution context is fetched again for each reservation. Its
                        // certificate subject becomes the event's user name and its tenant the
                        // event's tenant.
                        var solutionContext = CafeClientAbstractFactory.ClientFactory.GetSolutionContext().Result;

                        EventObject syncEvent = new EventObject
                        {
                            Description = string.Format("will sync the reservation with id {0} in CAFE", reservation),
                            EventType = EventType.Status,
                            TargetId = reservation,
                            TargetType = "reservation",
                            EventTopicId = "com.evteto.csp.raldavik.blueprint.service.reservation.sync",
                            Data = new LiteralMap(resData),
                            UserName = solutionContext.Certificate.Subject,
                            SourceType = "com.evteto.csp.raldavik.blueprint.service",
                            SourceIdentity = CafeClientAbstractFactory.CafeId.ToString(),
                            TenantId = solutionContext.Tenant,
                            EventTypeName = string.Empty
                        };

                        // Blocking on .Result sends the events one after another. The returned
                        // event id is not used.
                        var eventObjectId = ebClient.CreateEvent(syncEvent).Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // The first failure ends the whole batch, so later reservations get no event. The
                // exception is logged; if logging itself throws, it is written to the console
                // instead and never rethrown.
                try
                {
                    Logs.WriteException(ex);
                    Logs.WriteTrace("Will no action in case data collection is running.");
                }
                catch (Exception)
                {
                    Console.Write(ex);
                }
            }
        }

        /// <summary>
        /// Sets the HTTP timeout only when the value is positive and differs from the current one.
        /// Example: 300 becomes five minutes. Once the client has sent a request, the setter throws
        /// InvalidOperationException; that is swallowed, and the earlier timeout stays in effect.
        /// </summary>
        private static void TryToSetClientTimeout(int operationTimeoutInSeconds, ReservationClient reservationClient)
        {
            if (operationTimeoutInSeconds > 0)
            {
                TimeSpan newTimeout = TimeSpan.FromSeconds(operationTimeoutInSeconds);
                if (!reservationClient.HttpClient.Timeout.Equals(newTimeout))
                {
                    try
                    {
                        reservationClient.HttpClient.Timeout = newTimeout;
                    }
                    catch (InvalidOperationException)
                    {
                        // once any operation is executed using the HttpClient the timeout cannot be updated again.
                    }
                }
            }
        }

        /// <summary>
        /// Matches this tenant's subtenants to local groups by id and returns the groups no
        /// subtenant matched. A subtenant without a group gets a new local group saved at once. For
        /// a matched pair, updateOppositeDirection false pushes group data to the subtenant, and
        /// true pulls subtenant data into the group.
        /// </summary>
        private static List<ProvisioningGroup> SyncGroupsWithSubtenants(AuthenticationClient authenticationClient, ManagementModelEntities context, Tenant tenant, bool updateOppositeDirection, bool continueOnError, Action<string> logMessage, bool verbose, out bool errorsOccurred)
        {
            errorsOccurred = false;

            int subtenantsCreated = 0;
            int subtenantsUpdated = 0;
            int groupsUpdated = 0;

            var subtenants = authenticationClient.FindSubtenants(tenant.Id).Result.ToList();
            // Only groups of this tenant with GroupType 0 take part. Expand loads the prefix and
            // properties with the groups so the later comparisons see them. ToList materializes a
            // list that matched groups can be removed from.
            var groups = context.ProvisioningGroups.Expand(pg => pg.HostNamePrefix).Expand(pg => pg.ProvisioningGroupProperties).Where(pg => pg.TenantID == tenant.Id && pg.GroupType == 0).ToList();

            foreach (var subtenant in subtenants)
            {
                try
                {
                    // Compares a Guid with the subtenant's nullable id, so a subtenant whose Id is
                    // null matches no group and gets a new group with Guid.Empty as its id.
                    var group = groups.FirstOrDefault(pg => pg.GroupID == subtenant.Id); // check if existing group for subtenant
                    if (group == null)
                    {
                        // create group.
                        group = ConvertSubtenantToGroup(subtenant, tenant, context);
                        AttachCustomProperties(subtenant, context, group);
                        // Saved per created group, so groups created earlier stay saved even if a
                        // later subtenant fails.
                        context.SaveChanges();
                        subtenantsCreated++;
                    }
                    else
                    {
                        // update group and subtenant.
                        if (!updateOppositeDirection)
                        {
                            // UpdateSubtenantData changes the subtenant object in place and
                            // reports whether anything differed; the remote update is sent only
                            // when it did.
                            var updateSubtenant = UpdateSubtenantData(subtenant, group);
                            if (updateSubtenant && !authenticationClient.UpdateSubtenant(group.TenantID, subtenant).Result)
                            {
                                subtenantsUpdated++;
                            }
                        }
                        else
                        {
                            // Pulls name, description, extension fields and custom properties from
                            // the subtenant into the tracked group.
                            var updateGroup = UpdateProvisioningGroupData(context, group, subtenant);
                            if (updateGroup)
                            {
                                // The group is marked as modified before saving so that its
                                // changed scalar fields are sent; otherwise SaveChanges would skip
                                // them.
                                context.UpdateObject(group);
                                context.SaveChanges();
                                groupsUpdated++;
                            }
                        }

                        // Removing each matched group leaves only unmatched ones in the list that
                        // is returned. A group created above was never in the list, so it is not
                        // removed.
                        groups.Remove(group);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are handled per subtenant. With continueOnError the message is logged
                    // and the loop goes on; otherwise throw; rethrows with the original stack and
                    // ends the sync for every tenant.
                    if (continueOnError)
                    {
                        string errorMessage = verbose ? ex.ToString() : ex.Message;
                        logMessage(errorMessage);
                        errorsOccurred = true;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (subtenantsCreated > 0)
            {
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgGroupsCreated, tenant.Id, subtenantsCreated));
            }

            if (subtenantsUpdated > 0)
            {
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSubtenantsUpdated, tenant.Id, subtenantsUpdated));
            }

            if (groupsUpdated > 0)
            {
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSubtenantsUpdated, tenant.Id, groupsUpdated));
            }

            return groups;
        }

        /// <summary>
        /// Creates a remote subtenant with the same id and data for each group the matching step
        /// left over. Wait() blocks per group and wraps failures in AggregateException, so without
        /// verbose the logged message is the wrapper's.
        /// </summary>
        private static void CreateMissingSubtenantsInCafe(AuthenticationClient authenticationClient, Tenant tenant, List<ProvisioningGroup> groupsWithoutMatchingSubtenant, bool continueOnError, Action<string> logMessage, bool verbose, out bool errorsOccurred)
        {
            errorsOccurred = false;

            int subtenantsCreated = 0;
            foreach (var group in groupsWithoutMatchingSubtenant)
            {
                try
                {
                    var subtenant = ConvertGroupToSubtenant(group);
                    authenticationClient.CreateSubtenant(tenant.Id, subtenant).Wait();
                    subtenantsCreated++;
                }
                catch (Exception ex)
                {
                    if (continueOnError)
                    {
                        string errorMessage = verbose ? ex.ToString() : ex.Message;
                        logMessage(errorMessage);
                        errorsOccurred = true;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (subtenantsCreated > 0)
            {
                logMessage(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.MsgSubtenantsCreated, tenant.Id, subtenantsCreated));
            }
        }

        /// <summary>
        /// Builds a new group of type 0 from the subtenant, so the group query in
        /// SyncGroupsWithSubtenants finds it on the next run. Email and AD container come from the
        /// extension data, or are null when missing.
        /// </summary>
        private static ProvisioningGroup ConvertSubtenantToGroup(Subtenant subtenant, Tenant tenant, ManagementModelEntities context)
        {
            var extensionData = subtenant.ExtensionData;

            var group = new ProvisioningGroup
            {
                GroupID = subtenant.Id.HasValue ? subtenant.Id.Value : Guid.Empty,
                GroupType = 0,
                GroupName = subtenant.Name,
                GroupDescription = subtenant.Description,
                TenantID = tenant.Id,

                AdministratorEmail = ExtractAdministratorEmail(extensionData),
                AdContainer = ExtractAdContainer(extensionData),
            };

            // ExtractPrefix also sets the prefix link on the context, so the group must already be
            // tracked through AddToProvisioningGroups when the link is set. It is added here, before
            // that call.
            context.AddToProvisioningGroups(group);
            group.HostNamePrefix = ExtractPrefix(context, group, extensionData);
            return group;
        }

        /// <summary>
        /// Turns each extension entry of class custom property and type "complex" into a new
        /// property row linked to the group. Null extension data adds nothing.
        /// </summary>
        private static void AttachCustomProperties(Subtenant subtenant, ManagementModelEntities context, ProvisioningGroup provisioningGroup)
        {
            if (subtenant.ExtensionData != null)
            {
                var customPropertyEntries = subtenant.ExtensionData.Entries.Where(e => e.Value.ClassId == CafeKeys.CustomPropertyKey && e.Value.PropertyType == "complex");
                foreach (var entry in customPropertyEntries)
                {
                    var provisioningGroupProperty = ExtractProvisioningGroupProperty(entry);

                    context.AddToProvisioningGroupProperties(provisioningGroupProperty);
                    context.AttachIfNeeded(ManagementModelEntities.ProvisioningGroupPropertiesEntitySetName, provisioningGroupProperty);
                    // The navigation property keeps the in-memory objects consistent, and SetLink
                    // records the relation in the context so SaveChanges stores the property under
                    // this group.
                    provisioningGroupProperty.ProvisioningGroup = provisioningGroup;
                    context.SetLink(provisioningGroupProperty, p => p.ProvisioningGroup, provisioningGroup);
                }
            }
        }

        /// <summary>
        /// Reads the nested "value", "encrypted" and "prompt-user" fields of one custom-property
        /// entry. Missing fields leave the value null and both flags false; prompt-user becomes
        /// IsRuntime.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "CAFE json parser requires the boolean values to be lowercase.")]
        private static ProvisioningGroupProperty ExtractProvisioningGroupProperty(Literal entry)
        {
            string propertyValue = null;
            bool encypted = false;
            bool promptUser = false;
            if (entry.Value != null && entry.Value.Values != null && entry.Value.Values.Entries != null)
            {
                var valueField = entry.Value.Values.Entries.Where(e => e.Key == "value").FirstOrDefault();
                if (valueField != null && valueField.Value != null && valueField.Value.PropertyValue != null)
                {
                    propertyValue = valueField.Value.PropertyValue.ToString();
                }

                var encryptedField = entry.Value.Values.Entries.Where(e => e.Key == "encrypted").FirstOrDefault();
                // Both strings are lowercased before comparing, so "True", "TRUE" and "true" all
                // read as true and any other text reads as false.
                if (encryptedField != null && encryptedField.Value != null && encryptedField.Value.PropertyValue != null)
                {
                    // Have to do this due to CAFE json parser requirements for lowercase but because true != True is !encryptedField.Value.PropertyValue
                    encypted = encryptedField.Value.PropertyValue.ToString().ToLowerInvariant() == true.ToString().ToLowerInvariant();
                }

                var promptUserField = entry.Value.Values.Entries.Where(e => e.Key == "prompt-user").FirstOrDefault();
                if (promptUserField != null && promptUserField.Value != null && promptUserField.Value.PropertyValue != null)
                {
                    // Have to do this due to CAFE json parser requirements for lowercase but because true != True is !promptUserField.Value.PropertyValue
                    promptUser = promptUserField.Value.PropertyValue.ToString().ToLowerInvariant() == true.ToString().ToLowerInvariant();
                }
            }

            var provisioningGroupProperty = new ProvisioningGroupProperty
            {
                PropertyName = entry.Key,
                PropertyValue = propertyValue,
                IsEncrypted = encypted,
                IsRuntime = promptUser
            };

            return provisioningGroupProperty;
        }

        /// <summary>
        /// Returns the text of the first entry under the administrator email key, or null when the
        /// map, the entry or its value is missing.
        /// </summary>
        private static string ExtractAdministratorEmail(LiteralMap extensionData)
        {
            string administratorEmail = null;

            if (extensionData != null)
            {
                var administratorEmailField = extensionData.Entries.Where(entry => entry.Key == CafeKeys.AdministratorEmailKey).FirstOrDefault();
                if (administratorEmailField != null && administratorEmailField.Value != null && administratorEmailField.Value.PropertyValue != null)
                {
                    administratorEmail = administratorEmailField.Value.PropertyValue.ToString();
                }
            }

            return administratorEmail;
        }

        /// <summary>
        /// Same lookup rule as the email extraction, for the AD container key.
        /// </summary>
        private static string ExtractAdContainer(LiteralMap extensionData)
        {
            string adContainer = null;

            if (extensionData != null)
            {
                var adContainerField = extensionData.Entries.Where(entry => entry.Key == CafeKeys.ActiveDirectoryContainerKey).FirstOrDefault();
                if (adContainerField != null && adContainerField.Value != null && adContainerField.Value.PropertyValue != null)
                {
                    adContainer = adContainerField.Value.PropertyValue.ToString();
                }
            }

            return adContainer;
        }

        /// <summary>
        /// Parses the prefix entry as a Guid and looks it up in the context. A value that is
        /// missing, unparsable or unknown returns null and leaves the group's link untouched. A
        /// prefix that is found is attached and linked to the group, which must already be tracked.
        /// </summary>
        private static HostNamePrefix ExtractPrefix(ManagementModelEntities context, ProvisioningGroup provisioningGroup, LiteralMap extensionData)
        {
            HostNamePrefix extractedPrefix = null;

            if (extensionData != null)
            {
                var machinePrefixField = extensionData.Entries.Where(entry => entry.Key == CafeKeys.MachinePrefixKey).FirstOrDefault();
                if (machinePrefixField != null && machinePrefixField.Value != null && machinePrefixField.Value.PropertyValue != null)
                {
                    string stringValue = machinePrefixField.Value.PropertyValue.ToString();
                    Guid hostNamePrefixId;
                    bool isParsed = Guid.TryParse(stringValue, out hostNamePrefixId);

                    // i.e. else - not a Guid - no point in looking for it.
                    if (isParsed)
                    {
                        // Runs a query against the context for every call, so each subtenant with
                        // a prefix costs one lookup.
                        extractedPrefix = context.HostNamePrefixes.Where(p => p.HostnamePrefixID == hostNamePrefixId).FirstOrDefault();
                    }

                    if (extractedPrefix != null)
                    {
                        context.AttachIfNeeded(ManagementModelEntities.HostNamePrefixesEntitySetName, extractedPrefix);
                        context.SetLink(provisioningGroup, group => group.HostNamePrefix, extractedPrefix);
                    }
                }
            }

            return extractedPrefix;
        }

        /// <summary>
        /// Starts from a subtenant that carries only the group's id. Because its extension data is
        /// null, UpdateSubtenantData fills in name, description and a full extension map built from
        /// the group.
        /// </summary>
        private static Subtenant ConvertGroupToSubtenant(ProvisioningGroup group)
        {
            var subtenant = new Subtenant { Id = group.GroupID };
            var hasChanged = UpdateSubtenantData(subtenant, group);
            return subtenant;
        }

        private static bool UpdateSubtenantData(Subtenant subtenant, ProvisioningGroup group)
        {
            bool hasChanged = false;

            if (subtenant.Name != group.GroupName)
            {
                subtenant.Name = group.GroupName;
                hasChanged = true;
            }

            if (subtenant.Description != group.GroupDescription)
            {
                subtenant.Description = group.GroupDescription;
                hasChanged = true;
            }

            // The update call is placed before the || so that it always runs. Written as
            // hasChanged || UpdateExtensionData(...), it would be skipped once the name or
            // description had changed.
            hasChanged = UpdateExtensionData(subtenant, group) || hasChanged;
            return hasChanged;
        }

        /// <summary>
        /// The pull direction, mirroring UpdateSubtenantData: the group takes the subtenant's name
        /// and description, and then its extension fields are compared.
        /// </summary>
        private static bool UpdateProvisioningGroupData(ManagementModelEntities context, ProvisioningGroup group, Subtenant subtenant)
        {
            bool hasChanged = false;

            if (group.GroupName != subtenant.Name)
            {
                group.GroupName = subtenant.Name;
                hasChanged = true;
            }

            if (group.GroupDescription != subtenant.Description)
            {
                group.GroupDescription = subtenant.Description;
                hasChanged = true;
            }

            // Again the call comes first so the extension data is always processed, even when name
            // or description already changed.
            hasChanged = UpdateProvisioningGroupExtensionData(context, group, subtenant) || hasChanged;
            return hasChanged;
        }

        private static bool UpdateExtensionData(Subtenant subtenant, ProvisioningGroup group)
        {
            bool hasChanged = false;

            // A null or empty map is replaced wholesale by one built from the group, which counts
            // as a change.
            if (subtenant.ExtensionData == null || subtenant.ExtensionData.Entries.Count == 0)
            {
                subtenant.ExtensionData = BuildExtensionDataFromGroup(group);
                hasChanged = true;
            }
            else
            {
                // Only entries already present under the three fixed keys are updated; a fixed key
                // absent from the map is not added. Example: a map holding only the email key
                // never gains a container or prefix entry here.
                foreach (var entry in subtenant.ExtensionData.Entries)
                {
                    if (entry.Key == CafeKeys.ActiveDirectoryContainerKey)
                    {
                        hasChanged = UpdateStringLiteralEntry(entry, group.AdContainer) || hasChanged;
                    }

                    if (entry.Key == CafeKeys.AdministratorEmailKey)
                    {
                        hasChanged = UpdateStringLiteralEntry(entry, group.AdministratorEmail) || hasChanged;
                    }

                    if (entry.Key == CafeKeys.MachinePrefixKey)
                    {
                        string hostNamePrefix = group.HostNamePrefix != null ? group.HostNamePrefix.HostnamePrefixID.ToString() : null;
                        hasChanged = UpdateStringLiteralEntry(entry, hostNamePrefix) || hasChanged;
                    }
                }

                // Appends entries for group properties missing from the map and updates the ones
                // present. Custom entries with no matching group property are left in place.
                hasChanged = UpdateCustomProperties(group, subtenant.ExtensionData.Entries) || hasChanged;
            }

            return hasChanged;
        }

        private static bool UpdateProvisioningGroupExtensionData(ManagementModelEntities context, ProvisioningGroup group, Subtenant subtenant)
        {
            bool hasChanged = false;

            // An empty or missing map clears the container, email, prefix and custom properties on
            // the group, setting hasChanged only for fields that held something.
            if (subtenant.ExtensionData == null || subtenant.ExtensionData.Entries.Count == 0)
            {
                // clear the fields in provisioning group.
                if (!string.IsNullOrEmpty(group.AdContainer))
                {
                    group.AdContainer = null;
                    hasChanged = true;
                }

                if (!string.IsNullOrEmpty(group.AdministratorEmail))
                {
                    group.AdministratorEmail = null;
                    hasChanged = true;
                }

                if (group.HostNamePrefix != null)
                {
                    group.HostNamePrefix = null;
                    hasChanged = true;
                }

                if (group.ProvisioningGroupProperties.Count() != 0)
                {
                    group.ProvisioningGroupProperties.Clear();
                    hasChanged = true;
                }
            }
            else
            {
                var adContainer = subtenant.ExtensionData.Entries.Where(e => e.Key == CafeKeys.ActiveDirectoryContainerKey).FirstOrDefault();
                // A present entry with a value overwrites the group's container when the text
                // differs. An absent entry or null value clears a non-empty container.
                if (adContainer != null && adContainer.Value.PropertyValue != null)
                {
                    if (group.AdContainer != adContainer.Value.PropertyValue.ToString())
                    {
                        group.AdContainer = adContainer.Value.PropertyValue.ToString();
                        hasChanged = true;
                    }
                }
                else if (!string.IsNullOrEmpty(group.AdContainer))
                {
                    group.AdContainer = null;
                    hasChanged = true;
                }

                var adminEmail = subtenant.ExtensionData.Entries.Where(e => e.Key == CafeKeys.AdministratorEmailKey).FirstOrDefault();
                // Email follows the same rule as the container: copy when different, clear when
                // the entry or its value is missing.
                if (adminEmail != null && adminEmail.Value.PropertyValue != null)
                {
                    if (group.AdministratorEmail != adminEmail.Value.PropertyValue.ToString())
                    {
                        group.AdministratorEmail = adminEmail.Value.PropertyValue.ToString();
                        hasChanged = true;
                    }
                }
                else if (!string.IsNullOrEmpty(group.AdministratorEmail))
                {
                    group.AdministratorEmail = null;
                    hasChanged = true;
                }

                // ExtractPrefix also records the group-to-prefix link in the context whenever it
                // finds a prefix, independent of the checks below.
                HostNamePrefix hostNamePrefix = ExtractPrefix(context, group, subtenant.ExtensionData);

                // The group's prefix property is replaced only when both sides have a prefix and
                // the ids differ. When the subtenant has none, the group keeps its current one.
                if (group.HostNamePrefix != null && hostNamePrefix != null)
                {
                    // replace the prefix
                    if (group.HostNamePrefix.HostnamePrefixID != hostNamePrefix.HostnamePrefixID)
                    {
                        group.HostNamePrefix = hostNamePrefix;
                        hasChanged = true;
                    }
                }

                // Called first in the expression so custom properties are always processed
                // whatever happened above.
                hasChanged = UpdateProvisioningGroupCustomProperties(context, group, subtenant) || hasChanged;
            }

            return hasChanged;
        }

        /// <summary>
        /// Runs UpdateCustomProperty for each group property, calling it before the || so every
        /// property is processed. The result is true if any entry was changed or added.
        /// </summary>
        private static bool UpdateCustomProperties(ProvisioningGroup group, IList<Literal> entries)
        {
            bool hasChanged = false;

            foreach (var groupProperty in group.ProvisioningGroupProperties)
            {
                hasChanged = UpdateCustomProperty(groupProperty, entries) || hasChanged;
            }

            return hasChanged;
        }

        private static bool UpdateProvisioningGroupCustomProperties(ManagementModelEntities context, ProvisioningGroup group, Subtenant subtenant)
        {
            bool hasChanged = false;
            // Acts only when the group already has properties: it deletes them all, re-adds the
            // subtenant's custom entries and always reports a change. A group with no properties
            // gains none here, even if the subtenant carries some.
            if (group.ProvisioningGroupProperties.Count() != 0)
            {
                foreach (var groupProperty in group.ProvisioningGroupProperties)
                {
                    context.DeleteObject(groupProperty);
                }

                AttachCustomProperties(subtenant, context, group);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Finds the complex custom-property entry whose key equals the property name. If it exists
        /// with a nested map, its three fields are brought in line with the group property;
        /// otherwise a new entry is built and appended.
        /// </summary>
        private static bool UpdateCustomProperty(ProvisioningGroupProperty groupProperty, IList<Literal> entries)
        {
            bool hasChanged = false;

            var customPropertyEntry = entries.Where(e => e.Key == groupProperty.PropertyName && e.Value.PropertyType == "complex" && e.Value.ClassId == CafeKeys.CustomPropertyKey).FirstOrDefault();
            if (customPropertyEntry != null && customPropertyEntry.Value != null && customPropertyEntry.Value.Values != null && customPropertyEntry.Value.Values.Entries != null)
            {
                bool changedValueField = UpdateCutomPropertyValueField(groupProperty, customPropertyEntry);
                bool changedEncryptedField = UpdateCutomPropertyEncriptedField(groupProperty, customPropertyEntry);
                bool changedPromptUserField = UpdateCutomPropertyPromptUserField(groupProperty, customPropertyEntry);
                // Each field update runs into its own variable before the values are combined, so
                // all three fields are updated even when the first one already changed.
                hasChanged = changedValueField || changedEncryptedField || changedPromptUserField;
            }
            else
            {
                // If not found, create the custom property and add it to the entries
                customPropertyEntry = new Literal
                {
                    Key = groupProperty.PropertyName,
                    Value = new LiteralValue
                    {
                        PropertyType = "complex",
                        ClassId = CafeKeys.CustomPropertyKey,
                        Values = new LiteralMap()
                    }
                };

                // The three calls fill the empty nested map of the new entry. Their results are
                // ignored because appending the entry already counts as a change.
                UpdateCutomPropertyValueField(groupProperty, customPropertyEntry);
                UpdateCutomPropertyEncriptedField(groupProperty, customPropertyEntry);
                UpdateCutomPropertyPromptUserField(groupProperty, customPropertyEntry);

                entries.Add(customPropertyEntry);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Compares plain text on both sides. The remote value is unscrambled when typed
        /// "secureString", and the group value when IsEncrypted is set. On a difference, the
        /// unscrambled group value is written and the field's type is left as it was.
        /// </summary>
        private static bool UpdateCutomPropertyValueField(ProvisioningGroupProperty groupProperty, Literal customPropertyEntry)
        {
            bool hasChanged = false;

            var valueField = customPropertyEntry.Value.Values.Entries.Where(e => e.Key == "value").FirstOrDefault();
            if (valueField != null)
            {
                string customPropertyValue = valueField.Value.PropertyValue.ToString();
                customPropertyValue = valueField.Value.PropertyType == "secureString" ? ScramblerHelpersClient.Unscramble(customPropertyValue) : customPropertyValue;
                string groupPropertyValue = groupProperty.IsEncrypted ? ScramblerHelpersClient.Unscramble(groupProperty.PropertyValue) : groupProperty.PropertyValue;
                if (customPropertyValue != groupPropertyValue)
                {
                    valueField.Value.PropertyValue = groupPropertyValue;
                    hasChanged = true;
                }
            }
            else
            {
                // A new value field carries the unscrambled group value, with type "secureString"
                // for an encrypted property and "string" otherwise.
                string nextGroupPropertyValue = groupProperty.IsEncrypted ? ScramblerHelpersClient.Unscramble(groupProperty.PropertyValue) : groupProperty.PropertyValue;
                string nextPropertyType = groupProperty.IsEncrypted ? "secureString" : "string";
                valueField = Literal.Build("value", nextGroupPropertyValue, nextPropertyType);
                customPropertyEntry.Value.Values.Entries.Add(valueField);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Keeps the "encrypted" field equal to IsEncrypted as a lowercase string. Example: a
        /// remote "True" with IsEncrypted true gives "true" == "true", so nothing changes. A
        /// missing field is added as a "boolean" literal.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "CAFE json parser requires the boolean values to be lowercase.")]
        private static bool UpdateCutomPropertyEncriptedField(ProvisioningGroupProperty groupProperty, Literal customPropertyEntry)
        {
            bool hasChanged = false;

            var encriptedField = customPropertyEntry.Value.Values.Entries.Where(e => e.Key == "encrypted").FirstOrDefault();
            if (encriptedField != null)
            {
                // Must lower case the strigified versions because json field must be lower case but .Net doesn't know that.
                string customPropertyEncrypted = encriptedField.Value.PropertyValue.ToString().ToLowerInvariant();
                if (customPropertyEncrypted != groupProperty.IsEncrypted.ToString().ToLowerInvariant())
                {
                    encriptedField.Value.PropertyValue = groupProperty.IsEncrypted.ToString().ToLowerInvariant();
                    hasChanged = true;
                }
            }
            else
            {
                encriptedField = Literal.Build("encrypted", groupProperty.IsEncrypted.ToString().ToLowerInvariant(), "boolean");
                customPropertyEntry.Value.Values.Entries.Add(encriptedField);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Same rule as the encrypted field, applied to "prompt-user" and IsRuntime.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "CAFE json parser requires the boolean values to be lowercase.")]
        private static bool UpdateCutomPropertyPromptUserField(ProvisioningGroupProperty groupProperty, Literal customPropertyEntry)
        {
            bool hasChanged = false;

            var promptUserField = customPropertyEntry.Value.Values.Entries.Where(e => e.Key == "prompt-user").FirstOrDefault();
            if (promptUserField != null)
            {
                // Must lower case the strigified versions because json field must be lower case but .Net doesn't know that.
                string customPropertyPromptUser = promptUserField.Value.PropertyValue.ToString().ToLowerInvariant();
                if (customPropertyPromptUser != groupProperty.IsRuntime.ToString().ToLowerInvariant())
                {
                    promptUserField.Value.PropertyValue = groupProperty.IsRuntime.ToString().ToLowerInvariant();
                    hasChanged = true;
                }
            }
            else
            {
                promptUserField = Literal.Build("prompt-user", groupProperty.IsRuntime.ToString().ToLowerInvariant(), "boolean");
                customPropertyEntry.Value.Values.Entries.Add(promptUserField);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Sets an entry to newValue and reports whether it differed, comparing the old value's
        /// string form. Example: old "a" and new null set the value to null and return true. An
        /// entry with no value gets a new "string" value.
        /// </summary>
        private static bool UpdateStringLiteralEntry(Literal entry, string newValue)
        {
            bool hasChanged = false;

            if (entry.Value != null)
            {
                string oldValue = entry.Value.PropertyValue != null ? entry.Value.PropertyValue.ToString() : null;
                if (oldValue != newValue)
                {
                    entry.Value.PropertyValue = newValue;
                    hasChanged = true;
                }
            }
            else
            {
                entry.Value = new LiteralValue { PropertyType = "string", PropertyValue = newValue };
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// CAFE extension data keys.
        /// </summary>
        private static class CafeKeys
        {
            /// <summary>
            /// Keys are matched by exact, case-sensitive string equality throughout. Changing a
            /// value means maps written under the old key are no longer recognized.
            /// </summary>
            public const string ActiveDirectoryContainerKey = "raldavik-ad-container";
            public const string AdministratorEmailKey = "raldavik-manager-emails";
            public const string MachinePrefixKey = "raldavik-machine-prefix";
            public const string CustomPropertyKey = "raldavik-custom-property";
        }
    }
}
