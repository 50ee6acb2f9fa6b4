/*
 * Checks several helpers of the utilities library, each test on its own: weighted progress
 * reporting, template filling and splitting of domain names, completing an address, reading the
 * Java version from a process's output, and combining specifications. The progress test builds a
 * ProgressManager from the Progress attributes of a nested class. The Java test reaches a
 * non-public static method through reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using EvteTo.RaldaVik.Utilities;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV in mono_assembly_load_reference) when the test classes, all
// started at once on their own threads, load this part's references at the same moment: they run
// one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HelperTests
{
    private class Steps
    {
        [Progress("download#Downloading", 30)]
        public void Download()
        {
        }

        /// <summary>
        /// The weights 30 and 70 add up to 100. The third argument names the factor that AddFactor
        /// sets further down.
        /// </summary>
        [Progress("install#Installing", 70, "installFactor")]
        public void Install()
        {
        }
    }

    [Fact]
    public void ProgressManagerReportsThePercentageOfEachStep()
    {
        var events = new List<ProgressEventArgs>();
        // The manager reads the Progress attributes of Steps and passes each event to the list.
        // Percentages are expected to add up: download gives 30 and install gives 30 + 70 = 100.
        var manager = new ProgressManager(typeof(Steps), events.Add);

        Assert.True(manager.Report("download"));
        Assert.True(manager.Report("install"));
        // Report returns false for a name that no Progress attribute declares, and no event is
        // expected for it.
        Assert.False(manager.Report("unknown"));

        Assert.Equal(new[] { 30, 100 }, events.ConvertAll(e => e.Percentage));
        Assert.Equal("Installing", events[1].Step);

        // This manager adds to the same events list. With installFactor set to 0, Report still
        // returns true, but the count staying at 2 shows that no event was raised for install.
        var skipping = new ProgressManager(typeof(Steps), events.Add).AddFactor("installFactor", 0);
        Assert.True(skipping.Report("install"));
        Assert.Equal(2, events.Count);
    }

    [Fact]
    public void TemplatesAreFilledFromTheObjectsMembers()
    {
        var text = SyntaxHelper.PreprocessDictionary("setup.exe /port={{Port}} /user={{User}}", new { Port = 443, User = "svc" });

        Assert.Equal("setup.exe /port=443 /user=svc", text);
        // The part after the backslash is taken as the user and the part before it as the domain.
        Assert.Equal("svc", SyntaxHelper.ParseDomainUser(@"corp\svc"));
        Assert.Equal("corp", SyntaxHelper.ParseDomainName(@"corp\svc"));
    }

    [Fact]
    public void AnAddressWithoutSchemeIsTakenAsHttps()
    {
        // A bare host name gains the https scheme and a trailing slash as its path.
        Assert.Equal(new Uri("https://vra.corp/"), SyntaxHelper.GetValidUri("vra.corp"));
    }

    [Fact]
    public void JavaVersionOutputWithoutUpdateNumberIsRead()
    {
        string java = Path.Combine(Path.GetTempPath(), "java-" + Guid.NewGuid().ToString("N"));
        // The script writes the version line to standard error, the stream the method has to read.
        // It relies on /bin/sh and chmod, so it needs a Unix-like system.
        File.WriteAllText(java, "#!/bin/sh\necho 'openjdk version \"11.0.2\" 2019-01-15' >&2\n");
        Process.Start("chmod", "+x " + java).WaitForExit();
        // Invoke passes out parameters through this array, so after the call arguments[1] holds
        // the value the method wrote.
        var arguments = new object[] { java, 0, 0 };

        Assert.True((bool)typeof(CommonUtilityHelper).GetMethod("TryExtractJavaVersion", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments));
        Assert.Equal(11, arguments[1]);
    }

    [Fact]
    public void SpecificationsCombine()
    {
        // 12 satisfies both rules, 8 only the first and 7 neither, which is enough to tell And
        // from Or.
        var even = new Is(x => x % 2 == 0);
        var big = new Is(x => x > 10);

        Assert.True(new AndSpecification<int>(even, big).IsSatisfiedBy(12));
        Assert.False(new AndSpecification<int>(even, big).IsSatisfiedBy(8));
        Assert.True(new OrSpecification<int>(even, big).IsSatisfiedBy(8));
        Assert.False(new OrSpecification<int>(even, big).IsSatisfiedBy(7));
    }

    /// <summary>
    /// Wraps a predicate so that tests can build a specification inline.
    /// </summary>
    private class Is : Specification<int>
    {
        private readonly System.Func<int, bool> rule;

        public Is(System.Func<int, bool> rule)
        {
            this.rule = rule;
        }

        public override bool IsSatisfiedBy(int item)
        {
            return this.rule(item);
        }
    }
}
