using System;
using System.IO;
using System.Xml.Linq;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;

namespace WellaNor.Web.Common.Tests
{
    /// <summary>
    /// One repository stand-in for the test run. The contexts take the repository root from the
    /// repositoryAddress app setting, read once per process, so the file that App.config's appSettings
    /// name gets the stand-in's run-time address before the first read.
    /// </summary>
    internal static class SharedRepository
    {
        private static readonly Lazy<RepositoryStandIn> instance = new Lazy<RepositoryStandIn>(Start);

        public static RepositoryStandIn Instance
        {
            get { return instance.Value; }
        }

        private static RepositoryStandIn Start()
        {
            var repository = new RepositoryStandIn();
            repository.Start();
            var file = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "repository.config");
            new XElement("appSettings",
                new XElement("add", new XAttribute("key", ModelContextFactory.RepositoryAddressAppSetting), new XAttribute("value", new Uri(repository.BaseAddress, "repository/").ToString()))).Save(file);
            return repository;
        }
    }
}
