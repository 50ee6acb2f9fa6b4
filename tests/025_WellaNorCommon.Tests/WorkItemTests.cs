/*
 * Checks that a work item reports a parameter as encrypted from its PropertiesEncrypted map.
 */
using System.Collections.Generic;
using WellaNor.Common.WorkItems;
using Xunit;

namespace WellaNor.Common.Tests
{
    public class WorkItemTests
    {
        [Fact]
        public void ParameterMarkedInPropertiesEncryptedIsEncrypted()
        {
            var workItem = new WorkItem();
            workItem["password"] = "c2VjcmV0";
            workItem["user"] = "alice";
            workItem.PropertiesEncrypted = new Dictionary<string, bool> { { "password", true } };

            // The lookup by "Password" matches the lowercase key, so names compare ignoring case.
            Assert.True(workItem.ParameterIsEncrypted("Password"));
            Assert.False(workItem.ParameterIsEncrypted("user"));
        }
    }
}
