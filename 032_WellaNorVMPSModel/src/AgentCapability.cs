/*
 * Groups a list of agents under a named VrmEntity, so it inherits its Guid ID, name, description,
 * unique ID and flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WellaNor.Common.BaseModel;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace = "http://WellaNor.VMPS.Model")]
	public class AgentCapability : VrmEntity
	{
        #region MEMBERS

        #region AGENTS
        [DataMember]
        public List<Agent> Agents { get; set; }
        #endregion

        #endregion

    }
}
