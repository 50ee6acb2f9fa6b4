using System;
using System.Linq;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV while loading types or references) when the test classes,
// all started at once on their own threads, load them at the same moment: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.Web.Common.Tests
{
    public class GridTests
    {
        [Fact]
        public void DateFilterOfTheGridTakesTheWholeDayAndPagesTheMatches()
        {
            var day = new DateTime(2020, 3, 4);
            var logs = new[] { -1.0, 0, 6, 13.5, 23.9, 24 }
                .Select((hours, i) => new UserLog { UserLogId = i, Message = "log " + i, Timestamp = day.AddHours(hours) })
                .AsQueryable();
            var collection = ServerBackedCollectionFactory.Create(logs).Project(log => log.Message);

            var request = new DataSourceRequest { Page = 2, PageSize = 3 };
            request.Filters.Add(new FilterDescriptor("Timestamp", FilterOperator.IsEqualTo, day));
            var result = collection.ToDataSourceResult(request);

            // Four logs fall on the day; the second page of three holds the last of them, projected.
            Assert.Equal(4, result.Total);
            Assert.Equal(new[] { "log 4" }, result.Data.Cast<string>().ToArray());
        }
    }
}
