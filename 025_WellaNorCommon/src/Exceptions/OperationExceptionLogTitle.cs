/*
 * Supplies the log title for operation exceptions from the Resources strings.
 */
namespace WellaNor.Common.Exceptions
{
    public class OperationExceptionLogTitle : IExceptionLogTitle
    {
        public string LogTitle
        {
            get { return Resources.LogTitleOperation; }
        }
    }
}
