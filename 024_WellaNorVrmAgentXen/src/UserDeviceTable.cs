/*
 * Maps a zero-based device position to a Xen user device name; position 0 gives "hda".
 */
namespace WellaNor.Vrm.Agent.Xen
{
    internal static class UserDeviceTable
    {
        public static string[] Table = { "hda", "hdb", "hdc", "hdd", "hde", "hdf", "hdg", "hdh", "hdi", "hdj", "hdj", "hdk", "hdl", "hdm", "hdn", "hdo", "hdp", "hdq", "hdr", "hds", "hdt", "hdu", "hvc", "hdw", "hdx", "hdz" };
    }
}
