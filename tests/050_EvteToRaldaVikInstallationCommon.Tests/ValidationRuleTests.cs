/*
 * Checks the installer's parameter validations. Database names must not be blank, 129 characters
 * long or non-ASCII. DEM and agent names must not contain /, \ or ? and must fit a given length. A
 * SQL connection string needs TCP when its data source has a tcp: prefix or a port, and not for a
 * named instance.
 */
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using Xunit;

public class ValidationRuleTests
{
    [Fact]
    public void DatabaseNamesMustBeShortAsciiAndNotBlank()
    {
        Assert.True(CommonParameterValidations.VerifyDatabaseName("vra").IsSuccessful);
        Assert.Equal(ValidationStatusCode.DatabaseNameInvalid, CommonParameterValidations.VerifyDatabaseName("  ").StatusCode);

        // A 129-character name is rejected, and the message says why.
        var tooLong = CommonParameterValidations.VerifyDatabaseName(new string('d', 129));
        Assert.Equal(ValidationStatusCode.DatabaseNameInvalid, tooLong.StatusCode);
        Assert.Contains("too long", tooLong.Message);

        var nonAscii = CommonParameterValidations.VerifyDatabaseName("vrä");
        Assert.Equal(ValidationStatusCode.DatabaseNameInvalid, nonAscii.StatusCode);
        // The message quotes the rejected name, non-ASCII letter included.
        Assert.Contains("'vrä'", nonAscii.Message);
    }

    [Fact]
    public void DemAndAgentNamesRejectPathCharactersAndLength()
    {
        // "/" occurs twice, yet the message ends with each bad character listed once, in order of
        // first appearance.
        var invalid = CommonParameterValidations.VerifyDemAgentName("a/b\\c?d/", 80);
        Assert.Equal(ValidationStatusCode.InvalidName, invalid.StatusCode);
        Assert.EndsWith("/, \\, ?", invalid.Message);

        // The second argument is the maximum length: "DEM-01" has six characters, so it fails at 5
        // and passes at 80.
        Assert.Equal(ValidationStatusCode.InvalidName, CommonParameterValidations.VerifyDemAgentName("DEM-01", 5).StatusCode);
        Assert.True(CommonParameterValidations.VerifyDemAgentName("DEM-01", 80).IsSuccessful);
    }

    [Fact]
    public void SqlConnectionNeedsTcpOnlyWithTcpPrefixOrPort()
    {
        Assert.True(SqlValidationHelper.ConnectionStringRequiresTcp("Data Source=tcp:db01;Initial Catalog=vra;"));
        Assert.True(SqlValidationHelper.ConnectionStringRequiresTcp("Data Source=db01,1433;Initial Catalog=vra;"));
        Assert.False(SqlValidationHelper.ConnectionStringRequiresTcp("Data Source=db01\\SQLEXPRESS;Initial Catalog=vra;"));

        string protocol;
        // The out overload also hands back the prefix it found, here "np:" for named pipes, and
        // still answers false.
        Assert.False(SqlValidationHelper.ConnectionStringRequiresTcp("Data Source=np:db01;Initial Catalog=vra;", out protocol));
        Assert.Equal("np:", protocol);
    }
}
