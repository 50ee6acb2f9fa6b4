namespace WellaNor.Common.Constants.DEM
{
    /// <summary>
    /// Plain int constants rather than an enum, so callers compare raw integers.
    /// </summary>
    public static class ConstSkillsGroup
    {
        /// <summary>
        /// Skills for virtual data centers
        /// </summary>
        public const int VirtualDatacenters = 1;
    }
}
