/*
 * Tests the installer's repository custom actions: the failure path of the password check, the
 * hand-over of properties from the immediate action to the deferred one through CustomActionData,
 * and the ordering of version strings by the private conversion that the upgrade decision uses.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CDK.UnifiedInstaller.RepoCustomAction;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

public class CdkRepoInstallerCATests
{
    [Fact]
    public void PasswordMismatchFailsTheCheckWithoutAskingTheRepository()
    {
        // The action's message box needs a desktop; with none, Mono's WinForms throws instead of
        // waiting for a click, so the action ends in that exception here.
        Environment.SetEnvironmentVariable("DISPLAY", null);
        // Port 0 lets the system pick a free port; the listener only records whether the check
        // tried to connect.
        var repository = new TcpListener(IPAddress.Loopback, 0);
        repository.Start();
        try
        {
            var session = new Session();
            session["REPOSITORY_USER"] = @"corp\admin";
            session["REPOSITORY_USER_PASSWORD"] = "secret";
            // This differs from the password only in case, so the test expects the comparison to
            // treat the two as different.
            session["UserPasswordRetype"] = "secreT";
            session["REPOSITORY_HOSTNAME"] = "127.0.0.1:" + ((IPEndPoint)repository.LocalEndpoint).Port;

            Assert.ThrowsAny<Exception>(() => CdkRepoInstallerCA.CheckCdkActivitiesDll(session));
            Assert.Equal("1", session["CDK_ACTIVITIES_DLL_CHECK_FAILED"]);
            // No pending connection means the check stopped before it contacted the repository.
            Assert.False(repository.Pending());
        }
        finally
        {
            repository.Stop();
        }
    }

    [Fact]
    public void DeferredActionReceivesWhatTheCheckFound()
    {
        var session = new Session();
        session["INSTALLLOCATION"] = @"C:\Program Files\CDK\";
        session["REPOSITORY_USER"] = @"corp\admin";
        // The semicolon and equals sign are the separators of the CustomActionData key=value list,
        // so this checks that they are escaped and read back intact.
        session["REPOSITORY_USER_PASSWORD"] = "pa;ss=word";
        session["REPOSITORY_HOSTNAME"] = "repo.example";
        session["CDK_ACTIVITIES_DLL_EXISTS"] = "1";
        session["CDK_ACTIVITIES_DLL_VERSION"] = "5.1.0.12";
        session["RENCI_SSHNET_DLL_EXISTS"] = "0";

        Assert.Equal(ActionResult.Success, CdkRepoInstallerCA.SetupCdkRepoUtilCommand(session));

        var deferred = new Session();
        // An immediate action hands data to a deferred one in the property named after the
        // deferred action.
        deferred["CustomActionData"] = session["RunCdkRepoUtilCommandCA"];
        CustomActionData data = deferred.CustomActionData;
        // INSTALLLOCATION arrives under the name REPO_ROOT.
        Assert.Equal(@"C:\Program Files\CDK\", data["REPO_ROOT"]);
        Assert.Equal(@"corp\admin", data["REPOSITORY_USER"]);
        Assert.Equal("pa;ss=word", data["REPOSITORY_USER_PASSWORD"]);
        Assert.Equal("repo.example", data["REPOSITORY_HOSTNAME"]);
        Assert.Equal("1", data["CDK_ACTIVITIES_DLL_EXISTS"]);
        Assert.Equal("5.1.0.12", data["CDK_ACTIVITIES_DLL_VERSION"]);
        Assert.Equal("0", data["RENCI_SSHNET_DLL_EXISTS"]);
    }

    [Theory]
    [InlineData("6.0.0.0", "5.10.0.0")]
    [InlineData("6.0.0.0", "5.12.0.0")]
    [InlineData("5.2.0.0", "5.1.1000.0")]
    [InlineData("5.1.1.0", "5.1.0.1000")]
    public void UpgradeCheckRanksANewerVersionAboveAnOlderOne(string newer, string older)
    {
        // RunCdkRepoUtilCommand skips the upgrade when the installer's version does not rank above the repository's.
        var convert = typeof(CdkRepoInstallerCA).GetMethod("ConvertVersionStringToLong", BindingFlags.NonPublic | BindingFlags.Static);

        Assert.True((long)convert.Invoke(null, new object[] { newer }) > (long)convert.Invoke(null, new object[] { older }));
    }
}
