/*
 * Backs the workflow picker dialog. Construction loads every workflow definition from the
 * repository into Workflows, sorted by name and then by revision, and starts Selected empty for
 * the view to fill. The Ok and Cancel routed commands set Result to true or false, and the change
 * notification on Result is what lets a view react by closing. The commands are static, so all
 * instances share the same command objects, while each instance supplies its own bindings through
 * Commands.
 */
namespace WellaNor.Cdk.Tooling.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    /// <summary>
    /// View model of the dialog that picks workflows to link to a skill: the repository's workflows,
    /// the ones selected, and Ok/Cancel setting the dialog result.
    /// </summary>
    public class WorkflowSelectorViewModel : ViewModelBase
    {
        private static readonly RoutedCommand okCommand = new RoutedCommand("Ok", typeof(WorkflowSelectorViewModel));

        private static readonly RoutedCommand cancelCommand = new RoutedCommand("Cancel", typeof(WorkflowSelectorViewModel));

        private readonly IUnityContainer container;
        /// <summary>
        /// Stays null until Ok or Cancel runs.
        /// </summary>
        private bool? dialogResult = null;

        public WorkflowSelectorViewModel(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
            this.Workflows = new WorkflowViewItemCollection(InitializeData());
            this.Selected = new ObservableCollection<WorkflowViewItem>();
            this.DisplayName = ApplicationResources.WorkflowSelector_View_DisplayName;
        }

        public static ICommand OkCommand
        {
            get { return okCommand; }
        }

        public static ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public bool? Result
        {
            get
            {
                return this.dialogResult;
            }

            private set
            {
                // Notifies only on a real change, so a repeated Ok doesn't raise the event again.
                if (this.dialogResult != value)
                {
                    this.dialogResult = value;
                    this.RaisePropertyChanged(() => Result);
                }
            }
        }

        public override string DisplayName
        {
            get { return base.DisplayName; }
            protected set { base.DisplayName = value; }
        }

        public CommandBindingCollection Commands
        {
            get
            {
                // Builds a new collection on each read, so a view should read it once and register
                // it. Both commands can always execute.
                return new CommandBindingCollection
                {
                    new CommandBinding(OkCommand, (sender, e) => this.Result = true, (sender, e) => e.CanExecute = true),
                    new CommandBinding(CancelCommand, (sender, e) => this.Result = false, (sender, e) => e.CanExecute = true)
                };
            }
        }

        public WorkflowViewItemCollection Workflows { get; private set; }

        public ObservableCollection<WorkflowViewItem> Selected { get; private set; }

        private IEnumerable<WorkflowDefinition> InitializeData()
        {
            // The unit of work is disposed when this block ends. ToList runs the query before
            // that, so the returned list doesn't rely on the closed context.
            using (IUnitOfWork<RepositoryModelEntities> work = new UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>())
            {
                return work.GetRepository<WorkflowDefinition>().GetAll()
                        .OrderBy(w => w.Name)
                        .ThenBy(w => w.Revision)
                        .ToList();
            }
        }
    }
}
