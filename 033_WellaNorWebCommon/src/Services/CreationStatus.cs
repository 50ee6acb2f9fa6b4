/*
 * Three creation states; InProgress is zero and so the default.
 */
namespace WellaNor.Web.Common.Services
{
    public enum CreationStatus { InProgress, Success, Failed }
}
