using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WellaNor.Setup.Exceptions;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// Contains methods to help determine the current configuration status of the installation.
    /// </summary>
    public class ConfigurationStatusHelpers
    {
        #region Members

        /// <summary>
        /// Plain Queue, not a concurrent collection: every access goes through a lock on this
        /// instance, which is also the lock object, so it must never be reassigned.
        /// </summary>
        private Queue<string> configurationOutputQueue = new Queue<string>();

        #endregion
        #region Methods

        /// <summary>
        /// Pushes a string message to a concurrent configuration output queue
        /// </summary>
        /// <param name="message">The string message to write to the configuration output queue</param>
        public void PushMessage(string message)
        {
            // A null message is enqueued as is and later appends nothing but its newline.
            lock (configurationOutputQueue)
            {
                configurationOutputQueue.Enqueue(message);
            }
        }


        /// <summary>
        /// Pops off all messages on the queue, one per line. If no message exists an empty string is returned
        /// </summary>
        /// <returns>The messages on the concurrent configuration output queue, or an empty string</returns>
        public string PopMessage()
        {
            StringBuilder messages;
            // Draining under one lock means messages pushed meanwhile wait, so none is split
            // between two calls.
            lock (configurationOutputQueue)
            {
                messages = new StringBuilder();
                // IsQueueEmpty takes the same lock again; Monitor locks are re-entrant, so this
                // does not deadlock.
                while (IsQueueEmpty() == false)
                {
                    messages.Append(configurationOutputQueue.Dequeue());
                    // Every message, including the last, ends with a newline; an empty queue
                    // yields an empty string.
                    messages.Append(Environment.NewLine);
                }
            }
            return messages.ToString();
        }

        /// <summary>
        /// Indicates if the queue is empty
        /// </summary>
        /// <returns>True or false</returns>
        public bool IsQueueEmpty()
        {
            bool output;
            lock (configurationOutputQueue)
            {
                output = configurationOutputQueue.Count <= 0;
            }
            return output;
        }
        #endregion
    }
}
