using System;
using System.Collections.Generic;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Base for building device config specs; tracks every used device key so new keys never
    /// collide.
    /// </summary>
    internal abstract class VirtualDeviceEditor
    {
        private const int DEFAULT_STARTING_DEVICE_KEY = -1;
        private readonly HashSet<int> deviceKeys;
        private readonly VSphereVirtualMachine machine;
        private readonly List<VirtualDeviceConfigSpec> virtualDeviceConfigSpecs;

        public VirtualDeviceEditor(VSphereVirtualMachine machine)
        {
            this.machine = machine;
            virtualDeviceConfigSpecs = new List<VirtualDeviceConfigSpec>();
            deviceKeys = new HashSet<int>();
        }

        /// <summary>
        /// Gets the machine.
        /// </summary>
        /// <value>
        /// The machine.
        /// </value>
        public VSphereVirtualMachine Machine
        {
            get
            {
                return machine;
            }
        }

        /// <summary>
        /// Gets the virtual device configuration specifications.
        /// </summary>
        /// <value>
        /// The virtual device configuration specifications.
        /// </value>
        public virtual List<VirtualDeviceConfigSpec> VirtualDeviceConfigSpecs
        {
            get { return virtualDeviceConfigSpecs; }
        }

        /// <summary>
        /// Initializes the specified hardware.
        /// </summary>
        /// <param name="hardware">The hardware.</param>
        public abstract void Initialize(VirtualHardware hardware);

        #region device enumeration

        /// <summary>
        /// Collects the devices.
        /// </summary>
        /// <typeparam name="TDevice">The type of the device.</typeparam>
        /// <param name="virtualDevices">The virtual devices.</param>
        /// <returns>
        /// The list of virtual devices.
        /// </returns>
        protected List<TDevice> CollectDevices<TDevice>(VirtualDevice[] virtualDevices) where TDevice : VirtualDevice
        {
            List<TDevice> result = new List<TDevice>();
            // Matches derived types too, so a request for VirtualSCSIController also returns each
            // concrete controller type.
            foreach (VirtualDevice device in virtualDevices)
            {
                if (device is TDevice)
                {
                    result.Add((TDevice)device);
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Gets the starting device key.
        /// </summary>
        /// <returns>
        /// The starting device key.
        /// </returns>
        protected virtual int GetStartingDeviceKey()
        {
            return DEFAULT_STARTING_DEVICE_KEY;
        }

        /// <summary>
        /// Gets the next device key.
        /// </summary>
        /// <returns>
        /// The next key.
        /// </returns>
        protected virtual int GetNextDeviceKey()
        {
            // Walks downward from the starting key and claims the first unused one, recording it
            // so later calls skip it.
            int startingKey = GetStartingDeviceKey();
            for (int i = startingKey; i > int.MinValue; i--)
            {
                // set return val to first key that was not already used
                if (deviceKeys.Add(i))
                {
                    return i;
                }
            }

            throw new ArgumentOutOfRangeException(Resource.ErrorFailedToAllocateDeviceKey);
        }

        /// <summary>
        /// Sets the device keys.
        /// </summary>
        /// <param name="hardware">The hardware.</param>
        protected void SetDeviceKeys(VirtualHardware hardware)
        {
            // Must run before keys are allocated so existing device keys are reserved.
            foreach (VirtualDevice device in hardware.device)
            {
                deviceKeys.Add(device.key);
            }
        }
    }
}
