namespace EvteTo.RaldaVik.Installation.Common
{
    /// <summary>
    /// Null-safe invokers for the installer's notification delegates, so callers need not check for
    /// subscribers.
    /// </summary>
    public static class InstallationExtensions
    {
        /// <summary>
        /// Callback for notifying user of an error
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="message"></param>
        public static void Call(this NotifyUserEventHandler handler, string message)
        {
            // With no subscriber the message is silently dropped.
            if (handler != null)
            {
                handler(message);
            }
        }

        /// <summary>
        /// Callback for notifying debugger of an event
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="message"></param>
        public static void Call(this NotifyDebuggerEventHandler handler, string message)
        {
            if (handler != null)
            {
                handler(message);
            }
        }

        /// <summary>
        /// This callback is invoked a problem has occurred during
        /// the installation process which should be communicated
        /// to the user.
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="message"></param>
        public static void Call(this NotifyInstallErrorEventHandler handler, string message)
        {
            if (handler != null)
            {
                handler(message);
            }
        }
    }
}
