/*
 * Two small enums, each starting at zero, so an unset field reads as NotSpecified or Attached.
 */
namespace WellaNor.AmazonWSModel
{
    public enum KeyPairSelection : byte
    {
        NotSpecified = 0,
        SpecificKeyPair = 1,
        PerProvisioningGroup = 2,
        PerMachine = 3
    }

    public enum VolumeAction
    {
        Attached = 0,
        Created = 1,
        Deleted = 2,
        Updated = 3
    }
}
