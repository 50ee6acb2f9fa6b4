using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Windows.Markup;

namespace WellaNor.Repository.Activities.Internal
{
    /// <summary>
    /// The Dialog that allows editing of a ArgumentDictionary that was passed to it in the activity
    /// </summary>
    internal class ArgumentDictionaryEditor : DialogPropertyValueEditor
    {
        /// <summary>
        /// Constructor, define the inline template for the property view
        /// </summary>
        public ArgumentDictionaryEditor()
        {
            // The template is taken from the shared cached dictionary, and a missing key leaves it
            // null.
            InlineEditorTemplate = ArgumentDictionaryResources.GetResources()["DynamicArgumentDictionaryInlineTemplate"] as DataTemplate;
        }
        /// <summary>
        /// Shows the dynamic argument dialog for the dictionary and commits or reverts the changes.
        /// </summary>
        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
     
            // get ModelItem from ModelProperty
            var op = new ModelPropertyEntryToOwnerActivityConverter();
            // false resolves the owning activity, whose editing context and view host the dialog.
            var owner = op.Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
            var context = owner.GetEditingContext();

            // Since ArgumentDictionary is immutable, get the ModelItem
            // that represents the entire PowerShellParameters and cause the PowerShellParameters to be replaced
            var parent = op.Convert(propertyValue.ParentProperty, typeof(ModelItem), true, null) as ModelItem;
            // Edits go through the parent's dictionary so the change is recorded on the model and
            // can be undone.
            var parameters = parent.Properties[propertyValue.ParentProperty.PropertyName].Dictionary;

            // show Dialog
            // create valued for ArgumentDictionaryDesignerOptions
            var options = new DynamicArgumentDesignerOptions
            {
                Title = propertyValue.ParentProperty.DisplayName
            };

            // The scope groups every dialog edit into one undoable change.
            using (ModelEditingScope change = parameters.BeginEdit("PowerShellParameterEditing"))
            {
                // call activity specific dialog
                if (DynamicArgumentDialog.ShowDialog(owner, parameters, context, owner.View, options))
                {
                    // Commits only when the dialog reports acceptance; otherwise every edit made
                    // in the dialog is undone.
                    change.Complete();
                }
                else
                {
                    change.Revert();
                }
            }
        }
    }

    internal static class ArgumentDictionaryResources
    {
        /// <summary>
        /// This lazy load is not synchronised, so concurrent first calls may each load the
        /// dictionary; the last assignment wins.
        /// </summary>
        private static ResourceDictionary resources;

        internal static ResourceDictionary GetResources()
        {
            if (resources == null)
            {
                // The assembly name is read at runtime, so the pack path still resolves after the
                // assembly is renamed.
                Uri uri = new Uri(typeof(ArgumentDictionaryResources).Assembly.GetName().Name + ";component/Activities/PowerShell/ArgumentDictionaryResources.xaml", UriKind.RelativeOrAbsolute);

                resources = (ResourceDictionary)Application.LoadComponent(uri);
            }

            return resources;
        }
    }
}
