namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Defines tenant NATs valid types
    /// </summary>
    public enum NatType : byte
    {
        /// <summary>
        /// A NAT registred using this value should explicit define IP range. 
        /// A NAT registred using this value can provide the NAT device requested IP
        /// </summary>
        OneToOne = 0,
        /// <summary>
        /// A NAT registred using this value provides default internet access.        
        /// External IP assigned to the Nat device address of a NAT registered with it will be provided to the resource.
        /// </summary>
        OneToMany = 1
    }
}
