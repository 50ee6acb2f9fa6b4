namespace WellaNor.Web.SelfService.Models
{
    /// <summary>
    /// A confirmation of a user action, whatever the type of the items it confirms.
    /// </summary>
    public interface IConfirmUserActionModel
    {
    }
}
