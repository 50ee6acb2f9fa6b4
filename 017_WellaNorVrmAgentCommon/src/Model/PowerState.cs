/*
 * Power state of a vm, with unknown when neither on nor off applies.
 */
using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Vm power state.
    /// </summary>
    [Serializable]
    public enum PowerState
    {
        poweredOn,
        poweredOff,
        unknown
    }
}
