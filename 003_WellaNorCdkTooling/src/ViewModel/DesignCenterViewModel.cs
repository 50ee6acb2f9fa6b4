/*
 * Runs a workflow design window that holds one WorkflowDesigner at a time, exposes its canvas and
 * property grid as bindable views, and routes menu commands to handlers. New, Open and Load each
 * pass through SaveQuestion, then ResetDesigner builds a fresh designer, the workflow is loaded,
 * ModelChanged copies its XAML into ActiveWorkflow, and the workflow is marked clean.
 * WorkflowSource records where the open workflow came from, and SaveQuestion uses it to choose
 * between writing a file and sending to the repository. Validation results reach Errors through a
 * service published on each new designer, and they gate sending and the save prompt. Dialog
 * windows are resolved from the Unity container and owned by the main window.
 */
using System;
using System.Activities;
using System.Activities.Core.Presentation;
using System.Activities.Presentation;
using System.Activities.Presentation.Toolbox;
using System.Activities.Presentation.Validation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using WellaNor.Cdk.Tooling.Model;
using WellaNor.Cdk.Tooling.Services;
using WellaNor.Cdk.Tooling.View;
using Unity;
using Unity.Resolution;
using Microsoft.Win32;

namespace WellaNor.Cdk.Tooling.ViewModel
{
    public class DesignCenterViewModel : ViewModelBase
    {
        #region Member Variables

        /// <summary>
        /// Resolves every dialog window and the toolbox view, so each view's constructor
        /// dependencies come from its registrations.
        /// </summary>
        private readonly IUnityContainer container;
        /// <summary>
        /// The one live designer, or null when no workflow is open; CanSave, CanPrint and CanClose
        /// enable their commands only while it is set.
        /// </summary>
        private WorkflowDesigner designer;
        private UIElement designerView;
        private UIElement propertiesInspectorView;
        private WorkflowViewItem activeWorkflow;

        #endregion

        #region Constructor

        /// <summary>
        /// Metadata registration runs on every construction, before any designer can be created by
        /// a command.
        /// </summary>
        public DesignCenterViewModel(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
            DisplayName = DesignerStrings.ApplicationName;

            RegisterMetaData();
        }

        #endregion

        #region Commands

        /// <summary>
        /// The commands are static and shared by every instance; they run only where the Commands
        /// bindings below are attached to a UI element.
        /// </summary>
        static RoutedCommand newCommand = new RoutedCommand("NewCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand NewCommand { get { return newCommand; } }

        static RoutedCommand openCommand = new RoutedCommand("OpenCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand OpenCommand { get { return openCommand; } }

        static RoutedCommand loadCommand = new RoutedCommand("LoadCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand LoadCommand { get { return loadCommand; } }

        static RoutedCommand saveCommand = new RoutedCommand("SaveCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand SaveCommand { get { return saveCommand; } }

        static RoutedCommand sendCommand = new RoutedCommand("SendCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand SendCommand { get { return sendCommand; } }

        static RoutedCommand printCommand = new RoutedCommand("PrintCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand PrintCommand { get { return printCommand; } }

        static RoutedCommand closeCommand = new RoutedCommand("CloseCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand CloseCommand { get { return closeCommand; } }

        static RoutedCommand aboutCommand = new RoutedCommand("AboutCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand AboutCommand { get { return aboutCommand; } }

        static RoutedCommand manageSkillsCommand = new RoutedCommand("ManageSkillsCommand", typeof(DesignCenterViewModel));
        public static RoutedCommand ManageSkillsCommand { get { return manageSkillsCommand; } }

        public CommandBindingCollection Commands
        {
            get
            {
                // Each read builds a new collection of bindings, so the same handlers get bound
                // once per read.
                return new CommandBindingCollection
                           {
                               new CommandBinding(NewCommand, New, CanNew),
                               new CommandBinding(OpenCommand, Open, CanOpen),                               
                               new CommandBinding(LoadCommand, Load, CanLoad),
                               new CommandBinding(SaveCommand, Save, CanSave),
                               new CommandBinding(SendCommand, Send, CanSend),
                               new CommandBinding(PrintCommand, Print, CanPrint),
                               new CommandBinding(CloseCommand, Close, CanClose),
                               new CommandBinding(AboutCommand, About, CanAbout),
                               new CommandBinding(ManageSkillsCommand, ManageSkills, CanManageSkills)
                           };
            }
        }

        #endregion

        #region Observed Properties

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

        public UIElement DesignerView
        {
            get
            {
                return designerView;
            }
            set
            {
                if (designerView != value)
                {
                    designerView = value;
                    RaisePropertyChanged(() => DesignerView);
                }
            }
        }

        public UIElement PropertiesInspectorView
        {
            get
            {
                return propertiesInspectorView;
            }

            set
            {
                if (propertiesInspectorView != value)
                {
                    propertiesInspectorView = value;
                    RaisePropertyChanged(() => PropertiesInspectorView);
                }
            }
        }

        /// <summary>
        /// Resolved from the container on each read rather than stored in a field.
        /// </summary>
        public UIElement ToolboxControl
        {
            get
            {
                return container.Resolve<ToolboxControlView>();
            }
        }

        public WorkflowViewItem ActiveWorkflow
        {
            get
            {
                return activeWorkflow;
            }

            set
            {
                if (activeWorkflow != value)
                {
                    activeWorkflow = value;
                    RaisePropertyChanged(() => ActiveWorkflow);
                }
            }
        }

        /// <summary>
        /// The same collection instance is kept for the whole life of the view model;
        /// RemoveDesigner clears it, while CanSend and SaveQuestion read it.
        /// </summary>
        private ObservableCollection<ValidationErrorInfo> errors = new ObservableCollection<ValidationErrorInfo>();
        public ObservableCollection<ValidationErrorInfo> Errors
        {
            get
            {
                return errors;
            }
        }

        internal LoadWorkflowView RepositoryWorkflows { get; set; }

        /// <summary>
        /// Holds New, File or Repository; RemoveDesigner sets it back to New.
        /// </summary>
        private WorkflowSource WorkflowSource { get; set; }

        private WorkflowDesigner Designer
        {
            get
            {
                return designer;
            }

            // Only stores the value and raises no change notification; the bound views are
            // published through DesignerView and PropertiesInspectorView instead.
            set
            {
                if (designer != value)
                {
                    designer = value;
                }
            }
        }

        #endregion

        #region Public APIs

        /// <summary>
        /// Asks whether to keep unsaved changes before the current workflow is replaced or closed.
        /// It returns false when the user cancels, chooses Yes for a repository workflow that
        /// still has entries in Errors, or chooses Yes but the changes are not saved or sent.
        /// Warnings count here too. A No answer returns true and
        /// the changes are dropped. With no dirty workflow or no designer, it returns true without
        /// asking.
        /// </summary>
        public bool SaveQuestion()
        {
            if (ActiveWorkflow != null && ActiveWorkflow.IsDirty && (Designer != null))
            {
                MessageBoxResult result = MessageBox.Show(DesignerStrings.SaveChangesBeforeLeaving,
                                                          DesignerStrings.SaveChanges, MessageBoxButton.YesNoCancel,
                                                          MessageBoxImage.Question);

                // Any answer other than Cancel or Yes, that is No, leaves the switch and reaches
                // the final return true, so the unsaved edits are dropped.
                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        {
                            if (WorkflowSource == WorkflowSource.Repository)
                            {
                                // Any entry blocks here, warnings included, even though CanSend
                                // only blocks on entries whose IsWarning is false.
                                if (Errors.Count != 0)
                                {
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, DesignerStrings.WorkflowNotUpdatedInRepository, ActiveWorkflow.Name), DesignerStrings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                                    return false;
                                }
                                Send(null, null);
                            }
                            else
                            {
                                Save(null, null);
                            }
                        }
                        // Save and Send call SetClean only when their dialog is confirmed, so
                        // cancelling the file dialog or the send dialog leaves IsDirty true and
                        // this returns false.
                        return !ActiveWorkflow.IsDirty;
                }
            }

            return true;
        }

        #endregion

        #region Private APIs

        /// <summary>
        /// Register metadata up front since we are using the designer out of order
        /// </summary>
        private static void RegisterMetaData()
        {
            var context = new DesignerMetadata();
            context.Register();
        }
        #region Menu Commands

        private void New(object sender, ExecutedRoutedEventArgs e)
        {
            // The existing workflow is closed only if the user did not cancel and any save or send
            // finished.
            if (SaveQuestion())
            {
                this.WorkflowSource = WorkflowSource.New;
                ResetDesigner();
                // An empty ActivityBuilder gives a blank workflow, and the new WorkflowViewItem
                // keeps its default name.
                Designer.Load(new ActivityBuilder());
                ActiveWorkflow = new WorkflowViewItem();
                // Called directly so XamlDefinition takes the designer's text at once; SetClean
                // then runs so the freshly loaded workflow starts clean whatever that sync did.
                ModelChanged(null, EventArgs.Empty);
                ActiveWorkflow.SetClean();
            }
        }

        private void CanNew(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Open(object sender, ExecutedRoutedEventArgs e)
        {
            if (SaveQuestion())
            {
                OpenFileDialog fileDialog = new OpenFileDialog
                                                {
                                                    Filter = "XAML Files (*.xaml)|*.xaml",
                                                    Title = "Open"
                                                };

                // ShowDialog returns a nullable bool, and a null result is treated the same as
                // Cancel.
                if (fileDialog.ShowDialog() ?? false)
                {
                    this.WorkflowSource = WorkflowSource.File;
                    ResetDesigner();
                    // The workflow name comes from the file name without its folder or extension,
                    // so "C:\flows\Intake.xaml" becomes "Intake".
                    Designer.Load(fileDialog.FileName);
                    ActiveWorkflow = new WorkflowViewItem
                                         {
                                             Name = Path.GetFileNameWithoutExtension(fileDialog.FileName),
                                             XamlDefinition = Designer.Text
                                         };
                    ModelChanged(null, EventArgs.Empty);
                    ActiveWorkflow.SetClean();
                }
            }
        }

        private void CanOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Load(object sender, ExecutedRoutedEventArgs e)
        {
            if (SaveQuestion())
            {
                LoadWorkflowView view = container.Resolve<LoadWorkflowView>();
                view.Owner = Application.Current.MainWindow;
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (view.ShowDialog() ?? false)
                {
                    // The reset comes before the source and active workflow are set, since
                    // RemoveDesigner sets WorkflowSource to New and ActiveWorkflow to null.
                    ResetDesigner();

                    this.WorkflowSource = WorkflowSource.Repository;
                    ActiveWorkflow = view.SelectedWorkflow;
                    // The designer loads from the selected workflow's stored XAML through Text
                    // followed by the parameterless Load.
                    Designer.Text = ActiveWorkflow.XamlDefinition;
                    Designer.Load();
                    ModelChanged(null, EventArgs.Empty);
                    ActiveWorkflow.SetClean();
                }
            }
        }

        private void CanLoad(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            // Always asks for a path; there is no remembered file to write back to.
            SaveFileDialog fileDialog = new SaveFileDialog
                                            {
                                                Filter = "XAML Files (*.xaml)|*.xaml",
                                                Title = "Save"
                                            };

            if (fileDialog.ShowDialog() ?? false)
            {
                Designer.Save(fileDialog.FileName);
                ActiveWorkflow.SetClean();
            }
        }

        private void CanSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = designer != null;
        }

        private void Send(object sender, ExecutedRoutedEventArgs e)
        {
            // ParameterOverride hands ActiveWorkflow to the view's constructor parameter named
            // "workflow", so the send dialog works on the open workflow.
            var view = container.Resolve<SendWorkflowView>(new ParameterOverride("workflow", ActiveWorkflow));
            view.Owner = Application.Current.MainWindow;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (view.ShowDialog() ?? false)
            {
                DXMessageBox.Show(string.Format(CultureInfo.CurrentCulture, DesignerStrings.WorkflowSavedToRepository, ActiveWorkflow.Name), DesignerStrings.Success, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                ActiveWorkflow.SetClean();
            }
        }

        private void CanSend(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only with no non-warning errors and either a repository source or an active
            // workflow whose name is in PreInstalled.UnprotectedWorkflows; a file-opened workflow
            // named in that list with only warnings can therefore be sent.
            e.CanExecute = !Errors.Any(err => !err.IsWarning) && (WorkflowSource == WorkflowSource.Repository || (ActiveWorkflow != null && PreInstalled.UnprotectedWorkflows.Contains(ActiveWorkflow.Name)));
        }

        private void Print(object sender, ExecutedRoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() ?? false)
            {
                var element = DesignerView as FrameworkElement;

                var capabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);

                // The smaller of the two ratios keeps the aspect ratio and fits both sides: an
                // imageable area of 700 by 1000 and a view of 1400 by 1000 give 0.5 and 1.0, so
                // the scale is 0.5.
                var scale = Math.Min(capabilities.PageImageableArea.ExtentWidth / element.ActualWidth,
                                     capabilities.PageImageableArea.ExtentHeight / element.ActualHeight);

                var originalTransform = DesignerView.RenderTransform;

                DesignerView.RenderTransform = new ScaleTransform(scale, scale);

                // RenderSize ignores RenderTransform, so this is still the on-screen layout size
                // and is used below to restore the layout.
                var originalSize = DesignerView.RenderSize;
                var extentSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);

                // Layout is redone at the page's imageable size and origin so the printed visual
                // lines up with the printable area of the page.
                DesignerView.Measure(extentSize);
                DesignerView.Arrange(new Rect(new Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), extentSize));

                printDialog.PrintVisual(DesignerView, "Print Results");

                // The transform and layout are put back after printing so the on-screen designer
                // returns to its size and position.
                DesignerView.RenderTransform = originalTransform;
                DesignerView.Measure(originalSize);
                DesignerView.Arrange(new Rect(new Point(0, 0), originalSize));
            }
        }

        private void CanPrint(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = designer != null;
        }

        private void Close(object sender, ExecutedRoutedEventArgs e)
        {
            // The designer is torn down only if the user did not cancel and any save or send
            // finished.
            if (SaveQuestion())
            {
                RemoveDesigner();
            }
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = designer != null;
        }

        private void About(object sender, ExecutedRoutedEventArgs e)
        {
            AboutView view = container.Resolve<AboutView>();
            view.Owner = Application.Current.MainWindow;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            view.ShowDialog();
        }

        private void CanAbout(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ManageSkills(object sender, ExecutedRoutedEventArgs e)
        {
            var view = container.Resolve<ManageSkillsView>();
            view.Owner = Application.Current.MainWindow;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            view.ShowDialog();
        }

        private void CanManageSkills(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Designer Interactions

        private void ResetDesigner()
        {
            // An existing designer is first detached so its ModelChanged handler no longer fires
            // into this view model.
            if (Designer != null)
            {
                RemoveDesigner();
            }

            Designer = new WorkflowDesigner();
            DesignerView = Designer.View;
            PropertiesInspectorView = Designer.PropertyInspectorView;
            Designer.ModelChanged += ModelChanged;
            // Each new designer gets its own validation error service that receives this view
            // model, which is how validation results are passed back to it.
            Designer.Context.Services.Publish<IValidationErrorService>(new WorkflowValidationErrorService(this));           
        }

        /// <summary>
        /// Needs a non-null Designer for the unsubscribe below; Close is enabled only while one
        /// exists, and ResetDesigner checks before calling.
        /// </summary>
        private void RemoveDesigner()
        {
            // Clears the active workflow, source and errors along with the views, so the window
            // returns to its empty state.
            ActiveWorkflow = null;
            this.WorkflowSource = WorkflowSource.New;
            Errors.Clear();
            DesignerView = null;
            PropertiesInspectorView = null;
            Designer.ModelChanged -= ModelChanged;
            Designer = null;
        }

        private void ModelChanged(object sender, EventArgs e)
        {
            // Model changes can arrive while a designer exists; Flush writes the current model
            // into Designer.Text before it is copied.
            if (Designer != null)
            {
                Designer.Flush();
                ActiveWorkflow.XamlDefinition = Designer.Text;
            }
        }

        #endregion

        #endregion
    }
}
