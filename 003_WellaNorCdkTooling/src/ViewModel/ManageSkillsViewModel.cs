/*
 * Edits the list of skills and their DEM and workflow assignments in a dialog, saving everything
 * at once on Ok. The constructor loads all skills with their DEMs and workflow definitions eagerly
 * expanded and wraps them in view items. The create, delete, add and remove commands change only
 * these in-memory items. New skills are flagged new, existing skills are flagged deleted rather
 * than removed, and DEM or workflow lists are edited on the selected skill. Ok passes the whole
 * Skills collection to the skill service and sets Result to true; Cancel sets Result to false
 * without saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WellaNor.Cdk.Tooling.Model;
using WellaNor.Repository.RepositoryModel;
using Unity;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Repository;
using WellaNor.Cdk.Tooling.Services;
using DevExpress.Xpf.Core;
using WellaNor.Cdk.Tooling.View;


namespace WellaNor.Cdk.Tooling.ViewModel
{
    public class ManageSkillsViewModel : ViewModelBase
    {
        #region Command Members

        private readonly IUnityContainer container;

        private static readonly RoutedCommand okCommand = new RoutedCommand("Ok", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand cancelCommand = new RoutedCommand("Cancel", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand createSkillCommand = new RoutedCommand("CreateSkill", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand deleteSkillCommand = new RoutedCommand("DeleteSkill", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand removeDEMsCommand = new RoutedCommand("RemoveDEMs", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand addDEMsCommand = new RoutedCommand("AddDEMs", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand removeWorkflowsCommand = new RoutedCommand("RemoveWorkflows", typeof(ManageSkillsViewModel));
        private static readonly RoutedCommand addWorkflowsCommand = new RoutedCommand("AddWorkflows", typeof(ManageSkillsViewModel));
        /// <summary>
        /// Receives the full Skills collection on Ok; no other member here calls it.
        /// </summary>
        private readonly ISkillService skillService;

        /// <summary>
        /// Null until Ok or Cancel runs; true after a save, false after a cancel.
        /// </summary>
        private Nullable<Boolean> dialogResult = null;

        #endregion


        #region Fields
        /// <summary>
        /// Backs NewSkillName, the text for the next skill to create; CreateSkill resets it to
        /// empty.
        /// </summary>
        private string newSkillName;
        /// <summary>
        /// Backs SelectedSkill, the skill that delete and the DEM and workflow commands act on.
        /// </summary>
        private SkillViewItem selectedSkill;
        #endregion


        #region Construction/Initialization


        /// <summary>
        /// Initializes a new instance of the <see cref="ManageSkillsViewModel" /> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        /// <param name="skillService">The skill service.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public ManageSkillsViewModel(IUnityContainer container, ISkillService skillService)
        {
            if (container == null) { throw new ArgumentNullException("container"); }
            if(skillService == null) {throw new ArgumentNullException("skillService");}
            this.container = container;
            this.skillService = skillService;
            // GetInitialData runs synchronously here, so the repository is queried while the view
            // model is constructed.
            Skills = new SkillViewItemCollection(GetInitialData());
            // Nothing in this class adds to these lists; the remove commands act on whatever they
            // hold when invoked.
            SelectedDEMs = new ObservableCollection<DEMViewItem>();
            SelectedWorkflows = new ObservableCollection<WorkflowViewItem>();
            DisplayName = ApplicationResources.ManageSkills_View_DisplayName;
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

        public static ICommand CreateSkillCommand
        {
            get { return createSkillCommand; }
        }

        public static ICommand DeleteSkillCommand
        {
            get { return deleteSkillCommand; }
        }

        public static ICommand RemoveDEMsCommand
        {
            get { return removeDEMsCommand; }
        }

        public static ICommand AddDEMsCommand
        {
            get { return addDEMsCommand; }
        }

        public static ICommand RemoveWorkflowsCommand
        {
            get { return removeWorkflowsCommand; }
        }

        public static ICommand AddWorkflowCommand
        {
            get { return addWorkflowsCommand; }
        }


        /// <summary>
        /// Gets/sets the DialogResult flag.
        /// </summary>
        public Nullable<Boolean> Result
        {
            get { return dialogResult; }
            set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    RaisePropertyChanged(() => Result);
                }
            }
        }

        public override String DisplayName
        {
            get { return base.DisplayName; }
            protected set
            {
                base.DisplayName = value;
            }
        }

        public CommandBindingCollection Commands
        {
            get
            {
                // Each read returns a new collection binding all eight routed commands to their
                // handlers; without these bindings the static commands reach no handler here.
                return new CommandBindingCollection
                    {
                        new CommandBinding(OkCommand, Ok, CanOk),
                        new CommandBinding(CancelCommand, Cancel, CanCancel),
                        new CommandBinding(CreateSkillCommand, CreateSkill, CanCreateSkill),
                        new CommandBinding(DeleteSkillCommand, DeleteSkill, CanDeleteSkill),
                        new CommandBinding(RemoveDEMsCommand,RemoveDEMs,CanRemoveDEMs),
                        new CommandBinding(AddDEMsCommand,AddDEMs,CanAddDEMs),
                        new CommandBinding(RemoveWorkflowsCommand,RemoveWorkflows,CanRemoveWorkflows),
                        new CommandBinding(AddWorkflowCommand,AddWorkflows,CanAddWorkflows)
                    };
            }
        }

        public SkillViewItemCollection Skills { get; private set; }

        public string NewSkillName
        {
            get { return newSkillName; }
            set
            {
                if (newSkillName != value)
                {
                    newSkillName = value;
                    RaisePropertyChanged(() => NewSkillName);
                }
            }
        }

        public SkillViewItem SelectedSkill
        {
            get { return selectedSkill; }
            set
            {
                if (selectedSkill != value)
                {
                    selectedSkill = value;
                    RaisePropertyChanged(() => SelectedSkill);
                }
            }
        }

        public ObservableCollection<DEMViewItem> SelectedDEMs { get; private set; }

        public ObservableCollection<WorkflowViewItem> SelectedWorkflows { get; private set; }

        #endregion

        #region Command Implementations

        /// <summary>
        /// Saves the skill changes and closes the dialog.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Parameters</param>
        private void Ok(Object sender, ExecutedRoutedEventArgs e)
        {
            // Skills still holds items flagged new or deleted along with unchanged ones, so the
            // service gets every pending change in one call.
            skillService.UpdateSkills(Skills);
            Result = true;
        }

        /// <summary>
        /// Determines whether the Ok command can be executed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Parameters</param>
        private void CanOk(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel(Object sender, ExecutedRoutedEventArgs e)
        {
            // Edits already made to Skills and its items stay in memory; nothing here writes them
            // back.
            Result = false;
        }

        private void CanCancel(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CreateSkill(Object sender, ExecutedRoutedEventArgs e)
        {
            // Trim drops surrounding spaces, so " Cutting " is stored as "Cutting". NewSkillName
            // is non-blank here because CanCreateSkill checks it.
            var newSkill = new Skill() { Name = NewSkillName.Trim() };
            var newItem = new SkillViewItem(newSkill);
            // SetNew marks the item so DeleteSkill can drop it from the list instead of flagging
            // it.
            newItem.SetNew();
            Skills.Add(newItem);
            // Clearing the name disables CreateSkill until new text is typed.
            NewSkillName = string.Empty;
        }

        private void CanCreateSkill(Object sender, CanExecuteRoutedEventArgs e)
        {
            // The duplicate check compares the trimmed text ordinally, so "Cutting " clashes with
            // "Cutting" but "cutting" does not. Skills flagged deleted stay in the list, so their
            // names still block reuse.
            e.CanExecute = (!String.IsNullOrWhiteSpace(NewSkillName)
                            && !Skills.Any(s => string.CompareOrdinal(s.Name, NewSkillName.Trim()) == 0));
        }

        private void DeleteSkill(Object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing changes unless the user answers Yes.
            if (DXMessageBox.Show(ApplicationResources.Dialog_AreYouSure,
                                  ApplicationResources.Dialog_DeleteSkill,
                                  MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A new skill has never been stored, so it is just removed; an existing one stays
                // in Skills flagged deleted so UpdateSkills can see it.
                if (SelectedSkill.IsNew)
                {
                    Skills.Remove(SelectedSkill);
                }
                else
                {
                    SelectedSkill.SetDeleted();
                    // Clearing the selection disables delete and both add commands until another
                    // skill is picked.
                    SelectedSkill = null;
                }
            }
        }

        private void CanDeleteSkill(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedSkill != null);
        }

        private void RemoveDEMs(Object sender, ExecutedRoutedEventArgs e)
        {
            // Each pass removes the first entry, so this loop ends only if removing it from the
            // skill's DEMs also takes it out of SelectedDEMs.
            while(SelectedDEMs.Any())
            {
                SelectedSkill.DEMs.Remove(SelectedDEMs.First());
            }
        }

        private void CanRemoveDEMs(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedDEMs.Any());
        }

        private void AddDEMs(Object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog view is resolved from the container on each call, centred over the main
            // window and shown modally.
            var demSelector = container.Resolve<DEMSelectorView>();
            demSelector.Owner = Application.Current.MainWindow;
            demSelector.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var result = demSelector.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true adds anything.
            if (result.HasValue && result.Value)
            {
                foreach (var dem in demSelector.SelectedWorkflows)
                {
                    // Entries whose Id is already on the skill are skipped, so choosing the same
                    // item twice adds it once.
                    if(!SelectedSkill.DEMs.Any(d=>d.Id == dem.Id))
                    SelectedSkill.DEMs.Add(dem);
                }
            }
        }

        private void CanAddDEMs(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedSkill != null);
        }

        private void RemoveWorkflows(Object sender, ExecutedRoutedEventArgs e)
        {
            // Same rule as RemoveDEMs: the loop ends only if each removal also takes the entry out
            // of SelectedWorkflows.
            while(SelectedWorkflows.Any())
            {
                selectedSkill.Workflows.Remove(SelectedWorkflows.First());
            }
        }

        private void CanRemoveWorkflows(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedWorkflows.Any());
        }

        private void AddWorkflows(Object sender, ExecutedRoutedEventArgs e)
        {
            var workflowSelector = container.Resolve<WorkflowSelectorView>();
            workflowSelector.Owner = Application.Current.MainWindow;
            workflowSelector.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var result = workflowSelector.ShowDialog();
            if (result.HasValue && result.Value)
            {
                foreach (var workflow in workflowSelector.SelectedDEMs)
                {
                    // Skips workflows whose Id is already assigned, e.g. picking Ids 3 and 5 when
                    // 3 is present adds only 5.
                    if (!SelectedSkill.Workflows.Any(wf => wf.Id == workflow.Id))
                        SelectedSkill.Workflows.Add(workflow);
                }
                // Empties the selector's list once its items have been copied to the skill.
                workflowSelector.SelectedDEMs.Clear();
            }
        }

        private void CanAddWorkflows(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedSkill != null);
        }


        #endregion


        #region Data Methods

        /// <summary>
        /// Initializes the data.
        /// </summary>
        private IEnumerable<Skill> GetInitialData()
        {
            var skills = new List<Skill>();
            using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>())
            {
                // Expand makes the query fetch each skill's DEMs and workflow definitions along
                // with it, so they are loaded before the unit of work is disposed; results are
                // sorted by name.
                skills = unitOfWork.GetRepository<Skill>().GetAll().Expand(s => s.DEMs).Expand(s => s.WorkflowDefinitions).OrderBy(s => s.Name).ToList();
            }
            return skills;
        }

        #endregion
    }
}
