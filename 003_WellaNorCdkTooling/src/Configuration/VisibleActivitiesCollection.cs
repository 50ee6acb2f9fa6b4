namespace WellaNor.Cdk.Tooling.Configuration
{
    using System.Collections.Generic;
    using System.Configuration;

    /// <summary>
    /// The "visibleActivities" element of the toolbox section: one &lt;add fullName="..."/&gt; per
    /// activity type shown in the toolbox whatever its CdkVisible attribute says.
    /// </summary>
    [ConfigurationCollection(typeof(VisibleActivity))]
    public sealed class VisibleActivitiesCollection : ConfigurationElementCollection, IEnumerable<VisibleActivity>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new VisibleActivity();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((VisibleActivity)element).FullName;
        }

        public new IEnumerator<VisibleActivity> GetEnumerator()
        {
            foreach (VisibleActivity activity in (System.Collections.IEnumerable)this)
            {
                yield return activity;
            }
        }
    }
}
