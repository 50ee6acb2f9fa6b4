/*
 * Reads a command's metadata from an XML file and checks two things: that ParseInputParameters
 * fills a target object's properties from looked-up values, or that it gathers every failure into
 * one ValidationException. xUnit creates a fresh instance for each test, so the constructor writes
 * the XML to a file with a unique name and Dispose deletes it. Parse loads the install-thing
 * command from that file and turns the thrown exception into a return value, so each test can
 * inspect it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteTo.RaldaVik.Utilities;
using Xunit;

public class MetadataTests : IDisposable
{
    private const string Xml = @"<?xml version='1.0' encoding='utf-8'?>
<commands xmlns='http://www.evteto.com/vra/management/command-package-metadata.xsd'>
  <command name='install-thing'>
    <description>Installs the thing.</description>
    <inputs>
      <parameter name='Server' required='true'>
        <alternative-name>SERVER_NAME</alternative-name>
        <validations><validation><expression>^[a-z.]+$</expression><error>Bad server name.</error></validation></validations>
      </parameter>
      <parameter name='Port' required='false' />
      <parameter name='Action' required='true' />
      <parameter name='UseSsl' required='true'><is-flag>true</is-flag></parameter>
      <parameter name='User' required='true'><optional-if-provided>Token</optional-if-provided></parameter>
      <parameter name='Token' required='false' />
    </inputs>
  </command>
</commands>";

    private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

    public MetadataTests()
    {
        File.WriteAllText(this.file, Xml);
    }

    public void Dispose()
    {
        File.Delete(this.file);
    }

    public class Target
    {
        public string Server { get; set; }

        /// <summary>
        /// 443 is the default that the second test expects to survive an unparsable Port value.
        /// </summary>
        public int Port { get; set; } = 443;

        public RestartOption Action { get; set; }

        public bool UseSsl { get; set; }

        public string User { get; set; }

        public string Token { get; set; }
    }

    private ValidationException Parse(Target target, Dictionary<string, string> values)
    {
        var metadata = MetadataHelper.GetCommandMetadata("install-thing", this.file);
        try
        {
            // The lookup returns null for any name missing from the dictionary, which is how a
            // missing input reaches the parser.
            metadata.ParseInputParameters(target, name => values.TryGetValue(name, out var value) ? value : null);
            return null;
        }
        catch (ValidationException e)
        {
            return e;
        }
    }

    [Fact]
    public void ReadsTheCommandAndFillsTheParameters()
    {
        var target = new Target();
        // Server is given only under its alternative name SERVER_NAME, and Action is given in
        // lower case. User is left out because Token is provided.
        var error = this.Parse(target, new Dictionary<string, string>
        {
            { "SERVER_NAME", "db.local" }, { "Port", "1433" }, { "Action", "restart" }, { "UseSsl", "True" }, { "Token", "t" }
        });

        Assert.Null(error);
        Assert.Equal("db.local", target.Server);
        Assert.Equal(1433, target.Port);
        Assert.Equal(RestartOption.Restart, target.Action);
        Assert.True(target.UseSsl);
        // User stays null without an error, because its optional-if-provided element makes it
        // optional once Token has a value.
        Assert.Null(target.User);
        Assert.Equal("Installs the thing.", MetadataHelper.GetCommandMetadata("install-thing", this.file).Description);
        // An unknown command name gives null rather than an exception.
        Assert.Null(MetadataHelper.GetCommandMetadata("other", this.file));
    }

    [Fact]
    public void ReportsEveryMissingOrInvalidValue()
    {
        var target = new Target();
        // Server fails its regular expression, Port is not a number, Action is not a RestartOption
        // member, and User is missing with no Token. UseSsl is a flag and is absent, yet it is
        // expected to add no result.
        var error = this.Parse(target, new Dictionary<string, string> { { "Server", "DB!" }, { "Port", "many" }, { "Action", "Reboot" } });

        // All four failures come back in one exception, in the order the parameters are declared
        // in the XML.
        Assert.Equal(
            new[]
            {
                ValidationStatusCode.MetadataParameterValidationFailed,
                ValidationStatusCode.MetadataOptionalParameterInvalidValue,
                ValidationStatusCode.MetadataParameterInvalidValue,
                ValidationStatusCode.MetadataRequiredParameterMissing
            },
            error.ValidationResults.Select(r => r.StatusCode).ToArray());
        Assert.Equal("Bad server name.", error.ValidationResults[0].Message);
        Assert.Contains("'User'", error.ValidationResults[3].Message);
        // The unparsable Port leaves the property at its default.
        Assert.Equal(443, target.Port);
    }

    [Fact]
    public void AMissingMetadataFileIsReported()
    {
        // The file is read when the command is looked up, so a missing path throws
        // FileNotFoundException from GetCommandMetadata.
        Assert.Throws<FileNotFoundException>(() => MetadataHelper.GetCommandMetadata("install-thing", this.file + ".missing"));
    }
}
