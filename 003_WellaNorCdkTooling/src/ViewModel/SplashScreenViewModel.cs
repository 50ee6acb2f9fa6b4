namespace WellaNor.Cdk.Tooling.ViewModel
{
    /// <summary>
    /// View model of the splash window: the application's name.
    /// </summary>
    public class SplashScreenViewModel : ViewModelBase
    {
        public SplashScreenViewModel()
        {
            DisplayName = ApplicationResources.Application_ApplicationName;
        }
    }
}
