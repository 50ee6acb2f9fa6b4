/*
 * Dialog code-behind that shows the given workflow item and, on Send, stores its name and XAML
 * definition together with the typed description as a new revision. Success closes the dialog with
 * a true result. Any failure is shown in a message box and leaves the dialog open.
 */
namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using System.Globalization;
    using System.Windows;
    using DevExpress.Xpf.Core;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Tools.Common;

    /// <summary>
    /// Sends the workflow being edited to the repository as its new revision, with the description
    /// entered here.
    /// </summary>
    public partial class SendWorkflowView
    {
        private readonly WorkflowViewItem workflow;

        public SendWorkflowView(WorkflowViewItem workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException("workflow");
            }

            this.InitializeComponent();
            this.workflow = workflow;
            this.DataContext = workflow;
        }

        private void OnSend(object sender, RoutedEventArgs e)
        {
            try
            {
                WorkflowHelpers.SaveNewWorkflowRevision(this.workflow.Name, this.workflow.XamlDefinition, this.descriptionText.Text);
                // Reached only when the save didn't throw, so a true result always means the
                // revision was stored.
                this.DialogResult = true;
            }
            catch (Exception exception)
            {
                DXMessageBox.Show(string.Format(CultureInfo.CurrentCulture, DesignerStrings.CannotSaveWorkflowToRepository, exception.Message), DesignerStrings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
