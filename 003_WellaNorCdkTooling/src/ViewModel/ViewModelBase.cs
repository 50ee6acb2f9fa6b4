namespace WellaNor.Cdk.Tooling.ViewModel
{
    /// <summary>
    /// Base of the view models: an observable object with the name its view shows as title.
    /// </summary>
    public abstract class ViewModelBase : NotificationObject
    {
        private string displayName;

        public virtual string DisplayName
        {
            get
            {
                return displayName;
            }

            protected set
            {
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged(() => DisplayName);
                }
            }
        }
    }
}
