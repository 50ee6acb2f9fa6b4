/*
 * Lists three kinds of validation, covering the service account and a web address.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public enum ValidationType
    {
        ServiceUserCredentials,
        ServiceUserAdministrator,
        RaldaVikWebAddress,
    }
}
