/*
 * Checks two portal behaviours through the hosted portal. The About page, after a sign-in, shows
 * the product heading and version. A log-on post with an empty custom user name still answers 200
 * and leaves an Information entry in both the Info and All log files.
 */
using System;
using System.IO;
using Xunit;

namespace WellaNor.Web.SelfService.Tests
{
    public class AboutAndLogTests
    {
        [Fact]
        public void AboutShowsTheProductAndItsVersion()
        {
            var about = Portal.SignIn(Portal.Alice).Get("/Home/About").Body;
            Assert.Contains("<h1>WellaNor Self-Service Portal</h1>", about);
            Assert.Contains("Version 1.0 Build 0", about);
        }

        [Fact]
        public void ALogOnWithoutANameIsWrittenToThePortalsLogFiles()
        {
            // A nameless log-on is answered with 200 rather than the 302 that Portal.SignIn
            // demands, so this session ends up with no sign-in.
            var response = new Portal.Browser().Post("/Account/LogOn", "UserName=__CUSTOM_USER__&CustomUserName=");
            Assert.Equal(200, response.Status);
            foreach (var log in new[] { "Info.log", "All.log" })
            {
                using (var reader = new StreamReader(new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "portal", "Logs", log), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    Assert.Contains("|Information|Info|", reader.ReadToEnd());
                }
            }
        }
    }
}
