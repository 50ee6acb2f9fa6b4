/*
 * Declares the Connect and Disconnect pair that a session type implements.
 */
using WellaNor.Common;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal interface ISession<TSession>
	{
		void Connect();
		void Disconnect();
	}
}
