/*
 * Names Windows releases, with implicit values counting up from zero at None.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public enum WinOSName
    {
        None,
        Win95,
        Win98,
        Win982ND,
        WinME,
        WinNT351,
        WinNT40,
        Win2000,
        WinXP,
        WinVista,
        Win2003,
        Win2008,
        Win2008R2,
        Win7,
        Win2008R2SP1,
        Win2012,
        Win8,
        Win8SP1,
        Win2012R2,
        /// <summary>
        /// The fixed value 99 keeps Unknown unchanged when members are added above it.
        /// </summary>
        Unknown = 99
    }
}
