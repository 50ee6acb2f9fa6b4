using System.ServiceProcess;

namespace WellaNor.Vrm.Agent.Core
{
    internal static class Program
    {
        /// <summary>
        /// The arguments (name=value) go to the agent's constructor.
        /// </summary>
        private static void Main(string[] args)
        {
            ServiceBase.Run(new ServiceBase[] { new VRMAgentService(args) });
        }
    }
}
