namespace WellaNor.ManagementModel
{
    /// <summary>
    /// An endpoint property keeps its name and value as Name and Value; as a custom property it
    /// answers with those.
    /// </summary>
    public partial class ManagementEndpointProperty
    {
        public override string PropertyName
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        public override string PropertyValue
        {
            get { return this.Value; }
            set { this.Value = value; }
        }
    }
}
