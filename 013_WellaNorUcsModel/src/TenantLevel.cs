namespace WellaNor.UcsModel
{    
    /// <summary>
    /// Enumerates the levels of the Tenant hierarchy.
    /// </summary>
    public static class TenantLevel
    {
        /// <summary>
        /// Root Level 0
        /// </summary>
        public const int RootLevel = 0;

        /// <summary>
        /// Level 1
        /// </summary>
        public const int Level1 = 1;

        /// <summary>
        /// Level 2
        /// </summary>
        public const int Level2 = 2;

        /// <summary>
        /// Level 3
        /// </summary>
        public const int Level3 = 3;

        /// <summary>
        /// Level 4
        /// </summary>
        public const int Level4 = 4;

        /// <summary>
        /// Level 5
        /// </summary>
        public const int Level5 = 5;
    }
}
