/*
 * Backs a dialog that lists DEM records for the user to choose from. On construction it opens a
 * unit of work through the Unity container, loads each DEM that is not an orchestrator, sorted by
 * friendly name, and wraps them in a view collection, while an empty Selected collection is
 * prepared for the choices. The Ok and Cancel routed commands, bound through Commands, set Result
 * to true or false, and a change of Result is raised as a property change for the view. Result
 * stays null until one of them runs.
 */
namespace WellaNor.Cdk.Tooling.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    public class DEMSelectorViewModel : ViewModelBase
    {
        /// <summary>
        /// The two commands are static, so every instance shares them; each instance attaches its
        /// own handlers through the bindings built in Commands.
        /// </summary>
        private static readonly RoutedCommand okCommand = new RoutedCommand("Ok", typeof(WorkflowSelectorViewModel));

        private static readonly RoutedCommand cancelCommand = new RoutedCommand("Cancel", typeof(WorkflowSelectorViewModel));

        // contains the unity container
        private readonly IUnityContainer container;
        /// <summary>
        /// Null means the dialog has not been answered yet.
        /// </summary>
        private bool? dialogResult = null;

        /// <summary>
        /// Initializes a new instance of the DEMSelectorViewModel class.
        /// </summary>
        /// <param name="container">The unity container to initializee the data context with.</param>
        public DEMSelectorViewModel(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            // The container must be stored before InitializeData runs, because the unit-of-work
            // factory is built from it.
            this.container = container;

            // initialize the data as part of initializing the model
            this.DEMs = new DEMViewItemCollection(InitializeData());

            this.Selected = new ObservableCollection<DEMViewItem>();

            // override default displayname
            this.DisplayName = ApplicationResources.DemSelector_View_DisplayName;
        }

        /// <summary>
        /// Gets the commands that allow interaction with the data context.
        /// </summary>
        public static ICommand OkCommand
        {
            get
            {
                return okCommand;
            }
        }

        public static ICommand CancelCommand
        {
            get
            {
                return cancelCommand;
            }
        }

        public bool? Result
        {
            get
            {
                return this.dialogResult;
            }

            private set
            {
                // Comparing first means setting the same value twice raises the change only once;
                // pressing Ok twice notifies on the first press only.
                if (this.dialogResult != value)
                {
                    this.dialogResult = value;
                    this.RaisePropertyChanged(() => Result);
                }
            }
        }

        /// <summary>
        /// Gets the name of the screen.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return base.DisplayName;
            }

            protected set
            {
                base.DisplayName = value;
            }
        }

        /// <summary>
        /// Gets the collection of command bindings used by this screen.
        /// </summary>
        public CommandBindingCollection Commands
        {
            get
            {
                // A new binding collection is built on each read, tying the shared commands to
                // this instance's handlers.
                return new CommandBindingCollection
                {
                    new CommandBinding(
                        OkCommand,
                        new ExecutedRoutedEventHandler(this.Ok),
                        new CanExecuteRoutedEventHandler(this.CanOk)),
                    new CommandBinding(
                        CancelCommand,
                        new ExecutedRoutedEventHandler(this.Cancel),
                        new CanExecuteRoutedEventHandler(this.CanCancel))
                };
            }
        }

        /// <summary>
        /// Gets the collection of DEMs displayed to the user.
        /// </summary>
        public DEMViewItemCollection DEMs { get; private set; }

        /// <summary>
        /// Gets a collection of currently selected DEMs.
        /// </summary>
        public ObservableCollection<DEMViewItem> Selected { get; private set; }

        private void Ok(object sender, ExecutedRoutedEventArgs e)
        {
            this.Result = true;
        }

        private void CanOk(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both commands can run at any time; no selection is required before Ok.
            e.CanExecute = true;
        }

        private void Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.Result = false;
        }

        private void CanCancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private IEnumerable<DEM> InitializeData()
        {
            List<DEM> dems = new List<DEM>();

            // The unit of work is disposed at the end of the using block, so the query is turned
            // into a list inside it, while it is still open.
            using (IUnitOfWork<RepositoryModelEntities> work = new UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>())
            {
                // Orchestrator DEMs are left out and the rest ordered by FriendlyName; an empty
                // repository gives an empty list.
                dems = work.GetRepository<DEM>().GetAll()
                        .Where(d => d.IsOrchestrator == false)
                        .OrderBy(d => d.FriendlyName)
                        .ToList();
            }

            return dems;
        }
    }
}
