/*
 * Directory object kinds, with unknown for anything neither user nor group.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    public enum ActiveDirectoryObjectType
    {
        user,
        group,
        unknown
    }
}
