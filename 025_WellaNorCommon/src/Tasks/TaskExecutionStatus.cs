/*
 * Lists a task's execution states: idle, executing, or one of four distinct timeout kinds.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public enum TaskExecutionStatus
    {
        Idle,
        Executing,
        IdleTimeout,
        NonExistentResourcesTimeout,
        ExecutionTimeout,
        StatusUpdateTimeout
    }
}
