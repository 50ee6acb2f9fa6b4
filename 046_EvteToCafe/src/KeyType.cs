/*
 * Separates bearer tokens from holder-of-key tokens; the default value is BearerToken.
 */
namespace EvteTo.Cafe
{
    public enum KeyType
    {
        BearerToken,
        HolderOfKeyToken,
    }
}
