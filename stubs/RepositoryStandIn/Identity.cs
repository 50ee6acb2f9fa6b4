// Part of the repository stand-in: the impersonation headers of the repository's clients. A context made for a user
// (027 ModelContextFactory.CreateModelContext(userName, tasks)) sends "Identity" (the name in base64) and "Tasks"
// (task names, comma separated); the repository then answers IdentityTasks as that user's tasks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WellaNor.Repository.StandIn
{
    public sealed partial class RepositoryStandIn
    {
        /// <summary>
        /// The IdentityTasks entries the named user holds: those whose Sid is the name or the Sid of an Identities entry
        /// of that name (case ignored, as account names). With a Tasks header only the tasks it lists (exact names).
        /// No Identity header: every entry; an empty name is refused.
        /// </summary>
        private static List<Entry> AsIdentity(Model model, SetInfo set, List<Entry> items, Func<string, string> header)
        {
            string encoded = header("Identity");
            if (encoded == null || !set.Name.Equals("IdentityTasks", IgnoreCase)) return items;
            string name = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
            if (name.Length == 0) throw new Fault(403, "Access denied: the Identity header names no user.");
            var identities = model.GetSet("Identities", false);
            var sids = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { name };
            if (identities != null)
                sids.UnionWith(identities.Items.Where(i => name.Equals(Value(i.Prop("Name")) as string, IgnoreCase)).Select(i => Value(i.Prop("Sid")) as string).Where(s => s != null));
            var tasks = (header("Tasks") ?? string.Empty).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            return items.Where(e => sids.Contains(Value(e.Prop("Sid")) as string ?? string.Empty)
                && (tasks.Count == 0 || tasks.Contains(Value(e.Prop("TaskDefinitionName")) as string, StringComparer.Ordinal))).ToList();
        }
    }
}
