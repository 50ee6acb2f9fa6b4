using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    /// <summary>
    /// Creates an instance of a VRM agent from a loaded type, the WellaNor*.dll files or VRMAgent.exe
    /// </summary>
    public static class VRMAgentFactory<TInterfaceType>
    {
        /// <summary>
        /// Caches one instance per type for the life of the process. Later requests get the cached
        /// object regardless of Params.
        /// </summary>
        private static readonly Dictionary<Type, TInterfaceType> _agents = new Dictionary<Type, TInterfaceType>();
        /// <summary>
        /// Params is shared and is not cleared. After a call with Parameters, later calls to
        /// GetAgent(name) still use those parameters for types not yet created.
        /// </summary>
        private static object[] Params;

        private static TInterfaceType AgentType { get; set; }

        public static TInterfaceType GetAgent(string name, object[]Parameters)
        {
            Params = Parameters;
            return _GetAgent(name);
        }
        public static TInterfaceType GetAgent(string name)
        {
            return _GetAgent(name);
        }


        /// <summary>
        /// Resolves the type in this order: by name, then from the WellaNor*.dll files, then from
        /// VRMAgent.exe. Throws ApplicationException when none of them has it.
        /// </summary>
        private static TInterfaceType _GetAgent(string name)
        {
            var type = Type.GetType(name);
            if (type == null)
            {
                type = DllLoader.GetTypeFromDll<TInterfaceType>(name, "WellaNor*.dll");
            }

            if (type == null)
            {
                type = DllLoader.GetTypeFromDll<TInterfaceType>(name, "VRMAgent.exe");
            }

            if (type == null)
            {
                throw new ApplicationException(string.Format("Could Not Load Agent : {0}", name)); ;
            }

            TInterfaceType agent;
            lock (_agents)
            {
                _agents.TryGetValue(type, out agent);
                // A null check on a generic value type never succeeds, so this caching assumes
                // TInterfaceType is a reference type.
                if (agent == null)
                {
                    if (Params == null)
                    {
                        agent = (TInterfaceType)Activator.CreateInstance(type);
                    }
                    else
                    {
                        agent = (TInterfaceType)Activator.CreateInstance(type,Params);
                    }

                    _agents[type] = agent;
                }
            }

            return agent;
           
        }

    }
}
