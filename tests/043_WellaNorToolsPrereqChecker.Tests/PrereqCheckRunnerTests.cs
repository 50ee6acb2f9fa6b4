/*
 * Tests the prerequisite check runner. The runner parses a free-form component list into component
 * groups and runs each check once, even when several named components share a group. It logs each
 * outcome through a callback and fills default site settings. An unknown component name fails
 * validation before any check runs or anything is logged.
 */
using System.Collections.Generic;
using System.Linq;
using EvteTo.RaldaVik.Utilities;
using WellaNor.Tools.PrereqChecker;
using Xunit;

public class PrereqCheckRunnerTests
{
    [Fact]
    public void ComponentsAreCheckedByGroupAndEachCheckRunsOnce()
    {
        // Names are split on commas, semicolons and spaces, in any case. Database and webserver
        // fall into one group, giving three groups from five names.
        var parameters = new PrereqCheckerParameters { Components = "Database, webserver;ProxyAgent DemoSetup,VRMGSoftwareToolKits" };
        var log = new List<string>();

        // log.Add collects each log line; the detail callback ignores its input, and the last
        // argument is null.
        var result = PrereqCheckRunner.Execute(parameters, log.Add, (message, details) => { }, null);

        Assert.Equal(new[] { ComponentTypes.BaseServices, ComponentTypes.ProxyAgent, ComponentTypes.VRMGSoftwareToolKits }, result.Keys.ToArray());
        var all = result.Values.SelectMany(rules => rules).ToList();
        // Single proves the memory check ran once, although two base components were named.
        var memory = Assert.Single(all, rule => rule.RuleName == "MemoryRequirement");
        Assert.Contains(memory, result[ComponentTypes.BaseServices]);
        Assert.Equal("OK", memory.Status);
        var installers = Assert.Single(all, rule => rule.RuleName == "DemAgentInstaller");
        Assert.Contains(installers, result[ComponentTypes.ProxyAgent]);
        Assert.Equal("Present", installers.Result);
        // Lines are trimmed before matching because they may carry surrounding whitespace.
        Assert.Contains("Check MemoryRequirement (Minimum Memory Requirement) completed: OK - Requirement met", log.Select(line => line.Trim()));
        // Left empty by the caller, the site and its HTTPS port take their defaults.
        Assert.Equal("Default Web Site", parameters.WebsiteName);
        Assert.Equal("443", parameters.HttpsPort);

        // The serialized result carries each rule's name and its group as RuleType.
        string json = PreReqCheckerHelper.SerializePrereqCheckerResult(result);
        Assert.Contains("\"RuleName\":\"DemAgentInstaller\"", json);
        Assert.Contains("\"RuleType\":\"ProxyAgent\"", json);
    }

    [Fact]
    public void AnUnknownComponentIsRejectedBeforeAnyCheck()
    {
        var parameters = new PrereqCheckerParameters { Components = "Database,Mainframe" };
        var log = new List<string>();

        // A null detail callback is enough here, because validation throws before any check
        // reports.
        var error = Assert.Throws<ValidationException>(() => PrereqCheckRunner.Execute(parameters, log.Add, null, null));

        var failure = Assert.Single(error.ValidationResults.Cast<ValidationResult>());
        Assert.Equal(ValidationStatusCode.InvalidParameterFormat, failure.StatusCode);
        Assert.Contains("Mainframe", failure.Message);
        // An empty log shows that no check ran.
        Assert.Empty(log);
    }
}
