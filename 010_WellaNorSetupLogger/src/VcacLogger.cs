/*
 * Appends timestamped text lines to a log file whose folder and name are set in the constructor.
 * The one-argument overload passes null to the two-argument method, which builds the line and then
 * takes a semaphore shared by every instance. While holding it, the method creates the file if it
 * is absent and appends the line. Access, I/O, state, semaphore and argument errors raised inside
 * that block are rethrown as VcacConfigurationException.
 */
using System;
using WellaNor.Setup.Exceptions;
using System.Threading;
using System.Text;
using System.Globalization;
using System.IO;

namespace WellaNor.Setup.Logger
{
    public class VcacLogger
    {
        private string logPath = string.Empty;
        private string logFileName = string.Empty;
        private string fullLogFileName = string.Empty;

        /// <summary>
        /// Because this is static, all loggers in the process share it, and a count of 1 lets only
        /// one thread write at a time.
        /// </summary>
        private static Semaphore locking = new Semaphore(1, 1);

        // ------------------------------  public methods --------------------------

        public VcacLogger(string logPath, string fileName)
        {
            this.logPath = logPath;
            this.logFileName = fileName;
        }

        /// <summary>
        /// Log messages
        /// Null or empty logInformation is ignored
        /// </summary>
        /// <param name="logInformation"></param>
        public void LogConfigurationMessage(string logInformation)
        {
          LogConfigurationMessage(logInformation,null);
        }

      /// <summary>
      /// Log messages
      /// Null or empty logInformation is ignored
      /// Argument outputType is one of CONFIG_OUTPUT_TYPE, or null for no type
      /// </summary>
      /// <param name="logInformation"></param>
      /// <param name="outputType"></param>
      public void LogConfigurationMessage(string logInformation, CONFIG_OUTPUT_TYPE? outputType)
      {
        if (string.IsNullOrEmpty(logInformation))
        { return; }

        // This is recomputed on every call, outside the lock. A null path or name makes
        // Path.Combine throw here, where the catches below do not wrap it.
        this.fullLogFileName = System.IO.Path.Combine(this.logPath, this.logFileName);

        StringBuilder displayMessage = new StringBuilder();

        if (!outputType.HasValue)
        {
          // The timestamp layout comes from a resource string. With no type, a line reads
          // "<timestamp> :message", with no space before the message.
          displayMessage.Append(string.Format(CultureInfo.CurrentCulture, "{0} :",
                                              DateTime.Now.ToString(ConfigurationLoggerResource.ResourceManager.GetString("ConfigurationToolApplicationWizardVcacLogEntryTemplate"),
                                                                CultureInfo.CurrentCulture)
                                                               ));
        }
        else
        {
          // The enum name comes first, so an error entry starts "ERROR : <timestamp> :".
          displayMessage.Append(string.Format(CultureInfo.CurrentCulture, "{0} : {1} :",outputType.ToString(),
                                              DateTime.Now.ToString(ConfigurationLoggerResource.ResourceManager.GetString("ConfigurationToolApplicationWizardVcacLogEntryTemplate"),
                                                                CultureInfo.CurrentCulture)
                                                              ));
        }
        displayMessage.Append(logInformation);

        try
        {
          try
          {
            locking.WaitOne();

            if (!System.IO.File.Exists(this.fullLogFileName))
            {
              // Closing the stream returned by File.Create releases the handle before AppendText
              // reopens the file.
              System.IO.File.Create(this.fullLogFileName).Close();
            }

            using (System.IO.StreamWriter sw = System.IO.File.AppendText(this.fullLogFileName))
            {
              sw.WriteLine(displayMessage.ToString());
            }
          }
          catch (UnauthorizedAccessException uae)
          {
            // Only the message is kept, so the original exception type and stack trace are lost.
            // Exception types not listed here pass through unchanged.
            throw new VcacConfigurationException(uae.Message);
          }
          catch (InvalidOperationException ioe)
          {
            throw new VcacConfigurationException(ioe.Message);
          }
          catch (IOException ioe)
          {
            throw new VcacConfigurationException(ioe.Message);
          }
          catch (AbandonedMutexException ame)
          {
            throw new VcacConfigurationException(ame.Message);
          }
          catch (ArgumentException ae)
          {
            throw new VcacConfigurationException(ae.Message);
          }
        }
        finally
        {
          // This runs after a failed write as well, so a rethrown exception still releases the
          // semaphore for the next caller.
          locking.Release();
        }

      }

    }
}
