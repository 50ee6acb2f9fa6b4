/*
 * Declares running an executable in a start directory, returning its output and exit code through
 * out parameters.
 */
namespace WellaNor.Common.Execution
{
    public interface ILocalProcessExecutionService
    {
        void ExecuteProcess(string executable, string argumentsString, 
            string startIn, out string output, out int exitCode);
    }
}
