/*
 * ThirdPartyComponent defines what every component offers: installed and running checks, plus
 * start and stop calls that report failure as false with a message instead of throwing.
 * ThirdPartyServiceComponent implements all four over a Windows service through ServiceHelper. A
 * subclass therefore only supplies ServiceName, along with Name and ComponentType as the Log
 * Insight classes do.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.RaldaVik.ComponentHelper
{
   using EvteTo.RaldaVik.Utilities;

   public abstract class ThirdPartyComponent : ComponentInfo
   {
      public abstract bool IsInstalled
      {
         get;
      }

      public abstract bool IsRunning
      {
         get;
      }

      // This methods return true if called methods succeeded, and false if they failed.
      // If false returned, you can get error message from 'errorMessage' out parameter
      public abstract bool TryStart(out string errorMessage);

      public abstract bool TryStop(out string errorMessage);
   }

   public abstract class ThirdPartyServiceComponent : ThirdPartyComponent
   {
      public abstract string ServiceName
      {
         get;
      }

      public override bool IsInstalled
      {
         get
         {
            // Asked anew on every read; nothing is cached, so two reads can differ.
            return ServiceHelper.IsWindowsServiceInstalled(this.ServiceName);
         }
      }

      public override bool IsRunning
      {
         get
         {
            return ServiceHelper.IsWindowsServiceRunning(this.ServiceName);
         }
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public override bool TryStart(out string errorMessage)
      {
         // Set first so that on success the caller receives null.
         errorMessage = null;
         try
         {
            ServiceHelper.StartWindowsService(this.ServiceName);
            return true;
         }
         catch (Exception error)
         {
            // GetBaseException walks to the innermost exception, so a wrapped service error
            // reports its own message rather than the wrapper's.
            errorMessage = error.GetBaseException().Message;
            return false;
         }
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public override bool TryStop(out string errorMessage)
      {
         errorMessage = null;
         try
         {
            ServiceHelper.StopWindowsService(this.ServiceName);
            return true;
         }
         catch (Exception error)
         {
            // The stop and start paths catch in the same way, so callers see the same shape of
            // message from either.
            errorMessage = error.GetBaseException().Message;
            return false;
         }
      }
   }
}
