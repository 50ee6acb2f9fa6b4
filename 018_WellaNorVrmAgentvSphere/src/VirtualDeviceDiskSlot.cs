namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// A simple struct used to store discovered virtual device disk slot and unit number.
    /// </summary>
    internal class VirtualDeviceDiskSlot
    {
        private readonly int controllerKey;
        private readonly int unitNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualDeviceDiskSlot"/> class.
        /// </summary>
        /// <param name="controllerKey">
        /// The controller key.
        /// </param>
        /// <param name="unitNumber">
        /// The unit number.
        /// </param>
        public VirtualDeviceDiskSlot(int controllerKey, int unitNumber)
        {
            this.controllerKey = controllerKey;
            this.unitNumber = unitNumber;
        }

        /// <summary>
        /// Gets the controller key.
        /// </summary>
        /// <value>
        /// The unique key of the device controller.
        /// </value>
        public int ControllerKey
        {
            get
            {
                return controllerKey;
            }
        }

        /// <summary>
        /// Gets the unit number.
        /// </summary>
        /// <value>
        /// The unit number.
        /// </value>
        public int UnitNumber
        {
            get
            {
                return unitNumber;
            }
        }
    }
}
