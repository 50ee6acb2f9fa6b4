namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Guest image mapping.
    /// </summary>
    public class GuestImage
    {
        /// <summary>
        /// Gets or sets the name of the image.
        /// </summary>
        /// <value>
        /// The name of the image.
        /// </value>
        public string ImageName { get; set; }
        
        /// <summary>
        /// Gets or sets the index of the image.
        /// </summary>
        /// <value>
        /// The index of the image.
        /// </value>
        public string ImageIndex { get; set; }
        
        /// <summary>
        /// Gets or sets the image path.
        /// </summary>
        /// <value>
        /// The image path.
        /// </value>
        public string ImagePath { get; set; }

        /// <summary>
        /// Gets or sets the image letter.
        /// </summary>
        /// <value>
        /// The image letter.
        /// </value>
        public DiskDriveLetter ImageLetter { get; set; }
        
        /// <summary>
        /// Gets or sets the drive letter.
        /// </summary>
        /// <value>
        /// The drive letter.
        /// </value>
        public DiskDriveLetter MappedDriveLetter { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the image.
        /// </summary>
        /// <value>
        /// The type of the image.
        /// </value>
        public GuestImageType ImageType { get; set; }
        
        /// <summary>
        /// Gets or sets the network credentials.
        /// </summary>
        /// <value>
        /// The network credentials.
        /// </value>
        public UserDomain NetworkCredentials { get; set; }
    }
}
