using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Xunit;

namespace WellaNor.Web.SelfService.Tests
{
    /// <summary>Each test signs in on the log-on page and uses the portal's pages against the repository stand-in.</summary>
    public class PortalTests
    {
        private const string Web01 = "00000000-0000-0000-0000-000000000011";
        private const string OwnerApprovalRequest = "00000000-0000-0000-0000-0000000000c1";
        private const string Reclamation = "00000000-0000-0000-0000-0000000000c2";

        private static Dictionary<string, object> Json(PortalResponse response)
        {
            Assert.Equal(200, response.Status);
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(response.Body);
        }

        private static IEnumerable<string> Field(object rows, string name)
        {
            return ((IEnumerable)((Dictionary<string, object>)rows)["Data"]).Cast<Dictionary<string, object>>().Select(r => (string)r[name]);
        }

        [Fact]
        public void PagesNeedTheTasksTheSecurityModelGivesTheUser()
        {
            var alice = Portal.SignIn(Portal.Alice);
            Assert.Equal(200, alice.Get("/Machine/UserMachines").Status);
            Assert.Contains("My Machines", alice.Get("/Home/SiteMap").Body);

            // bob may only request machines
            var bob = Portal.SignIn(@"CORP\bob");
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

            Assert.Contains("<span id=\"total\">3</span> (running 2, stopped 1)", home);
            Assert.Contains("Reclamation requests</a>: 1", home);
            Assert.Contains("User logs</a>: 2", home);
        }

        [Fact]
        public void MachinesListTheirActionsAndGiveTheirFiles()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var json = Json(browser.Get("/Machine/UserMachinesJson?page=1&pageSize=10"));
            Assert.Equal(new[] { "dev-db01", "dev-web01", "ops-aws01" }, Field(json["Machines"], "Name").OrderBy(n => n));
            var actions = ((IEnumerable)((Dictionary<string, object>)json["ItemActions"])[Web01]).Cast<string>().ToList();
            Assert.Contains("Standard_EditMachine", actions);
            Assert.Contains("Standard_ConnectViaRdp", actions);

            var rdp = browser.Get("/Machine/ConnectViaRdp?itemIds=" + Web01);
            Assert.Contains("full address:s:dev-web01.corp.local", rdp.Body);
            Assert.Contains("dev-web01.rdp", rdp.Disposition);
            Assert.Contains("DTSTART;VALUE=DATE:20270120T000000Z", browser.Get("/Machine/ExpirationReminder?itemIds=" + Web01).Body);
            Assert.Contains("name=\"Machine.Notes\"", browser.Get("/Machine/EditMachine?itemIds=" + Web01).Body);
            Assert.Equal("", browser.Post("/Machine/EditMachine", "Machine.Notes=Front+web+server").Body);
        }

        [Fact]
        public void VmrcConsoleGetsATicketFromTheDirectorOfTheMachinesEndpoint()
        {
            var console = Portal.SignIn(Portal.Alice).Get("/Machine/ConnectViaVmrc?itemIds=00000000-0000-0000-0000-000000000014").Body;

            Assert.Contains("Installer: https://vcd.corp.local/cloud/vmrc/", console);
            Assert.Matches("Ticket: \\S+", console);
        }

        [Fact]
        public void PendingOwnerApprovalIsApprovedAndAReclamationRefusalNeedsAReason()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var json = Json(browser.Get("/Request/PendingRequestsJson?page=1&pageSize=50"));
            var actions = ((IEnumerable)((Dictionary<string, object>)json["ItemActions"])[OwnerApprovalRequest]).Cast<string>();
            Assert.Equal(new[] { "OwnerApproval_Approve", "OwnerApproval_Reject" }, actions);

            var approve = "/Request/ApproveNewMachineRequest?itemIds=" + OwnerApprovalRequest + "&userActionId=OwnerApproval_Approve";
            Assert.Contains("dev-web02", browser.Get(approve).Body);
            Assert.Equal("", browser.Post(approve, "UserActionId=OwnerApproval_Approve&SelectedItemIds=" + OwnerApprovalRequest).Body);

            Assert.Contains("Reason is required.", browser.Post("/Request/RejectReclamationRequest", "RequestId=" + Reclamation + "&Reason=").Body);
            Assert.Equal("", browser.Post("/Request/RejectReclamationRequest", "RequestId=" + Reclamation + "&Reason=Machine+in+use+reason1").Body);
        }

        [Fact]
        public void NewRequestFromABlueprintIsSubmittedAndThenPending()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var blueprint = (Dictionary<string, object>)((IEnumerable)Json(browser.Get("/Blueprint/BlueprintsJson?page=1&pageSize=10"))["Data"]).Cast<object>().Single();
            Assert.False((bool)blueprint["IsAvailableForUse"]); // no licence: the blueprint is not offered for use

            var form = browser.Get("/Request/NewRequest?templateId=" + blueprint["Id"] + "&groupId=" + blueprint["GroupId"] + "&appServiceId=0").Body;
            Assert.Contains("New request: Windows 2012", form);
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
            Assert.Contains("Machine details required", browser.Post("/UserPreferences/UserPreferences", "CurrentView=Default&CurrentTheme=Default").Body);
            Assert.Equal("", browser.Post("/UserPreferences/UserPreferences", "CurrentView=Default&CurrentTheme=Default&MachineDetails=MachineName&MachineDetails=Status").Body);

            var details = Portal.SignIn(Portal.Alice).Get("/Machine/UserMachineCompleteDetails?machineId=" + Web01).Body;
            Assert.Contains("<dt>Status</dt><dd>On</dd>", details);
            Assert.DoesNotContain("<dt>Owner</dt>", details);
        }

        [Fact]
        public void CustomPropertyAddedWithThePageFieldsShowsInItsGrid()
        {
            var browser = Portal.SignIn(Portal.Alice);
            var page = browser.Get("/Machine/EditMachine?itemIds=" + Web01).Body;
            var form = Regex.Match(page, "<form action=\"(/Machine/AddMachineCustomPropertyJson[^\"]*)\"(.*?)</form>", RegexOptions.Singleline);
            var fields = Regex.Matches(form.Groups[2].Value, "name=\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(200, browser.Post(form.Groups[1].Value, fields[0] + "=Backup.Policy&" + fields[1] + "=nightly").Status);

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
            var id = Field(Json(browser.Get("/Request/PendingRequestsJson?page=1&pageSize=10"))["Data"], "Id").Single(i => !i.Contains("-"));
            Assert.Contains("<dt>Id</dt><dd>" + id + "</dd>", browser.Get("/Request/ReconfigureApprovalInfo?requestId=" + id).Body);
        }

        [Fact]
        public void StorageVolumesOfANewRequestAreAddedAndChecked()
        {
            var browser = Portal.SignIn(Portal.Alice);
            browser.Get("/Request/NewRequest?templateId=00000000-0000-0000-0000-0000000000b1&groupId=00000000-0000-0000-0000-0000000000d1&appServiceId=0");
            const string key = "?modelSessionKey=WellaNor_NewRequestStorageModel";

            Assert.Contains("\"Size\":20", browser.Post("/StorageVolume/AddStorageVolumeJson" + key, "Name=data&Size=20").Body);
            Assert.Contains("\"Size\":20", browser.Get("/StorageVolume/StorageVolumesJson" + key).Body);
            Assert.Contains("must be greater than zero", browser.Post("/StorageVolume/ValidateStorageVolume" + key, "Name=&Size=0").Body);
        }
    }
}
