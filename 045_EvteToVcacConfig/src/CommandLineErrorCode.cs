namespace EvteTo.VcacConfig
{
    /// <summary>
    /// Exit codes a command handler returns: 0 on success, 1 on failure (see Program.Main).
    /// </summary>
    public enum CommandLineErrorCode
    {
        Ok = 0,
        GeneralError = 1
    }
}
