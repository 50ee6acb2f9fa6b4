/*
 * Runs the agent as a Windows service: each start or stop request resolves ManagementAgent from
 * the shared container and calls its Start or Stop. No reference to the agent is kept between the
 * two calls.
 */
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.ComponentModel;
using Unity;

namespace EvteTo.RaldaVik.Management.Agent
{
    [ExcludeFromCodeCoverage]
    internal class ManagementAgentService : ServiceBase
    {
        private IContainer components = null;

        public ManagementAgentService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            var managementAgent = ContainerManager.Container.Resolve<ManagementAgent>();
            managementAgent.Start();
        }

        protected override void OnStop()
        {
            var managementAgent = ContainerManager.Container.Resolve<ManagementAgent>();
            managementAgent.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName identifies this service to the Windows service controller, so it has to
        /// match the name the service is installed under.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.ServiceName = "ManagementAgentService";
        }
    }
}
