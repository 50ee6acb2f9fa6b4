/*
 * Tests that typed values stored as text properties read back unchanged under a German thread
 * culture. The Owner subclass keeps its properties in a list, gives each a sequential id and
 * attaches it to the data service context. The base class's add, set and get methods then work on
 * that list. Empty values are stored as null, and setting an absent property is an error.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Common;
using System.Globalization;
using System.Linq;
using System.Threading;
using WellaNor.Repository;
using Xunit;

namespace WellaNor.ManagementModel.Common.Tests
{
    public class CustomPropertyBaseTests
    {
        /// <summary>
        /// The key attribute tells the data service context which member identifies an attached
        /// entity.
        /// </summary>
        [DataServiceKey("Id")]
        public class Property : ICustomProperty
        {
            public int Id { get; set; }
            public string PropertyName { get; set; }
            public string PropertyValue { get; set; }
            public bool IsHidden { get; set; }
            public bool IsRuntime { get; set; }
            public bool IsEncrypted { get; set; }
        }

        private class Owner : CustomPropertyBase<Property>
        {
            public readonly List<Property> Properties = new List<Property>();

            protected override Property GetProperty(string propertyName)
            {
                return Properties.FirstOrDefault(p => p.PropertyName == propertyName);
            }

            protected override void AddPropertyToOwner(RepositoryServiceContext dataContext, Property property)
            {
                // Ids run 1, 2, 3… by list count, so each attached property has a distinct key.
                property.Id = Properties.Count + 1;
                dataContext.AttachTo("Properties", property);
                Properties.Add(property);
            }
        }

        [Fact]
        public void TypedValuesAreStoredAndReadBackInAnyCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The German culture writes dates and numbers differently from the stored format, so
            // any culture leak would change the text.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var context = new RepositoryServiceContext(new Uri("http://localhost/repository/Data/ManagementModel.svc"));
                var owner = new Owner();
                var when = new DateTime(2020, 3, 4, 5, 6, 7, 890);
                var id = Guid.NewGuid();
                owner.AddProperty(context, "When", when);
                owner.AddProperty(context, "Flag", false);
                owner.AddProperty(context, "Id", id);
                owner.AddProperty(context, "Count", (int?)5);

                owner.SetPropertyValue(context, "Flag", true);
                // 4 March reads as "04/03/2020 05:06:07.890": day before month, time to
                // milliseconds, whatever the thread culture.
                Assert.Equal("04/03/2020 05:06:07.890", owner.GetPropertyValue("When"));
                Assert.Equal(when, owner.GetPropertyValue<DateTime>("When"));
                // Booleans are stored as "True" or "False".
                Assert.Equal("True", owner.GetPropertyValue("Flag"));
                Assert.True(owner.GetPropertyValue<bool>("Flag"));
                Assert.Equal(id, owner.GetPropertyValue<Guid>("Id"));
                // A nullable type reads the text its value type was stored as.
                Assert.Equal(5, owner.GetPropertyValue<int?>("Count"));
                Assert.Equal(when, owner.GetPropertyValue<DateTime?>("When"));

                // An empty value is stored as null and reads back as the default.
                owner.SetPropertyValue(context, "Id", string.Empty);
                Assert.Null(owner.Properties.Single(p => p.PropertyName == "Id").PropertyValue);
                Assert.Equal(Guid.Empty, owner.GetPropertyValue<Guid>("Id"));
                // Setting an absent property throws rather than adding it.
                Assert.Throws<InvalidOperationException>(() => owner.SetPropertyValue(context, "Missing", 1));
            }
            finally
            {
                // Restores the thread's culture so later tests run under their own.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
