/*
 * Drives a WPF dialog inside Visual Studio that creates a workflow from a XAML template and adds
 * it to the active project, along with optional XML descriptor files, a readme, assembly
 * references, project properties and an App.Config. On activation, version radio buttons are built
 * from configuration, and the chosen version selects a template folder under the install path
 * whose XAML files fill the template list. On OK the form is validated, the template is copied to
 * the TEMP folder, its Class attribute and placeholders are rewritten, and the copy is added
 * through the automation object. The XML helpers append lines to a shared builder that AddReadMe
 * later writes into a new text document, so they must run before it.
 */
namespace WellaNor.VS.Addin
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using EnvDTE;

    using EnvDTE80;

    public partial class MainWindow : System.Windows.Window
    {
        // value to be used with Path.Combine(Environment.GetEnvironmentVariable("ExtensibilityToolsInstallPath"), "Addin");
        private const string EnvironmentVariable = "ExtensibilityToolsInstallPath";

        /// <summary>
        /// Automation root passed to the constructor; the active project lookup, item adds and the
        /// readme document all go through it.
        /// </summary>
        private DTE2 applicationObject;

        /// <summary>
        /// Name of the checked version radio button, used as the subfolder under Templates;
        /// RenderVersionRadioButtons sets it first and Version_Checked changes it afterwards.
        /// </summary>
        private string TemplateVersion { get; set; }

        private string TemplateDirectory
        {
            get
            {
                // Recomputed on every read, so a missing folder surfaces at each template or XML
                // access; for example an add-in folder X\Addin and version V1 give
                // X\Addin\Templates\V1.
                var path = Path.Combine(GetInstallPath(), "Templates", this.TemplateVersion);
                if (!Directory.Exists(path))
                {
                    throw new DirectoryNotFoundException(path);
                }

                return path;
            }
        }

        private static string TempPath
        {
            // Generated files are staged in this folder before being added to the project, and
            // files of the same name are overwritten.
            get { return Environment.GetEnvironmentVariable("TEMP"); }
        }

        /// <summary>
        /// This and the three getters below reread the whole template text from disk on every
        /// access, joining the template folder and a resource-held file name with a backslash.
        /// </summary>
        private string ExternalXmlFile
        {
            get { return File.ReadAllText(string.Format("{0}\\{1}", this.TemplateDirectory, Addin.Resources.ExternalWfTemplate)); }
        }

        private string EventXmlFile
        {
            get { return File.ReadAllText(string.Format("{0}\\{1}", this.TemplateDirectory, Addin.Resources.EventXmlTemplate)); }
        }

        private string OperationXmlFile
        {
            get { return File.ReadAllText(string.Format("{0}\\{1}", this.TemplateDirectory, Addin.Resources.OperationXmlTemplate)); }
        }

        private string ScheduleXmlFile
        {
            get { return File.ReadAllText(string.Format("{0}\\{1}", this.TemplateDirectory, Addin.Resources.ScheduleXmlTemplate)); }
        }

        /// <summary>
        /// Re-queried on each read; the project comes from the current solution selection rather
        /// than being cached, so it follows whatever the user has selected at that moment.
        /// </summary>
        private Project GetActiveProject
        {
            get
            {
                try
                {
                    // ActiveSolutionProjects comes back untyped; the Array cast, the length check
                    // and the empty catch all lead to null when nothing usable is selected, which
                    // ValidateForm checks for.
                    var activeProjectObject = ((EnvDTE._DTE)applicationObject.DTE).ActiveSolutionProjects as Array;
                    if (activeProjectObject != null)
                    {
                        if (activeProjectObject.Length > 0)
                        {
                            return activeProjectObject.GetValue(0) as Project;
                        }
                    }
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Workflow name with the XAML suffix stripped, set in Ok_Click before any file is
        /// generated; AddNewWorkflow, ReplaceWorkflowData and ReadmeFile read it.
        /// </summary>
        private string WorkflowName { get; set; }

        /// <summary>
        /// Fallback folder for reference assemblies, which is the same versioned template
        /// directory.
        /// </summary>
        private string GetLocalWellaNorDllPath
        {
            get { return TemplateDirectory; }
        }

        /// <summary>
        /// Prefers the reference folder named in configuration when it exists on disk, otherwise
        /// the template directory, so both paths can end up being the same folder.
        /// </summary>
        private string GetWellaNorDllPath
        {
            get
            {
                if (Directory.Exists(WellaNorAddinConfiguration.Instance.ActiveProject.References.WellaNorReferences.Path))
                {
                    return WellaNorAddinConfiguration.Instance.ActiveProject.References.WellaNorReferences.Path;
                }

                return GetLocalWellaNorDllPath;
            }
        }

        /// <summary>
        /// Matches the selected template name after lowercasing, so a template named
        /// MyStateChangeFlow counts as a state workflow.
        /// </summary>
        private bool IsStateWorkflow
        {
            get
            {
                var selectedTemplate = (CustomListItem)listWorkflowTemplates.SelectedItem;
                return selectedTemplate.Name.ToLower().Contains("statechange");
            }
        }

        /// <summary>
        /// Lowercased substring match on "schedule"; Ok_Click tests the state check first, so a
        /// name matching both is handled as a state workflow.
        /// </summary>
        private bool IsScheduledWorkflow
        {
            get
            {
                var selectedTemplate = (CustomListItem)listWorkflowTemplates.SelectedItem;
                return selectedTemplate.Name.ToLower().Contains("schedule");
            }
        }

        /// <summary>
        /// Returns false when no template is selected; a name containing either "script" or
        /// "powershell" after lowercasing counts as a script workflow.
        /// </summary>
        private bool IsScriptWorkflow
        {
            get
            {
                if (null == listWorkflowTemplates.SelectedItem)
                {
                    return false;
                }

                var selectedTemplate = (CustomListItem)listWorkflowTemplates.SelectedItem;
                return (selectedTemplate.Name.ToLower().Contains("script") || selectedTemplate.Name.ToLower().Contains("powershell"));
            }
        }

        /// <summary>
        /// For a workflow named Foo this gives Readme-Foo.txt.
        /// </summary>
        private string ReadmeFile
        {
            get
            {
                return string.Format("Readme-{0}.txt", this.WorkflowName);
            }
        }

        /// <summary>
        /// Collects one line per generated XML file during Ok_Click; AddReadMe inserts its whole
        /// content into the readme.
        /// </summary>
        private StringBuilder readMeBuilder = new StringBuilder();

        /// <summary>
        /// Fallback namespace used by GetNamespace when the project's RootNamespace cannot be read.
        /// </summary>
        private static string NamespaceIfEmptyValue
        {
            get { return Addin.Resources.DefaultNamespace; }
        }

        /// <summary>
        /// A null automation object throws ArgumentNullException before InitializeComponent builds
        /// the XAML-defined controls.
        /// </summary>
        public MainWindow(DTE2 applicationObject)
        {
            if (applicationObject == null)
            {
                throw new ArgumentNullException("applicationObject");
            }

            this.applicationObject = applicationObject;
            InitializeComponent();
        }

        /// <summary>
        /// Returns the environment variable's value with Addin appended; throws
        /// InvalidOperationException when the variable is missing or whitespace, and
        /// DirectoryNotFoundException when that folder does not exist.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static string GetInstallPath()
        {
            var value = Environment.GetEnvironmentVariable(EnvironmentVariable);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new InvalidOperationException("Environment Variable not set.");
            }

            value = Path.Combine(value, "Addin");
            if (!Directory.Exists(value))
            {
                throw new DirectoryNotFoundException(value);
            }

            return value;
        }

        /// <summary>
        /// Runs on every activation, not only the first, so the render methods guard against
        /// refilling: the lists fill only while empty, and RegisterName rejects repeated radio
        /// button names.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Shows the message of any unhandled exception in the app domain in a dialog.
            AppDomain.CurrentDomain.UnhandledException
                += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // The radio buttons must come first because they set TemplateVersion, which
            // TemplateDirectory needs when RenderControls enumerates templates.
            RenderVersionRadioButtons();
            RenderControls();
        }

        /// <summary>
        /// Overwrites any existing file at the path with the given text.
        /// </summary>
        private static void SaveNewFile(string data, string file)
        {
            File.WriteAllText(file, data);
        }

        /// <summary>
        /// Names of the framework references listed in configuration, in configuration order;
        /// AddReferences looks them up and adds them by name exactly as given.
        /// </summary>
        private static string[] GetMsProjectReferences()
        {
            var list = new List<string>();

            foreach (WellaNorAddinConfigurationActiveProjectReferencesReference reference in WellaNorAddinConfiguration.Instance.ActiveProject.References.MicrosoftReferences)
            {
                list.Add(reference.Name);
            }

            return list.ToArray();
        }

        /// <summary>
        /// State names from configuration; they fill listStates, whose selected items become the
        /// comma-joined states in the state-change XML.
        /// </summary>
        private static string[] GetWorkflowStates()
        {
            var list = new List<string>();
            foreach (WellaNorAddinConfigurationFormState p in WellaNorAddinConfiguration.Instance.Form.WorkflowStates)
            {
                list.Add(p.Name);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Any failure, including having no active project, falls back to the default namespace
        /// resource instead of throwing.
        /// </summary>
        private string GetNamespace()
        {
            try
            {
                return GetActiveProject.Properties.Item("RootNamespace").Value.ToString();
            }
            catch (Exception)
            {
            }

            return NamespaceIfEmptyValue;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show((e.ExceptionObject as Exception).Message);
            return;
        }

        private void RenderControls()
        {
            // The script row depends on the selected template, so it is updated on every call,
            // before the lists are checked.
            RenderScriptControls();

            // The lists are filled only while empty. Version_Checked empties the template list
            // first, so a version change reloads it.
            if (!listWorkflowTemplates.HasItems)
            {
                // EnumerateWorkflowTemplates throws ApplicationException when the folder holds no
                // templates, which ends this call before the states list is filled.
                foreach (var item in EnumerateWorkflowTemplates())
                {
                    var x = new CustomListItem() { Name = item };
                    listWorkflowTemplates.Items.Add(x);
                }

                // Selecting the first item gives the Is...Workflow checks a selection to read
                // right after loading.
                listWorkflowTemplates.SelectedIndex = 0;
            }

            if (!listStates.HasItems)
            {
                foreach (var item in GetWorkflowStates())
                {
                    var x = new CustomListItem() { Name = item };
                    listStates.Items.Add(x);
                }

                listStates.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Builds one radio button per configured version into StackVersions; the control name
        /// drops spaces, dots and hyphens, so version "A 1.0" becomes chkVersionA10.
        /// </summary>
        private void RenderVersionRadioButtons()
        {
            foreach (WellaNorAddinConfigurationFormSettingsVersion version in WellaNorAddinConfiguration.Instance.Form.Settings.DcacVersions)
            {
                var versionRadioButton = new RadioButton();
                versionRadioButton.Name = string.Format("chkVersion{0}", version.Name).Replace(" ", string.Empty).Replace(".", string.Empty).Replace("-", string.Empty);
                versionRadioButton.IsChecked = version.Default;
                // The handler is attached after IsChecked is set, so the initial default check
                // does not raise Version_Checked; the next statement sets TemplateVersion directly
                // instead, only for the first checked button while it is still empty.
                versionRadioButton.Checked += this.Version_Checked;
                if (versionRadioButton.IsChecked.Value && string.IsNullOrEmpty(this.TemplateVersion))
                {
                    this.TemplateVersion = version.Name;
                }
                versionRadioButton.Content = version.Name;
                // The shared group name lets only one version be checked at a time.
                versionRadioButton.GroupName = "version";
                versionRadioButton.ToolTip = string.Format("EvteTo vCAC Version {0}", versionRadioButton.Content);
                versionRadioButton.Margin = new Thickness(0, 0, 4, 0);
                try
                {
                    // RegisterName throws when the name is already registered, as on a later
                    // activation or with two versions that reduce to the same name; the empty
                    // catch then skips adding that button.
                    this.RegisterName(versionRadioButton.Name, versionRadioButton);
                    StackVersions.Children.Add(versionRadioButton);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Clearing the template list makes RenderControls reload it from the new version's folder;
        /// the states list is not cleared and keeps its items.
        /// </summary>
        private void Version_Checked(object sender, RoutedEventArgs e)
        {
            TemplateVersion = ((RadioButton)sender).Content.ToString();
            listWorkflowTemplates.Items.Clear();
            RenderControls();
        }

        /// <summary>
        /// Adds the configured framework references and keeps any that already exist; errors are
        /// shown in a message box rather than thrown.
        /// </summary>
        private void AddMsRefs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddReferences(GetMsProjectReferences(), ReferenceType.Microsoft, false);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void AddDopsRefs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // replaceReference is true here, so assemblies already referenced under the same
                // file name are removed and re-added from the resolved path.
                AddReferences(GetDopsProjectReferences(), ReferenceType.WellaNor, true);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Order matters: validation runs first, WorkflowName is set before AddNewWorkflow uses it,
        /// and the XML helpers fill readMeBuilder before AddReadMe writes it. The window closes
        /// only when no exception escapes the steps.
        /// </summary>
        private void Ok_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!ValidateForm())
                {
                    return;
                }

                // The suffix is stripped, so entering Foo with the XAML suffix still gives
                // WorkflowName Foo; the XML helpers below receive the raw text box value instead.
                WorkflowName = txtWorkflowName.Text.Replace(Addin.Resources.XamlSuffix, string.Empty);
                AddNewWorkflow();
                if (chkXml.IsChecked.Value)
                {
                    if (this.IsStateWorkflow)
                    {
                        // All selected states are passed, so a multi-selection becomes a
                        // comma-joined list in the XML.
                        var states = listStates.SelectedItems.Cast<CustomListItem>().ToList();
                        AddExternalXml(this.txtWorkflowName.Text, states, this.txtCustomProperty.Text);
                    }
                    else if (this.IsScheduledWorkflow)
                    {
                        AddScheduleEventXml(this.txtWorkflowName.Text, this.txtPlaceHolder1.Text);
                    }
                    else
                    {
                        // Workflows that are neither state-change nor scheduled get both an event
                        // and an operation XML built from the same event name.
                        AddEventXml(this.txtWorkflowName.Text, this.txtPlaceHolder1.Text);
                        AddOperationXml(this.txtWorkflowName.Text, this.txtPlaceHolder1.Text);
                    }

                    // Runs only when XML was generated, since its content comes from
                    // readMeBuilder.
                    AddReadMe();
                }

                if (chkImportMsRefs.IsChecked.Value)
                {
                    AddReferences(GetMsProjectReferences(), ReferenceType.Microsoft, false);
                }

                if (chkImportDopsRefs.IsChecked.Value)
                {
                    // Unlike AddDopsRefs_Click, the OK path passes replaceReference false, so
                    // existing references are kept.
                    AddReferences(GetDopsProjectReferences(), ReferenceType.WellaNor, false);
                }

                if (chkConfigureProject.IsChecked.Value)
                {
                    // Properties are written before App.Config is added; a failing property write
                    // jumps to the catches below, which skips AddAppConfig and Close.
                    OverrideProjectProperties();
                    AddAppConfig();
                }

                Close();
            }
            catch (NullReferenceException)
            {
                // project not set to active 
                // (wellanor is not part of the project)
                // do not display exception 
                // just ignore exception...
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(string.Format(ex.Message));
            }
            catch (Exception ex)
            {
                // Errors whose message contains "project unavailable" in any case are not shown;
                // all others are shown with their stack trace.
                if (!ex.Message.ToLower().Contains("project unavailable"))
                {
                    MessageBox.Show(string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Mirrors the workflow name into the event field, so the event name defaults to the
        /// workflow name, and shows the XML tab only while a name is entered. ChangePanelVisibility
        /// calls this with null event args, which it never reads.
        /// </summary>
        private void WorkflowTxtChange(object sender, TextChangedEventArgs e)
        {
            txtPlaceHolder1.Text = txtWorkflowName.Text;
            if (txtWorkflowName.Text.Length > 0)
            {
                tabXml.Visibility = Visibility.Visible;

                txtWorkflowName.Background = System.Windows.Media.Brushes.White;
                TabWorkflowText.Text = Addin.Resources.TabWorkflow;
                imgWflowDown.Visibility = Visibility.Visible;
                imgWflowRight.Visibility = Visibility.Hidden;
            }
            else
            {
                tabXml.Visibility = Visibility.Hidden;
                // Clearing the name also hides the add button; TabControl_SelectionChanged shows
                // it again when the XML tab is opened.
                btnAdd.Visibility = Visibility.Hidden;
                imgWflowDown.Visibility = Visibility.Hidden;
                imgWflowRight.Visibility = Visibility.Visible;
                TabWorkflowText.Text = Addin.Resources.TabCreateWorkflow;
            }
        }

        /// <summary>
        /// Searches only the top level of the template folder for files ending in the XAML suffix
        /// and returns their names without extension, so Foo plus the suffix becomes Foo. When none
        /// are found it throws ApplicationException naming the folder.
        /// </summary>
        private string[] EnumerateWorkflowTemplates()
        {
            string[] templates = Directory.GetFiles(this.TemplateDirectory, string.Format("*{0}", Addin.Resources.XamlSuffix), SearchOption.TopDirectoryOnly);
            if (templates == null || templates.Length == 0)
            {
                throw new ApplicationException(string.Format(Addin.Resources.NoTemplatesFound, this.TemplateDirectory));
            }

            var list = new List<string>();
            for (int i = 0; i < templates.Length; i++)
            {
                list.Add(Path.GetFileNameWithoutExtension(templates[i]));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Copies the add-in folder's Configuration\App.Config to TEMP, overwriting any earlier
        /// copy, and adds it to the project; any failure, including an unset install variable, only
        /// skips the config.
        /// </summary>
        private void AddAppConfig()
        {
            try
            {
                string configPath = string.Format(@"{0}\Configuration\App.Config", GetInstallPath());
                string destinationPath = string.Format(@"{0}\App.Config", TempPath);
                File.Copy(configPath, destinationPath, true);
                this.applicationObject.ItemOperations.AddExistingItem(destinationPath);
            }
            catch (Exception)
            {
                // config file will not be added 
            }
        }

        /// <summary>
        /// Turns each configured reference file name into a full path, trying GetWellaNorDllPath
        /// first and then the template folder, so X.dll with folder P becomes P\X.dll. A file found
        /// in neither place is logged to the event log as a warning and left out, so the result can
        /// be shorter than the configuration list.
        /// </summary>
        private string[] GetDopsProjectReferences()
        {
            var referenceList = new List<string>();

            foreach (WellaNorAddinConfigurationActiveProjectReferencesWellaNorReferencesReference reference in WellaNorAddinConfiguration.Instance.ActiveProject.References.WellaNorReferences.Reference)
            {
                var refPath = string.Format("{0}\\{1}", GetWellaNorDllPath, reference.Name);

                if (!File.Exists(refPath))
                {
                    refPath = string.Format("{0}\\{1}", GetLocalWellaNorDllPath, reference.Name);
                    if (File.Exists(refPath))
                    {
                        referenceList.Add(refPath);
                    }
                    else
                    {
                        EventLog.WriteEntry("WellaNor VsAddin", string.Format("Reference does not exist {0}", refPath), EventLogEntryType.Warning);
                    }
                }
                else
                {
                    referenceList.Add(refPath);
                }
            }

            return referenceList.ToArray();
        }

        /// <summary>
        /// Writes each configured name and value pair onto the active project's properties; an
        /// exception from any write stops the loop and reaches the caller.
        /// </summary>
        private void OverrideProjectProperties()
        {
            foreach (WellaNorAddinConfigurationActiveProjectProperty property in WellaNorAddinConfiguration.Instance.ActiveProject.Properties)
            {
                GetActiveProject.Properties.Item(property.Name).Value = property.Value;
            }
        }

        /// <summary>
        /// Acts only when the project exposes VSLangProj.VSProject and does nothing for other
        /// project kinds; null or empty entries are skipped.
        /// </summary>
        private void AddReferences(string[] references, ReferenceType refType, bool replaceReference)
        {
            var project = GetActiveProject;
            if (project.Object is VSLangProj.VSProject)
            {
                var proj = (VSLangProj.VSProject)project.Object;

                VSLangProj.Reference reference = null;
                foreach (var r in references)
                {
                    if (!string.IsNullOrEmpty(r))
                    {
                        // first check if reference exists
                        try
                        {
                            // Entries of this type are full paths, so the file name without
                            // extension is the name the existing reference is looked up by;
                            // framework entries are looked up by name as given.
                            if (refType == ReferenceType.WellaNor)
                            {
                                var refName = Path.GetFileNameWithoutExtension(r);
                                reference = proj.References.Find(refName);
                            }
                            else
                            {
                                reference = proj.References.Find(r);
                            }
                        }
                        catch (Exception)
                        {
                            // reference was not found
                        }

                        // add or overwrite reference
                        try
                        {
                            // An existing reference is replaced only for ReferenceType.WellaNor
                            // with replaceReference true; otherwise an existing one is kept and a
                            // missing one is added.
                            if (reference != null && refType == ReferenceType.WellaNor && replaceReference != false)
                            {
                                // It is removed first so the assembly at the new path takes the
                                // place of the existing reference.
                                reference.Remove();
                                proj.References.Add(r);
                            }
                            else if (reference == null)
                            {
                                proj.References.Add(r);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Each failing entry shows its own message, and the loop goes on with
                            // the next one.
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the script name row a height of 24 for script templates and collapses it to 0
        /// otherwise, so it takes no space when hidden.
        /// </summary>
        private void RenderScriptControls()
        {
            if (IsScriptWorkflow)
            {
                this.pnlScript.Height = 24;
            }
            else
            {
                this.pnlScript.Height = 0;
            }
        }

        private void ChangePanelVisibility(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing until a workflow name exists; the null check covers calls made before
            // the text box field is set.
            if (txtWorkflowName == null || txtWorkflowName.Text.Length == 0)
            {
                return;
            }

            try
            {
                RenderScriptControls();
                // State workflows show the 180-high state panel and hide the event panel; all
                // other templates get the reverse.
                if (this.IsStateWorkflow)
                {
                    pnlState.Height = 180;
                    pnlEvent.Visibility = Visibility.Hidden;
                }
                else
                {
                    pnlState.Height = 0;
                    pnlEvent.Visibility = Visibility.Visible;

                    if (this.IsScheduledWorkflow)
                    {
                        lblPlaceHolder1.Text = Addin.Resources.Schedule;
                        // The ten-minute default is rendered by TimeSpan.ToString as 00:10:00,
                        // which ValidateForm's TryParse accepts.
                        txtPlaceHolder1.Text = TimeSpan.FromMinutes(10).ToString();
                    }
                    else
                    {
                        lblPlaceHolder1.Text = Addin.Resources.EventName;
                        txtPlaceHolder1.Text = TimeSpan.FromMinutes(10).ToString();
                        // For event workflows the ten-minute default is replaced at once, because
                        // WorkflowTxtChange copies the workflow name into the same field.
                        WorkflowTxtChange(sender, null);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the external XML template with the workflow name, the selected states and the
        /// custom property, writes it to TEMP under the state-change prefix plus the name and .xml,
        /// adds it to the project and records the file in readMeBuilder.
        /// </summary>
        private void AddExternalXml(string workflowname, IList<CustomListItem> states, string customProperty)
        {
            string externalXml = ExternalXmlFile;
            var stateBuilder = new StringBuilder();
            foreach (var state in states)
            {
                stateBuilder.Append(string.Format("{0},", state.Name));
            }

            // TrimEnd drops the trailing comma left by the loop, so states A and B give "A,B", and
            // no selection gives an empty value.
            string customStates = stateBuilder.ToString().TrimEnd(new[] { ',' });

            // String.Replace swaps every occurrence of each token, not only the first one.
            externalXml = externalXml.Replace(Addin.Resources.XmlWorkflowName, workflowname);
            externalXml = externalXml.Replace(Addin.Resources.XmlMachineState, customStates);
            externalXml = externalXml.Replace(Addin.Resources.DefaultCustomProperty, customProperty);

            string updatedXmlFile = string.Format("{0}{1}.xml", Addin.Resources.XmlStateChangePrefix, workflowname);
            string destinationPath = string.Format("{0}\\{1}", TempPath, updatedXmlFile);

            SaveNewFile(externalXml, destinationPath);

            this.applicationObject.ItemOperations.AddExistingItem(destinationPath);
            readMeBuilder.AppendFormat(Addin.Resources.GeneratedExternalXml, updatedXmlFile);
            readMeBuilder.AppendLine();
        }

        /// <summary>
        /// Same pattern as AddExternalXml for the event template: the workflow-name token and the
        /// event-name token are replaced, and the file gets the event prefix.
        /// </summary>
        private void AddEventXml(string workflowName, string eventName)
        {
            string eventXml = EventXmlFile;
            eventXml = eventXml.Replace(Addin.Resources.XmlWorkflowName, workflowName);
            eventXml = eventXml.Replace(Addin.Resources.XmlStateChangeEventName, eventName);

            string updatedXmlFile = string.Format("{0}{1}.xml", Addin.Resources.XmlEventPrefix, workflowName);
            string destinationPath = string.Format("{0}\\{1}", TempPath, updatedXmlFile);

            SaveNewFile(eventXml, destinationPath);
            this.applicationObject.ItemOperations.AddExistingItem(destinationPath);
            readMeBuilder.AppendFormat(Addin.Resources.GeneratedEventXml, updatedXmlFile);
            readMeBuilder.AppendLine();
        }

        /// <summary>
        /// Uses the operation template with the same tokens as AddEventXml, differing only in the
        /// template, the file prefix and the readme line.
        /// </summary>
        private void AddOperationXml(string workflowName, string eventName)
        {
            string operationXml = OperationXmlFile;
            operationXml = operationXml.Replace(Addin.Resources.XmlWorkflowName, workflowName);
            operationXml = operationXml.Replace(Addin.Resources.XmlStateChangeEventName, eventName);

            string updatedXmlFile = string.Format("{0}{1}.xml", Addin.Resources.XmlOperationPrefix, workflowName);
            string destinationPath = string.Format("{0}\\{1}", TempPath, updatedXmlFile);

            SaveNewFile(operationXml, destinationPath);
            this.applicationObject.ItemOperations.AddExistingItem(destinationPath);
            readMeBuilder.AppendFormat(Addin.Resources.GeneratedOperationXml, updatedXmlFile);
            readMeBuilder.AppendLine();
        }

        /// <summary>
        /// The interval token receives the schedule text, which ValidateForm has already parsed as
        /// a TimeSpan when XML generation is on.
        /// </summary>
        private void AddScheduleEventXml(string workflowName, string recurringSchedule)
        {
            string scheduleEventXml = ScheduleXmlFile;
            scheduleEventXml = scheduleEventXml.Replace(Addin.Resources.XmlWorkflowName, workflowName);
            scheduleEventXml = scheduleEventXml.Replace(Addin.Resources.XmlInterval, recurringSchedule);

            string updatedXmlFile = string.Format("{0}{1}.xml", Addin.Resources.XmlSchedulePrefix, workflowName);
            string destinationPath = string.Format("{0}\\{1}", TempPath, updatedXmlFile);

            SaveNewFile(scheduleEventXml, destinationPath);
            this.applicationObject.ItemOperations.AddExistingItem(destinationPath);
            readMeBuilder.AppendFormat(Addin.Resources.GeneratedScheduleXml, updatedXmlFile);
            readMeBuilder.AppendLine();
        }

        /// <summary>
        /// Relies on the new text file being the active document right after AddNewItem to reach
        /// its TextDocument. The begin marker, a newline, the install line with the template file
        /// name and workflow name, the collected lines and the end marker are inserted in that
        /// order at the start point.
        /// </summary>
        private void AddReadMe()
        {
            ProjectItem item = this.applicationObject.ItemOperations.AddNewItem(Addin.Resources.VSNewTextFile, ReadmeFile);

            TextDocument doc = null;
            EditPoint ep = null;

            doc = (TextDocument)applicationObject.ActiveDocument.Object("TextDocument");

            ep = doc.StartPoint.CreateEditPoint();
            ep.Insert(Addin.Resources.FormatBegin);
            ep.Insert(Environment.NewLine);
            ep.Insert(string.Format(Addin.Resources.WorkflowInstall, string.Format("{0}{1}", this.txtWorkflowName.Text, Addin.Resources.XamlSuffix), this.WorkflowName));
            ep.Insert(readMeBuilder.ToString());
            ep.Insert(Addin.Resources.FormatEnd);
            item.Save(string.Empty);

            MessageBox.Show(string.Format(Addin.Resources.Deployment, ReadmeFile));
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which is shown in a message box. The
        /// time span is parsed only for scheduled workflows with XML generation on, while the event
        /// field must be non-blank for every template, including state-change ones where its panel
        /// is hidden.
        /// </summary>
        private bool ValidateForm()
        {
            if (GetActiveProject == null)
            {
                MessageBox.Show(Addin.Resources.NoActiveProject);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtWorkflowName.Text))
            {
                MessageBox.Show(Addin.Resources.MissingWorkflowName);
                return false;
            }

            if (string.IsNullOrEmpty(txtScript.Text) && IsScriptWorkflow)
            {
                MessageBox.Show(Addin.Resources.MissingScriptName);
                return false;
            }

            if (this.IsScheduledWorkflow)
            {
                TimeSpan ts;
                if (chkXml.IsChecked.Value && !TimeSpan.TryParse(this.txtPlaceHolder1.Text, out ts))
                {
                    MessageBox.Show(Addin.Resources.IncorrectTimeSpanFormat);
                    return false;
                }
            }

            if (this.IsStateWorkflow && string.IsNullOrWhiteSpace(this.txtCustomProperty.Text))
            {
                MessageBox.Show(Addin.Resources.PropertyNameIsRequired);
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.txtPlaceHolder1.Text))
            {
                MessageBox.Show(Addin.Resources.EventNameIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the selected template to TEMP as WorkflowName plus the XAML suffix, so
        /// WorkflowName Foo gives TEMP\Foo with that suffix, overwriting an earlier copy. Only the
        /// add step is guarded here; a failing copy or rewrite propagates to Ok_Click.
        /// </summary>
        private void AddNewWorkflow()
        {
            string destinationPath = string.Format(@"{0}\{1}{2}", TempPath, WorkflowName, Addin.Resources.XamlSuffix);

            CustomListItem selectedTemplate = (CustomListItem)this.listWorkflowTemplates.SelectedItem;
            File.Copy(string.Format("{0}\\{1}{2}", this.TemplateDirectory, selectedTemplate.Name, Addin.Resources.XamlSuffix), destinationPath, true);
            this.ReplaceWorkflowData(destinationPath);
            try
            {
                this.applicationObject.ItemOperations.AddExistingItem(destinationPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Works in two passes: the XML pass sets the root's Class attribute, matched by local name
        /// whatever its namespace, to namespace.WorkflowName such as MyApp.Foo, and then the text
        /// pass replaces the remaining tokens. The XML pass has to come first, because the text
        /// pass rereads the saved file and overwrites it.
        /// </summary>
        private void ReplaceWorkflowData(string file)
        {
            var xml = XDocument.Load(file);
            var elements = from p in xml.Root.Attributes() where p.Name.LocalName == "Class" select p;
            var element = elements.FirstOrDefault();
            element.Value = string.Format("{0}.{1}", GetNamespace(), WorkflowName);

            xml.Save(file);

            string data = null;
            using (StreamReader reader = new StreamReader(file))
            {
                data = reader.ReadToEnd();
            }

            data = data.Replace(Addin.Resources.WorkflowNameReplace, WorkflowName);

            // The script token is replaced only for script templates, with the text from
            // txtScript.
            if (IsScriptWorkflow)
            {
                data = data.Replace(Addin.Resources.PowershellScript, txtScript.Text);
            }

            SaveNewFile(data, file);
        }

        /// <summary>
        /// Toggling XML generation re-runs the panel layout, passing null selection args.
        /// </summary>
        private void Xml_Checked(object sender, RoutedEventArgs e)
        {
            this.ChangePanelVisibility(sender, null);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = sender as TabControl;
            if (tab == null || tab.SelectedContent == null) return;

            // Acts only when the selected tab is tabXml and the control's SelectedContent is not
            // yet that tab's content; it then shows the add button and refreshes the panels.
            if (tab.SelectedContent != (tab.SelectedItem as TabItem).Content &&
                (tab.SelectedItem as TabItem).Name == tabXml.Name)
            {
                btnAdd.Visibility = Visibility.Visible;
                ChangePanelVisibility(sender, e);
            }
        }
    }
}
