/*
 * Adds a property list to a management endpoint. AddProperty appends to the list returned by
 * Properties.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class ManagementEndpointEx:ManagementEndpoint, IHasProperties
	{
        #region MEMBERS
		
		[DataMember]
		public PropertyList Properties
		{
			get { return properties; }
			set { properties = value; }
		}
		/// <summary>
		/// Starts empty, so AddProperty works on a new instance until the setter replaces the list.
		/// </summary>
		private PropertyList properties = new PropertyList();
        #endregion

		#region METHODS

		public void AddProperty(NameValue property)
		{
			properties.Add(property);
		}
		#endregion
	}
}
