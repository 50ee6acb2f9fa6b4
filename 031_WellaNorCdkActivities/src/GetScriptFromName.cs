using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Cdk.Activities
{
    [ToolboxBitmap(typeof(GetScriptFromName), "Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(GetScriptFromNameDesigner))]
    public sealed class GetScriptFromName : CodeActivity
    {
        /// <summary>
        /// Character code of the UTF-8 Byte Order Mark (BOM) as represented in a Unicode
        /// string.
        /// </summary>
        private const int Bom = 65279;

        /// <summary>
        /// Version of the file to assume when none is specified by the user
        /// </summary>
        private const string DefaultFileVersion = "0.0";

        // Define an activity input argument of type string
        [RequiredArgument]
        public InArgument<string> ScriptName { get; set; }

        public InArgument<string> ScriptVersion { get; set; }

        [RequiredArgument]
        public OutArgument<string> ScriptContent { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            var modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // A null or empty version falls back to "0.0".
            var version = string.IsNullOrEmpty(ScriptVersion.Get(context)) ? DefaultFileVersion: ScriptVersion.Get(context);

            // Name and version can match several revisions, so the highest Revision wins.
            var scriptFile =
                modelContext.Files.Where(
                    f => f.FileName == ScriptName.Get(context) && f.Version == version)
                    .OrderByDescending(f => f.Revision)
                    .FirstOrDefault();

            // No matching file stops the workflow with the name and version that were searched
            // for.
            if (scriptFile == null)
            {
                throw Diagnostics.InvalidOperationException(Messages.CannotFindFile, ScriptName.Get(context), version);
            }

            // Decoding keeps a leading byte-order mark as the character U+FEFF. Only that one
            // character is removed, so the script starts with its first real character. Empty
            // content yields an empty string.
            var encoding = new UTF8Encoding();

            ScriptContent.Set(context, encoding.GetString(scriptFile.Content).FirstOrDefault() == Bom ? encoding.GetString(scriptFile.Content).Remove(0, 1) : encoding.GetString(scriptFile.Content));
        }
    }
}
