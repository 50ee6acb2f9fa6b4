/*
 * Drives the hosted portal page by page as a signed-in user and checks both the rendered HTML and
 * the JSON that the grids load. Json asserts a 200 and parses the body into dictionaries. Field
 * projects one column out of a grid's Data rows, and Choose reads a select's name and the value of
 * a labelled option, so a form can be posted as the page would post it. Several tests find routes,
 * field names and grid columns in the page rather than fixing them in the test. They then confirm
 * the effect through later pages or through the repository's OData feeds. All tests share one
 * portal and repository, so what one test writes stays visible to the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Xunit;

namespace WellaNor.Web.SelfService.Tests
{
    /// <summary>Each test signs in on the log-on page and uses the portal's pages against the repository stand-in.</summary>
    public class PortalTests
    {
        /// <summary>
        /// Fixed ids that the tests look up in the portal's grids, action lists and repository
        /// feeds.
        /// </summary>
        private const string Web01 = "00000000-0000-0000-0000-000000000011";
        private const string OwnerApprovalRequest = "00000000-0000-0000-0000-0000000000c1";
        private const string Reclamation = "00000000-0000-0000-0000-0000000000c2";
        private const string AppServiceMachine = "00000000-0000-0000-0000-0000000b0011";

        private static Dictionary<string, object> Json(PortalResponse response)
        {
            // Any status other than 200, such as a redirect to the log-on page, fails here as a
            // status mismatch rather than as a parse error.
            Assert.Equal(200, response.Status);
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(response.Body);
        }

        private static IEnumerable<string> Field(object rows, string name)
        {
            // rows must be a dictionary whose Data entry is a list of objects. Each named value is
            // cast to string, so a non-string column would throw.
            return ((IEnumerable)((Dictionary<string, object>)rows)["Data"]).Cast<Dictionary<string, object>>().Select(r => (string)r[name]);
        }

        [Fact]
        public void PagesNeedTheTasksTheSecurityModelGivesTheUser()
        {
            var alice = Portal.SignIn(Portal.Alice);
            // The default user's tasks include the machine pages, which the site map also lists as
            // My Machines.
            Assert.Equal(200, alice.Get("/Machine/UserMachines").Status);
            Assert.Contains("My Machines", alice.Get("/Home/SiteMap").Body);

            // bob may only request machines
            var bob = Portal.SignIn(@"CORP\bob");
            // A page the user has no task for redirects to the log-on page rather than answering
            // 403.
            var refused = bob.Get("/Machine/UserMachines");
            Assert.Equal(302, refused.Status);
            Assert.StartsWith("/Account/LogOn", refused.Location);
            Assert.Equal(200, bob.Get("/Blueprint/Blueprints").Status);
            Assert.DoesNotContain("My Machines", bob.Get("/Home/SiteMap").Body);
        }

        [Fact]
        public void HomeCountsTheUsersMachinesRequestsAndLogs()
        {
            var home = Portal.SignIn(Portal.Alice).Get("/Home/Home").Body;

            // Matches the exact markup of the home page's machine summary, total first and then
            // the running and stopped counts.
            Assert.Contains("<span id=\"total\">4</span> (running 3, stopped 1)", home);
            Assert.Contains("Reclamation requests</a>: 1", home);
            Assert.Contains("User logs</a>: 2", home);
        }

        [Fact]
        public void MachinesListTheirActionsAndGiveTheirFiles()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var json = Json(browser.Get("/Machine/UserMachinesJson?page=1&pageSize=10"));
            Assert.Equal(new[] { "dev-app01", "dev-db01", "dev-web01", "ops-aws01" }, Field(json["Machines"], "Name").OrderBy(n => n));
            // ItemActions maps each machine id to the ids of the actions offered on that machine.
            var actions = ((IEnumerable)((Dictionary<string, object>)json["ItemActions"])[Web01]).Cast<string>().ToList();
            Assert.Contains("Standard_EditMachine", actions);
            Assert.Contains("Standard_ConnectViaRdp", actions);

            // The RDP download carries the machine's host name and is offered as a named file
            // through Content-Disposition.
            var rdp = browser.Get("/Machine/ConnectViaRdp?itemIds=" + Web01);
            Assert.Contains("full address:s:dev-web01.corp.local", rdp.Body);
            Assert.Contains("dev-web01.rdp", rdp.Disposition);
            Assert.Contains("DTSTART;VALUE=DATE:20270120T000000Z", browser.Get("/Machine/ExpirationReminder?itemIds=" + Web01).Body);
            Assert.Contains("name=\"Machine.Notes\"", browser.Get("/Machine/EditMachine?itemIds=" + Web01).Body);
            // An empty body marks a successful post, as it does in the other form posts below.
            Assert.Equal("", browser.Post("/Machine/EditMachine", "Machine.Notes=Front+web+server").Body);
        }

        [Fact]
        public void VmrcConsoleGetsATicketFromTheDirectorOfTheMachinesEndpoint()
        {
            var console = Portal.SignIn(Portal.Alice).Get("/Machine/ConnectViaVmrc?itemIds=00000000-0000-0000-0000-000000000014").Body;

            Assert.Contains("Installer: https://vcd.corp.local/cloud/vmrc/", console);
            // The console page must name the installer URL and carry a ticket that is not blank.
            Assert.Matches("Ticket: \\S+", console);
        }

        [Fact]
        public void PendingOwnerApprovalIsApprovedAndAReclamationRefusalNeedsAReason()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var json = Json(browser.Get("/Request/PendingRequestsJson?page=1&pageSize=50"));
            var actions = ((IEnumerable)((Dictionary<string, object>)json["ItemActions"])[OwnerApprovalRequest]).Cast<string>();
            // Exactly these two actions are offered on the request, and in this order.
            Assert.Equal(new[] { "OwnerApproval_Approve", "OwnerApproval_Reject" }, actions);

            var approve = "/Request/ApproveNewMachineRequest?itemIds=" + OwnerApprovalRequest + "&userActionId=OwnerApproval_Approve";
            // The approve page first shows the request, naming the machine it would create. The
            // post then carries the chosen action and the selected item ids.
            Assert.Contains("dev-web02", browser.Get(approve).Body);
            Assert.Equal("", browser.Post(approve, "UserActionId=OwnerApproval_Approve&SelectedItemIds=" + OwnerApprovalRequest).Body);

            // An empty Reason fails validation and the message comes back in the page; the next
            // post, with a reason, is accepted.
            Assert.Contains("Reason is required.", browser.Post("/Request/RejectReclamationRequest", "RequestId=" + Reclamation + "&Reason=").Body);
            Assert.Equal("", browser.Post("/Request/RejectReclamationRequest", "RequestId=" + Reclamation + "&Reason=Machine+in+use+reason1").Body);
        }

        [Fact]
        public void NewRequestFromABlueprintIsSubmittedAndThenPending()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var blueprint = (Dictionary<string, object>)((IEnumerable)Json(browser.Get("/Blueprint/BlueprintsJson?page=1&pageSize=10"))["Data"]).Cast<Dictionary<string, object>>().Single(b => (string)b["Name"] == "Windows 2012");
            Assert.False((bool)blueprint["IsAvailableForUse"]); // no licence: the blueprint is not offered for use

            // Opens the form with the blueprint's id and group taken from the grid. The post below
            // does not repeat them, so it relies on the portal remembering them from this GET.
            var form = browser.Get("/Request/NewRequest?templateId=" + blueprint["Id"] + "&groupId=" + blueprint["GroupId"] + "&appServiceId=0").Body;
            Assert.Contains("New request: Windows 2012", form);
            // A fresh GUID makes the reason unique, so the pending row found below belongs to this
            // run. '+' is the urlencoded space, hence the Replace before the comparison.
            var reason = "load+test+" + System.Guid.NewGuid().ToString("N");
            Assert.Equal("", browser.Post("/Request/NewRequest", "MachineRequest.NumberOfMachines=1&MachineRequest.Reason=" + reason).Body);

            Assert.Contains(reason.Replace('+', ' '), Field(Json(browser.Get("/Request/PendingRequestsJson?page=1&pageSize=50"))["Data"], "Description"));
        }

        [Fact]
        public void UserLogsAreListed()
        {
            var logs = Json(Portal.SignIn(Portal.Alice).Get("/UserLog/UserLogsJson?page=1&pageSize=10"));

            Assert.Equal(new[] { "Machine dev-web01 was created.", "Reclamation of dev-db01 requested." }, Field(logs, "Message").OrderBy(m => m));
        }
    
        [Fact]
        public void PreferencesKeepTheChosenMachineDetailsInTheProfile()
        {
            var browser = Portal.SignIn(Portal.Alice);
            // Without MachineDetails the post fails validation. MachineDetails given twice binds
            // both values.
            Assert.Contains("Machine details required", browser.Post("/UserPreferences/UserPreferences", "CurrentView=Default&CurrentTheme=Default").Body);
            Assert.Equal("", browser.Post("/UserPreferences/UserPreferences", "CurrentView=Default&CurrentTheme=Default&MachineDetails=MachineName&MachineDetails=Status").Body);

            // A new sign-in shows that the choice was kept in the profile and not only in the
            // first session: the chosen Status is shown and the unchosen Owner is not.
            var details = Portal.SignIn(Portal.Alice).Get("/Machine/UserMachineCompleteDetails?machineId=" + Web01).Body;
            Assert.Contains("<dt>Status</dt><dd>On</dd>", details);
            Assert.DoesNotContain("<dt>Owner</dt>", details);
        }

        [Fact]
        public void CustomPropertyAddedWithThePageFieldsShowsInItsGrid()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var page = browser.Get("/Machine/EditMachine?itemIds=" + Web01).Body;
            // The add-property form's action and field names are read from the page, and fields[0]
            // and fields[1] are taken, in document order, as the property name and value.
            var form = Regex.Match(page, "<form action=\"(/Machine/AddMachineCustomPropertyJson[^\"]*)\"(.*?)</form>", RegexOptions.Singleline);
            var fields = Regex.Matches(form.Groups[2].Value, "name=\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(200, browser.Post(form.Groups[1].Value, fields[0] + "=Backup.Policy&" + fields[1] + "=nightly").Status);

            // The grid script's second argument is the data URL, followed by the first two column
            // names. The URL already has a query, hence "&page=1".
            var grid = Regex.Match(page, "grid\\('[^']*', '([^']*)', \\['(\\w+)', '(\\w+)'");
            var row = ((IEnumerable)Json(browser.Get(grid.Groups[1].Value + "&page=1&pageSize=100"))["Data"]).Cast<Dictionary<string, object>>()
                .Single(r => (string)r[grid.Groups[2].Value] == "Backup.Policy");
            Assert.Equal("nightly", row[grid.Groups[3].Value]);
        }

        [Fact]
        public void PendingReconfigureApprovalLinksItsInfo()
        {
            var browser = Portal.SignIn(Portal.Alice);
            Assert.Contains("/Request/ReconfigureApprovalInfo?requestId=", browser.Get("/Request/PendingRequests").Body);
            // The reconfigure request is the only pending row whose Id contains no '-'. Single
            // fails if there is none or there are several.
            var id = Field(Json(browser.Get("/Request/PendingRequestsJson?page=1&pageSize=10"))["Data"], "Id").Single(i => !i.Contains("-"));
            Assert.Contains("<dt>Id</dt><dd>" + id + "</dd>", browser.Get("/Request/ReconfigureApprovalInfo?requestId=" + id).Body);
        }

        [Fact]
        public void StorageVolumesOfANewRequestAreAddedAndChecked()
        {
            var browser = Portal.SignIn(Portal.Alice);
            // Opening the new-request page sets up the storage model in the session, under the key
            // that each StorageVolume call below names.
            browser.Get("/Request/NewRequest?templateId=00000000-0000-0000-0000-0000000000b1&groupId=00000000-0000-0000-0000-0000000000d1&appServiceId=0");
            const string key = "?modelSessionKey=WellaNor_NewRequestStorageModel";

            // The add call answers with the volumes as JSON, so the new size shows there, and the
            // list call returns it too.
            Assert.Contains("\"Size\":20", browser.Post("/StorageVolume/AddStorageVolumeJson" + key, "Name=data&Size=20").Body);
            Assert.Contains("\"Size\":20", browser.Get("/StorageVolume/StorageVolumesJson" + key).Body);
            // An empty name with size 0 fails validation with the size message.
            Assert.Contains("must be greater than zero", browser.Post("/StorageVolume/ValidateStorageVolume" + key, "Name=&Size=0").Body);
        }

        [Fact]
        public void DeviceOfARequestVolumeMustBeUnique()
        {
            var browser = Portal.SignIn(Portal.Alice);
            const string key = "?modelSessionKey=WellaNor_NewRequestStorageModel";
            // the device chosen from a list (Amazon) and the drive letter typed in (vSphere)
            foreach (var blueprint in new[] { "0000000a0003&", "0000000000b1&" })
            {
                // The blueprint suffix ends with '&', so groupId joins straight onto it.
                browser.Get("/Request/NewRequest?templateId=00000000-0000-0000-0000-" + blueprint + "groupId=00000000-0000-0000-0000-0000000000d1&appServiceId=0");
                Assert.Contains("/dev/sdf", browser.Post("/StorageVolume/AddStorageVolumeJson" + key, "Name=data&Size=8&Device=/dev/sdf").Body);
                // A second volume on the same device fails validation.
                Assert.Contains("Device must be unique", browser.Post("/StorageVolume/ValidateStorageVolume" + key, "Name=logs&Size=8&Device=/dev/sdf").Body);
            }
        }

        [Fact]
        public void AppServiceMachineMenuOffersAddComponentsAndTheyAreAdded()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var json = Json(browser.Get("/Machine/UserMachinesJson?page=1&pageSize=10"));
            Assert.Contains("Standard_AddComponents", ((IEnumerable)((Dictionary<string, object>)json["ItemActions"])[AppServiceMachine]).Cast<string>());
            // The action's route is taken from the grid's Actions list rather than fixed in the
            // test.
            var route = (string)((IEnumerable)json["Actions"]).Cast<Dictionary<string, object>>().Single(a => (string)a["UserActionId"] == "Standard_AddComponents")["ActionRoute"];

            var page = browser.Get(route + "?itemIds=" + AppServiceMachine + "&userActionId=Standard_AddComponents").Body;
            var form = Regex.Match(page, "<form action=\"([^\"]*)\"(.*?)</form>", RegexOptions.Singleline);
            // The count field is found by its label text. Its name is escaped before posting so
            // that any reserved characters in it are sent literally.
            var web = Regex.Match(form.Groups[2].Value, "Web \\(up to 3\\) <input[^>]* name=\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal("", browser.Post(form.Groups[1].Value, System.Uri.EscapeDataString(web) + "=1").Body);

            // the stand-in holds the operation that provisions the new component machine
            var operations = XDocument.Load(Portal.Repository.GetServiceUri("ManagementModel") + "WorkflowOperations?$expand=WorkflowOperationArguments");
            XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices";
            // For each ProvisionNewComponentMachine operation, builds a map of its entry's
            // argument names to values, then keeps the single one whose MasterMachineId is this
            // machine. ToDictionary throws if a name repeats.
            var arguments = operations.Descendants(d + "OperationName").Where(n => n.Value == "ProvisionNewComponentMachine")
                .Select(n => n.Ancestors().First(e => e.Name.LocalName == "entry").Descendants(d + "Name").ToDictionary(a => a.Value, a => a.ElementsAfterSelf(d + "Value").First().Value))
                .Single(a => a["MasterMachineId"] == AppServiceMachine);
            Assert.Equal("3211", arguments["ComponentTemplateId"]);
            Assert.Equal("1", arguments["NumberRequested"]);
        }

        // "name=value" of the option shown as text in the page's select that offers it.
        private static string Choose(string html, string text)
        {
            // Finds the one select with an option whose text is exactly the given text between '>'
            // and '<'. Single throws if no select, or more than one, offers it.
            var select = Regex.Matches(html, "<select[^>]* name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Cast<Match>()
                .Single(m => m.Groups[2].Value.Contains(">" + text + "<"));
            // Then reads that option's value attribute: a select named Size with <option
            // value="7">Big</option> gives "Size=7". The value is returned as written in the page,
            // without URL-encoding.
            return select.Groups[1].Value + "=" + Regex.Match(select.Groups[2].Value, "value=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "<").Groups[1].Value;
        }

        [Fact]
        public void AmazonRequestIsSubmittedWithTheInstanceTypeSubnetAndSecurityGroupChosenOnItsPage()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var page = browser.Get("/Request/NewRequest?templateId=00000000-0000-0000-0000-0000000a0003&groupId=00000000-0000-0000-0000-0000000000d1&appServiceId=0").Body;
            Assert.Contains("New request: Amazon Linux", page);
            var form = Regex.Match(page, "<form action=\"([^\"]*)\"[^>]*>(.*?)</form>", RegexOptions.Singleline).Groups;

            // the page's scripts: the chosen instance type goes to SelectInstanceType, a network choice shows the network fields again
            var selectInstanceType = Regex.Match(page, "'([^']*/SelectInstanceType)\\?").Groups[1].Value;
            var network = Regex.Match(page, "'([^']*/NewRequestAmazonNetwork)\\?'").Groups[1].Value;
            var details = Json(browser.Get(selectInstanceType + "?" + Choose(form[2].Value, "m1.large")));
            // JavaScriptSerializer yields ints for these numbers, so they compare equal to the
            // boxed ints in the expected array.
            Assert.Equal(new object[] { 2, 7680, 850 }, new[] { details["Cpu"], details["Memory"], details["Storage"] });

            var provisionInto = Choose(form[2].Value, "Specific Subnet");
            // The provision choice makes the network page offer subnets. Sending the subnet as
            // well returns the fields again with that subnet's security groups.
            var subnet = Choose(browser.Get(network + "?" + provisionInto).Body, "subnet-0a32000b");
            var fields = browser.Get(network + "?" + provisionInto + "&" + subnet).Body;
            Assert.DoesNotContain("classic-default", fields); // the groups of the subnet's VPC only
            var securityGroup = Choose(fields, "vpc-ssh");

            var reason = "amazon+" + System.Guid.NewGuid().ToString("N");
            // The choices go as the name=value pairs that Choose returned, next to the count and
            // reason fields.
            Assert.Equal("", browser.Post(form[1].Value, "MachineRequest.NumberOfMachines=1&MachineRequest.Reason=" + reason + "&" + provisionInto + "&" + subnet + "&" + securityGroup).Body);

            // what reached the repository: the request with its properties
            XNamespace d = "http://schemas.microsoft.com/ado/2007/08/dataservices", m = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            // Reads the requests back from the management model feed, with their properties
            // expanded.
            var requests = XDocument.Load(new Uri(Portal.Repository.GetServiceUri("ManagementModel"), "Requests?$expand=RequestProperties").ToString());
            // The request is found by its unique description. Its property entries that carry a
            // PropertyName become a name-to-value map; a repeated name would throw.
            var arguments = requests.Root.Elements().Single(r => r.Descendants(d + "RequestDescription").Any(e => e.Value == reason.Replace('+', ' ')))
                .Descendants(m + "properties").Where(p => p.Element(d + "PropertyName") != null).ToDictionary(p => (string)p.Element(d + "PropertyName"), p => (string)p.Element(d + "PropertyValue"));
            Assert.Equal("m1.large", arguments["__amazon.instanceType"]);
            // Split('=')[1] is the option value that Choose read from the page.
            Assert.Equal(subnet.Split('=')[1], arguments["__amazon.subnetId"]);
            Assert.Equal(securityGroup.Split('=')[1], arguments["__amazon.securityGroups"]);
        }
    }
}
