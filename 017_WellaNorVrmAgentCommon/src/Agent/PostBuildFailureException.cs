using System;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// The machine was created but a step after that failed; the machine keeps its identity so it
    /// can be cleaned up.
    /// </summary>
    [Serializable]
    public class PostBuildFailureException : Exception
    {
        public PostBuildFailureException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PostBuildFailureException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
