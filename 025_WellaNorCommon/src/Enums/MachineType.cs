/*
 * Defines byte-backed machine kinds 0 to 5; the last four members are aliases, so Amazon and
 * AmazonVM both equal Cloud (2).
 */
namespace WellaNor.Common.Enums
{
    public enum MachineType : byte
    {
        Virtual = 0,
        Physical = 1,
        Cloud = 2,
        AppService = 3,
        vApp = 4,
        Proxy = 5,
        AppManager = AppService,
        Amazon = Cloud,
        AmazonVM = Cloud,
        VCloud = vApp
    }
}
