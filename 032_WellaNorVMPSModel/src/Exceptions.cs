/*
 * Holds a nested serializable exception type whose only constructor passes a message to Exception.
 */
using System;

namespace WellaNor.VMPS.Model
{
    public class Exceptions
    {
        [Serializable]
        public class EmailNotFoundException : Exception
        {
            public EmailNotFoundException(string Message) 
                :base (Message)
            {
                
            }
        }
    }
}
