/*
 * Declares a WCF contract whose one operation runs an executable and returns its output and exit
 * code.
 */
using System;
using System.ServiceModel;

namespace WellaNor.Common.Execution
{
    [ServiceContract]
    public interface ILocalProcessExecutionService
    {
        [OperationContract]
        void ExecuteProcess(String executable, String argumentsString, String startIn, out String output, out Int32 exitCode);
    }
}
