/*
 * Supplies a property-grid editor for a dictionary-valued activity property, with an inline
 * template and a dialog. ShowDialog finds the owning activity through the designer's converter and
 * opens an editing scope on the property's dictionary. DynamicArgumentDialog then edits it, and
 * the scope is kept or rolled back according to the dialog's result.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation.View;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WellaNor.Cdk.Activities
{
    class ArgumentDictionaryEditor : DialogPropertyValueEditor
    {

        public ArgumentDictionaryEditor()
        {
            // The as-cast leaves InlineEditorTemplate null if the key is absent or is not a
            // DataTemplate.
            this.InlineEditorTemplate = ArgumentDictionaryResources.GetResources()["DynamicArgumentDictionaryInlineTemplate"] as DataTemplate;
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            var converter = new ModelPropertyEntryToOwnerActivityConverter();
            //Get owner activity
            var owner = converter.Convert(propertyValue.ParentProperty, typeof(ModelItem), false , null) as ModelItem;
            var editingContext = owner.GetEditingContext();

            // The converter is called again with true as its parameter; the dictionary edited
            // below comes from this result, while owner supplies the context and the view.
            var ownerEditable = converter.Convert(propertyValue.ParentProperty, typeof(ModelItem), true, null) as ModelItem;

            var args = ownerEditable.Properties[propertyValue.ParentProperty.PropertyName].Dictionary;
            var dynamicDesignerOptions = new DynamicArgumentDesignerOptions() { Title = propertyValue.ParentProperty.DisplayName };

            using (var editScope = args.BeginEdit("PowerShellParameterEditing"))
            {
                if (DynamicArgumentDialog.ShowDialog(owner, args, editingContext, owner.View, dynamicDesignerOptions))
                {
                    editScope.Complete();
                }
                else
                {
                    editScope.Revert();
                }
            }
        }
    }
}
