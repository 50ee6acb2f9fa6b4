/*
 * Shows a dialog list of workflow definitions and, on Ok, fills in the XAML of the chosen one. The
 * constructor reads all unprotected definitions through a short-lived unit of work and copies
 * their scalar fields into fresh objects. It wraps those objects in a CollectionView whose current
 * item is the selection. The Ok handler opens a second unit of work, attaches the selected
 * definition and loads its XamlDefinition, then copies it onto the view item and sets Result to
 * true; Cancel sets Result to false. The view must bind Commands for the Ok and Cancel routed
 * commands to reach these handlers.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Cdk.Tooling.Model;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;
using Unity;

namespace WellaNor.Cdk.Tooling.ViewModel
{
    public class LoadWorkflowViewModel : ViewModelBase
    {
        #region Command Members

        private readonly IUnityContainer container;

        /// <summary>
        /// Static, so every instance shares the same command objects; each instance's Commands
        /// bindings decide which handlers run.
        /// </summary>
        private static readonly RoutedCommand okCommand = new RoutedCommand("Ok", typeof(LoadWorkflowViewModel));
        private static readonly RoutedCommand cancelCommand = new RoutedCommand("Cancel",typeof(LoadWorkflowViewModel));

        /// <summary>
        /// Stays null until Ok or Cancel runs; true means a workflow's XAML was loaded, false means
        /// the dialog was cancelled.
        /// </summary>
        private Nullable<Boolean> dialogResult = null;

        #endregion


        #region Construction/Initialization


        /// <summary>
        /// Initializes a new instance of the <see cref="LoadWorkflowViewModel" /> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public LoadWorkflowViewModel(IUnityContainer container)
        {
            if (container == null) { throw new ArgumentNullException("container"); }
            this.container = container;
            DisplayName = "Load Workflow";
            // InitializeData runs synchronously here, so the repository is queried while the view
            // model is built. A WPF CollectionView over a non-empty list starts with its first
            // item current; on an empty list CurrentItem is null and Ok stays disabled.
            Workflows = new CollectionView(new WorkflowViewItemCollection(InitializeData()));
        }
        #endregion


        #region Presentation Properties

        public static ICommand OkCommand
        {
            get { return okCommand; }
        }

        public static ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public CommandBindingCollection Commands
        {
            get
            {
                // Each read builds a new collection pairing each routed command with its execute
                // and can-execute handler.
                return new CommandBindingCollection
                    {
                        new CommandBinding(OkCommand, Ok, CanOk),
                        new CommandBinding(CancelCommand, Cancel, CanCancel)
                    };
            }
        }

        /// <summary>
        /// Gets/sets the DialogResult flag.
        /// </summary>
        public Nullable<Boolean> Result
        {
            get { return dialogResult; }
            private set
            {
                // Notification fires only on a real change, so setting true twice raises it once.
                if (dialogResult != value)
                {
                    dialogResult = value;
                    RaisePropertyChanged(() => Result);
                }
            }
        }

        /// <summary>
        /// Gets the collection of workflows.
        /// </summary>
        /// <value>The workflows.</value>
        public CollectionView Workflows { get; private set; }

        public override String DisplayName
        {
            get { return base.DisplayName; }
            protected set
            {
                base.DisplayName = value;
            }
        }


        #endregion


        #region Command Implementations

        /// <summary>
        /// Loads the XAML definition of the selected workflow and closes the dialog.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Parameters</param>
        private void Ok(Object sender, ExecutedRoutedEventArgs e)
        {
            using(var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>())
            {
                // CanOk enables the command only when CurrentItem is a WorkflowViewItem, so the
                // cast is expected to succeed here.
                var workflow = Workflows.CurrentItem as WorkflowViewItem;
                // The definition came from a different, already disposed unit of work, so this
                // context does not track it; attaching it to the WorkflowDefinitions set lets
                // LoadProperty fetch XamlDefinition for it.
                unitOfWork.Context.AttachTo("WorkflowDefinitions",workflow.Workflow);
                unitOfWork.Context.LoadProperty(workflow.Workflow, wf => wf.XamlDefinition);
                // Copies the loaded XAML onto the view item so it stays readable after the unit of
                // work is disposed.
                workflow.XamlDefinition = workflow.Workflow.XamlDefinition;
            }
            Result = true;
        }


        /// <summary>
        /// Determines whether the Ok command can be executed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Parameters</param>
        private void CanOk(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Workflows.CurrentItem is WorkflowViewItem;
        }

        private void Cancel(Object sender, ExecutedRoutedEventArgs e)
        {
            Result = false;
        }

        private void CanCancel(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion


        #region Data Methods

        /// <summary>
        /// Initializes the data.
        /// </summary>
        private IEnumerable<WorkflowDefinition> InitializeData()
        {
            var workflows = new List<WorkflowDefinition>();
            using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>())
            {
                // Only unprotected definitions are kept, sorted by name then revision, e.g. A/1,
                // A/2, B/1. The projection copies six scalar fields, so XamlDefinition stays unset
                // until Ok loads it for the chosen item.
                workflows = (from wf in unitOfWork.GetRepository<WorkflowDefinition>().GetAll()
                             where !wf.IsProtected
                             orderby wf.Name, wf.Revision
                             select new WorkflowDefinition
                             {
                                 Id = wf.Id,
                                 Name = wf.Name,
                                 CreatedDatetime = wf.CreatedDatetime,
                                 Description = wf.Description,
                                 IsProtected = wf.IsProtected,
                                 Revision = wf.Revision,
                             }).ToList();
            }           
            return workflows;
        }

        #endregion
    }
}
