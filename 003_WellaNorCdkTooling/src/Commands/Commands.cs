/*
 * Gives XAML fixed static names for the menu commands. Each getter only forwards to a static
 * command on DesignCenterViewModel, so markup that uses these names and the view model that binds
 * the commands refer to the same command objects.
 */
using System.Windows.Input;
using WellaNor.Cdk.Tooling.ViewModel;

namespace WellaNor.Cdk.Tooling.Commands {
    /// <summary>
    /// The menu commands the main window's XAML names; each is the routed command whose binding the
    /// design center view model supplies.
    /// </summary>
    public static class Commands {
        public static RoutedCommand FileNew { get { return DesignCenterViewModel.NewCommand; } }

        public static RoutedCommand FileOpen { get { return DesignCenterViewModel.OpenCommand; } }

        public static RoutedCommand RequestOpenRepository { get { return DesignCenterViewModel.LoadCommand; } }

        public static RoutedCommand FileSaveAs { get { return DesignCenterViewModel.SaveCommand; } }

        /// <summary>
        /// Sending to the server goes through SendCommand, which keeps it apart from FileSaveAs and
        /// its SaveCommand.
        /// </summary>
        public static RoutedCommand SaveToServer { get { return DesignCenterViewModel.SendCommand; } }

        public static RoutedCommand FilePrint { get { return DesignCenterViewModel.PrintCommand; } }

        public static RoutedCommand OnApplicationExit { get { return DesignCenterViewModel.CloseCommand; } }

        public static RoutedCommand OnApplicationHelp { get { return DesignCenterViewModel.AboutCommand; } }

        public static RoutedCommand ManageSkills { get { return DesignCenterViewModel.ManageSkillsCommand; } }
    }
}
