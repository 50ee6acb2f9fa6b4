/*
 * Stops third-party components and later puts them back the way they were found. The constructor
 * records, for every component in Utility.ThirdPartyComponents, whether it is running at that
 * moment. StopThirdPartyComponents and Dispose both read that one record, so the expected order
 * is: construct, stop, then dispose (for example, with a using block). Components that were not
 * running at construction are never touched. A failure to stop or start is only passed to the
 * optional logger and never thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
namespace EvteTo.RaldaVik.ComponentHelper
{
   using EvteTo.RaldaVik.Utilities;

   [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
   public class ComponentStateManager : IDisposable
   {
      private Action<string> logger;
      private bool skipInitialStateRecovery;
      /// <summary>
      /// Captured once in the parameterless constructor and never refreshed. ToDictionary throws if
      /// the component list holds two equal entries.
      /// </summary>
      private Dictionary<ThirdPartyComponent, bool> thirdPartyComponentInitialState;

      public ComponentStateManager()
      {
         this.thirdPartyComponentInitialState = Utility.ThirdPartyComponents.ToDictionary(component => component, component => component.IsRunning);
      }

      public ComponentStateManager(Action<string> logger)
         : this()
      {
         // A null logger is allowed; LogMessage then silently drops every message.
         this.logger = logger;
      }

      public ComponentStateManager(Action<string> logger, bool skipInitialStateRecovery)
         : this(logger)
      {
         // When true, Dispose leaves the stopped components stopped.
         this.skipInitialStateRecovery = skipInitialStateRecovery;
      }

      public void StopThirdPartyComponents()
      {
         string invokeErrorMessage;

         foreach (var thirdPartyComponentState in this.thirdPartyComponentInitialState)
         {
            bool invokeSuccessfull;

            // Only components recorded as running are stopped, so the restart in
            // RecoveryComponentInitialState acts on exactly the same set.
            if (thirdPartyComponentState.Value) // Is running
            {
               // A failed stop does not end the loop; the remaining components are still tried.
               invokeSuccessfull = thirdPartyComponentState.Key.TryStop(out invokeErrorMessage);

               if (invokeSuccessfull)
               {
                  this.LogMessage(Resources.ThirdPartyComponentSuccessStop.FormatString(thirdPartyComponentState.Key.Name));
               }
               else
               {
                  this.LogMessage(Resources.ThirdPartyComponentFailedToStop.FormatString(thirdPartyComponentState.Key.Name, invokeErrorMessage));
               }
            }
         }
      }

      [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly"), SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
      public void Dispose()
      {
         if (!this.skipInitialStateRecovery)
         {
            this.RecoveryComponentInitialState();
         }
      }

      private void LogMessage(string message)
      {
         if (this.logger != null)
         {
            this.logger.Invoke(message);
         }
      }

      private void RecoveryComponentInitialState()
      {
         string invokeErrorMessage;

         foreach (var thirdPartyComponentState in this.thirdPartyComponentInitialState)
         {
            bool invokeSuccessfull;

            // The record is not updated by StopThirdPartyComponents, so a component whose stop
            // failed still gets TryStart here.
            if (thirdPartyComponentState.Value) // Is running
            {
               invokeSuccessfull = thirdPartyComponentState.Key.TryStart(out invokeErrorMessage);

               if (invokeSuccessfull)
               {
                  this.LogMessage(Resources.ThirdPartyComponentSuccessStart.FormatString(thirdPartyComponentState.Key.Name));
               }
               else
               {
                  this.LogMessage(Resources.ThirdPartyComponentFailedToStart.FormatString(thirdPartyComponentState.Key.Name, invokeErrorMessage));
               }
            }
         }
      }
   }
}
