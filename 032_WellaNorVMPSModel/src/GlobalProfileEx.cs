/*
 * Adds a serialized name/value PropertyList to GlobalProfile. VirtualMachineTemplateEx keeps these
 * profiles in its build-profile list and searches their Properties when it resolves a property by
 * name.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class GlobalProfileEx : GlobalProfile, IHasProperties
    {
        #region Get/Set

        PropertyList properties = new PropertyList();


        [DataMember]
        public PropertyList Properties
        {
            get { return this.properties; }
            set { this.properties = value; }
        }

        #endregion

        #region IHasProperties Members

        /// <summary>
        /// Appends to whatever list Properties currently holds, so if Properties was set to null
        /// this throws NullReferenceException.
        /// </summary>
        public void AddProperty(NameValue property)
        {
            this.properties.Add(property);
        }

        #endregion IHasProperties Members
    }
}
