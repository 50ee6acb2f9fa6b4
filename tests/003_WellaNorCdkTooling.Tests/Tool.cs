using System;
using System.IO;
using System.Xml.Linq;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.Cdk.Tooling.Tests
{
    /// <summary>
    /// Runs the tool through its entry point, as "mono Cloudutil.exe &lt;args&gt;" does, against one
    /// repository stand-in on a run-time port; the stand-in's address is also the configured
    /// repositoryAddress (written to repository.config before the first read).
    /// </summary>
    internal static class Tool
    {
        private static readonly Lazy<RepositoryStandIn> repository = new Lazy<RepositoryStandIn>(Start);

        public static RepositoryStandIn StandIn
        {
            get { return repository.Value; }
        }

        public static string Root
        {
            get { return new Uri(repository.Value.BaseAddress, "repository/").ToString(); }
        }

        public static string WorkDirectory()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call returns a new,
            // empty directory; nothing here deletes it afterwards.
            var directory = Path.Combine(Path.GetTempPath(), "cloudutil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>Runs a command against the stand-in (the root is appended as --repository).</summary>
        public static int Run(out string output, params string[] args)
        {
            // Example: args {"model-list"} becomes {"model-list", "--repository", Root}, an array
            // of length 3 with the caller's arguments first.
            var withRoot = new string[args.Length + 2];
            args.CopyTo(withRoot, 0);
            withRoot[args.Length] = "--repository";
            withRoot[args.Length + 1] = Root;
            return RunExactly(out output, withRoot);
        }

        public static int RunExactly(out string output, params string[] args)
        {
            var root = Root;
            var console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // The args array is wrapped in an object[] so Invoke passes it as the single
                // string[] parameter. The cast requires the entry point to return int.
                return (int)typeof(UnitOfWorkFactory).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // The real console is restored before the output is read, and output is assigned
                // even when the invoked entry point throws.
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        public static T Context<T>() where T : RepositoryServiceContext
        {
            return ModelContextFactory.CreateModelContext<T>(ModelContextFactory.GetModelDataUri(typeof(T).Name, Root));
        }

        private static RepositoryStandIn Start()
        {
            var standIn = new RepositoryStandIn();
            standIn.Start();
            // The file is written beside the configuration file itself, where the tool looks for
            // repository.config.
            var file = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "repository.config");
            // The value is the same base address plus "repository/" that Root returns, so the
            // configured address and the --repository argument agree.
            new XElement("appSettings", new XElement("add",
                new XAttribute("key", ModelContextFactory.RepositoryAddressAppSetting),
                new XAttribute("value", new Uri(standIn.BaseAddress, "repository/").ToString()))).Save(file);
            return standIn;
        }
    }
}
