/*
 * Gives view items one set of flags for the modified, added and deleted states, read through
 * IsDirty, IsNew and IsDeleted with change notifications. SetNew and SetDeleted also set the
 * modified flag, so a new or deleted item reads as dirty. Only SetClean clears every flag.
 */
namespace WellaNor.Cdk.Tooling.Model
{
	using System;

	public abstract class ViewItem : NotificationObject
	{
		/// <summary>
		/// The flags combine: after SetNew and then SetDeleted the value is 0x07, and each getter
		/// tests only its own bit.
		/// </summary>
		[Flags]
		private enum ViewItemStates
		{
			None = 0x00,
			Modified = 0x01,
			Added = 0x02,
			Deleted = 0x04
		}
		private ViewItemStates itemState = ViewItemStates.None;
		public bool IsDirty
		{
			get { return (itemState & ViewItemStates.Modified) == ViewItemStates.Modified;  }
		}

		public bool IsNew
		{
			get { return (itemState & ViewItemStates.Added) == ViewItemStates.Added; }
		}

		public bool IsDeleted
		{
			get { return (itemState & ViewItemStates.Deleted) == ViewItemStates.Deleted; }
		}

		public void SetClean()
		{
			itemState = ViewItemStates.None;

			RaisePropertyChanged(() => IsNew);
			RaisePropertyChanged(() => IsDirty);
			RaisePropertyChanged(() => IsDeleted);
		}

		public void SetDirty()
		{
			itemState |= ViewItemStates.Modified;
			RaisePropertyChanged(() => IsDirty);

		}

		public void SetNew()
		{
			itemState |= ViewItemStates.Added;
			itemState |= ViewItemStates.Modified;
			RaisePropertyChanged(() => IsNew);
			RaisePropertyChanged(() => IsDirty);
		}

		public void SetDeleted()
		{
			itemState |= ViewItemStates.Deleted;
			itemState |= ViewItemStates.Modified;
			RaisePropertyChanged(() => IsDirty);
			RaisePropertyChanged(() => IsDeleted);
		}
	}
}
