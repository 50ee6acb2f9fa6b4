using System;
using System.Resources;
using System.Windows.Markup;

namespace WellaNor.Cdk.Tooling.Localization {
    /// <summary>
    /// Markup extension giving the localized text of a key, as in <c>{localization:Text Main.New}</c>;
    /// the texts are the "Localization.TextStrings" resources. An unknown key shows as itself.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class Text : MarkupExtension {
        private static readonly ResourceManager resourceManager = new ResourceManager("WellaNor.Cdk.Tooling.Localization.TextStrings", typeof(Text).Assembly);

        public Text(string key) {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return resourceManager.GetString(Key) ?? Key;
        }
    }
}
