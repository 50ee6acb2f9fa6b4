/*
 * Holds prerequisite-check results as lists of rules grouped by component type, and presents them
 * either as a TreeView or as an HTML report saved to the TEMP folder and opened by the shell.
 * IsThereAnyError and IsThereAnyWarning scan every list for the status strings "Not OK" and
 * "Warning". These same strings also pick the tree icons, the CSS classes and whether fix text is
 * shown, so a status must match them exactly. The CODE_ANALYSIS symbol keeps the SuppressMessage
 * attribute below in the compiled output.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Utilities;

namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// Dictionary implements ISerializable, but this subclass is not marked Serializable, so that
    /// analysis warning is suppressed.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable")]
	public class PrereqCheckerResultDictionary : Dictionary<ComponentTypes, List<CheckerRules>>
	{

#region "Html Styles"
		/// <summary>
		/// ToHtml emits the class names Warning, Error and RuleFix that these rules style.
		/// </summary>
		const string CssStyle = @" 


<style>
    .Warning
    {
        color: yellow;
        background: black;
    }
    .Error
    {
        color: Red;
        background: black;
    }
    .RuleFix
    {
        border: 1px solid #8faca6;
        background: #c8ede6;
        padding: 3px;
    }
</style>
";
		
#endregion
		
		public void SaveAndOpenAsHtml()
		{
			// The file name is fixed, so each call overwrites the previous report.
			string fileName = Path.Combine(Environment.GetEnvironmentVariable("TEMP"),"vCAC.PreReq.Report.html");
			File.WriteAllText(fileName,ToHtml());
			Process.Start(fileName);
		}
		
		public void FillTreeView(TreeView treeViewRules)
		{
			// These indices must match the order of images in the TreeView's ImageList, and the
			// keys double as rule status strings.
			Dictionary<string,int> imageListKeys = new Dictionary<string, int>(){{"Not OK",0},{"OK",1},{"Warning",2},{"Feature",3},{"Root",4}};			
			treeViewRules.Nodes.Clear();
			// Add root node
			TreeNode rootNode = treeViewRules.Nodes.Add(PrereqCheckerAppResource.PreReqChecker);
			// Set Image index for root as root.
			rootNode.ImageIndex = imageListKeys["Root"];
			rootNode.SelectedImageIndex = imageListKeys["Root"];
			TreeNode featureNode;
			foreach(ComponentTypes feature in this.Keys)
			{
				featureNode = rootNode.Nodes.Add(feature.ToString());
				featureNode.ImageIndex = imageListKeys["Feature"];
				featureNode.SelectedImageIndex = featureNode.ImageIndex;
				featureNode.Tag = feature;
				List<CheckerRules> rules = this[feature];
				foreach(CheckerRules rule in rules)
				{
					if (rule!=null)
					{
						TreeNode ruleNode = featureNode.Nodes.Add(rule.ToString());
						// A status outside the map, for example "Skipped", falls back to the Root
						// icon at index 4.
						int imgIndex = imageListKeys.ContainsKey(rule.Status)?imageListKeys[rule.Status]:imageListKeys["Root"];
						ruleNode.Tag = rule;
						ruleNode.ImageIndex = imgIndex;
						ruleNode.SelectedImageIndex = imgIndex;
					}
				}
			}
			treeViewRules.ExpandAll();
		}
		/// <summary>
		/// Returns on the first "Not OK" rule and skips null rules; a null list would throw in the
		/// foreach.
		/// </summary>
		public bool IsThereAnyError()
		{
			foreach (ComponentTypes feature in this.Keys)
			{
				List<CheckerRules> rules = this[feature];
				foreach(CheckerRules rule in rules)
				{
					if (rule!=null)
						if (rule.Status =="Not OK")
							return true;
				}
			}
			return false;
		}
		public bool IsThereAnyWarning()
		{
			foreach (ComponentTypes feature in this.Keys)
			{
				List<CheckerRules> rules = this[feature];
				foreach(CheckerRules rule in rules)
				{
					if (rule!=null)
						if (rule.Status =="Warning")
							return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Other statuses return null, which AppendFormat writes as an empty class attribute.
		/// </summary>
		static string GetCssStyleBaseOnRuleStatus(string status)
		{
			switch(status)
			{
					case "Warning":
						return "Warning";
					case "Not OK":
						return "Error";
					default :
						return null;
			}
				
		}

		string ToHtml()
		{						
			StringBuilder sb = new StringBuilder(1000);
			sb.Append("<html><body>").AppendLine();
			sb.AppendFormat("<head>{0}</head>",CssStyle).AppendLine();
			sb.AppendFormat("<h1>vCAC PreReq Checker Report - {0}</h1>",Environment.MachineName).AppendLine();
			foreach (ComponentTypes feature in this.Keys)
			{						
				sb.AppendFormat("<br/><h2>{0}</h2><hr>",feature);
				sb.Append("<ul>");
				List<CheckerRules> rules = this[feature];
				foreach(CheckerRules rule in rules)
				{
					// "OK" rules are left out, so the report lists only problems.
					if (rule!=null && rule.Status !="OK")
					{
					sb.AppendFormat("<br/><h3>{0} - <b><i><span class=\"{2}\"> {1} </span></i></b> </h3><hr>",
					                rule.RuleDescription,
					                rule.Status,
					                GetCssStyleBaseOnRuleStatus(rule.Status));
						switch(rule.Status)
						{
							case "Warning":
							case "Not OK":
								// Each Warning or Not OK rule needs a resource string named after
								// its RuleName to supply the fix text.
								string ruleFix = PrereqCheckerAppResource.ResourceManager.GetString(rule.RuleName);
								// Converts line breaks so multi-line fix text keeps its layout in
								// HTML.
								ruleFix = ruleFix.Replace(Environment.NewLine,"<br/>");
								sb.AppendFormat("<div class=\"RuleFix\">{0}</div>",ruleFix);
							break;
						}
						sb.AppendFormat("<br/>RuleID:{0}<br/>",rule.RuleName);
					}
				}
				sb.Append("</ul>");
			};
			sb.Append("</body></html>");
			return sb.ToString();
		}
	}
}
