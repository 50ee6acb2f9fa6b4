/*
 * Disposable contract with one operation taking a machine name.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    using System;

    public interface ICustomizeMachineService : IDisposable
    {
        void MachineName(string name);
    }
}
