using System;
using System.Linq;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using Xunit;

namespace WellaNor.Web.Common.Tests
{
    public class LogicTests
    {
        [Fact]
        public void NotEqualDateFilterOfTheGridKeepsTheRowsOfOtherDays()
        {
            var day = new DateTime(2020, 3, 4);
            var logs = new[] { -1.0, 0, 13.5, 24 }
                .Select((hours, i) => new UserLog { UserLogId = i, Message = "log " + i, Timestamp = day.AddHours(hours) })
                .AsQueryable();
            var collection = ServerBackedCollectionFactory.Create(logs).Project(log => log.Message);

            var request = new DataSourceRequest { Page = 1, PageSize = 10 };
            request.Filters.Add(new FilterDescriptor("Timestamp", FilterOperator.IsNotEqualTo, day));

            Assert.Equal(new[] { "log 0", "log 3" }, collection.ToDataSourceResult(request).Data.Cast<string>().ToArray());
        }

        [Fact]
        public void LinkedCloneBlueprintProvisionsAtMostTwentyMachines()
        {
            Func<string, int?> maximum = value =>
            {
                var template = new VirtualMachineTemplate();
                template.VirtualMachineTemplateProperties.Add(new VirtualMachineTemplateProperty { PropertyName = "__Clone_Type", PropertyValue = "Linked" });
                template.VirtualMachineTemplateProperties.Add(new VirtualMachineTemplateProperty { PropertyName = "MaximumProvisionedMachines", PropertyValue = value });
                return new Blueprint(template, new ProvisioningGroup()).MaximumProvisionedMachines;
            };

            Assert.Equal(20, maximum("50"));
            Assert.Equal(5, maximum("5"));
        }
    }
}
