/*
 * Extends the clone request data with settings for waiting on guest customization: whether to
 * wait, how long to wait, and whether to go on after the timeout. It always uses the two-argument
 * base constructor, so CloneType, SnapshotId and SnapshotName stay at null, 0 and null.
 */
using System;
using WellaNor.Vrm.Agent.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereCustomizeRequestData : VSphereCloneRequestData
    {
        /// <summary>
        /// These fields are readonly and set only in the constructor, so each instance keeps the
        /// settings it was created with.
        /// </summary>
        private readonly bool waitForCustomizeToComplete;
        private readonly TimeSpan waitForCustomizeToCompleteTimeout;
        private readonly bool continueOnTimeout;

        public VSphereCustomizeRequestData(VSphereVirtualMachine machine, VSphereVirtualMachine template,
                                           bool waitForCustomizeToComplete, TimeSpan waitForCustomizeToCompleteTimeout,
                                           bool continueOnTimeout)
            : base(machine, template)
        {
            this.waitForCustomizeToComplete = waitForCustomizeToComplete;
            this.waitForCustomizeToCompleteTimeout = waitForCustomizeToCompleteTimeout;
            this.continueOnTimeout = continueOnTimeout;
        }

        public bool WaitForCustomizeToComplete
        {
            get { return waitForCustomizeToComplete; }
        }

        public TimeSpan WaitForCustomizeToCompleteTimeout
        {
            get { return waitForCustomizeToCompleteTimeout; }
        }

        public bool ContinueOnTimeout
        {
            get { return continueOnTimeout; }
        }
    }
}
