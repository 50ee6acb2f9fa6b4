/*
 * Extends StorageArray with the list of storages it holds. Every write goes through AddStorage so
 * that a null list is rebuilt first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract (Namespace="http://WellaNor.VMPS.Model")]
	public class StorageArrayEx : StorageArray
	{
		#region MEMBERS

		#region STORAGES
		List<Storage> storages = new List<Storage>();
		[DataMember]
		public List<Storage> Storages
		{
			get { return storages; }
			// Copies the incoming items into the existing list rather than keeping the caller's
			// list. Later changes to the caller's list therefore do not show here, and null simply
			// leaves the list empty.
			set
			{
				if (storages == null)
				{
					storages = new List<Storage>();
				}

				storages.Clear();

				if (value == null)
				{
					return;
				}

				foreach (Storage storage in value)
				{
					AddStorage(storage);
				}
			}
		} 
		#endregion

		#region METHODS

		public void AddStorage(Storage storage)
		{
			if (storages == null)
			{
				storages = new List<Storage>();
			}

			storages.Add(storage);
		}

		/// <summary>
		/// Builds a new Storage by copying properties from the host storage through Copy. It then
		/// sets ID to hs.StorageID, so the storage's own ID wins over whatever ID Copy brought
		/// across.
		/// </summary>
		public void AddStorage(HostStorage hs)
		{
			Storage storage = new Storage();
			storage.Copy(hs);
			storage.ID = hs.StorageID;
			AddStorage(storage);
		} 
		#endregion
		#endregion
	}
}
