/*
 * Serializable exception whose single constructor just forwards a message to Exception.
 */
using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    [Serializable]
    public class ImportOvfException : Exception
    {
        public ImportOvfException(string Message) : base(Message) { }
    }
}
