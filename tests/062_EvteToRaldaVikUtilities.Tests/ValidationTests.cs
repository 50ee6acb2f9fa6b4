/*
 * Drives RaldaVikCommandParameters.Validate through a subclass whose ExecuteValidation adds a
 * missing-host check and a bad enum value, and can also throw. Validate is expected to throw one
 * ValidationException holding every failed result. It should skip results whose codes are listed
 * in IgnoreValidationCodes, and turn an exception from ExecuteValidation into a result of its own.
 */
using System;
using System.Linq;
using EvteTo.RaldaVik.Utilities;
using Xunit;

public class ValidationTests
{
    private class Parameters : RaldaVikCommandParameters
    {
        public string Host { get; set; }

        public bool Fail { get; set; }

        protected override void ExecuteValidation()
        {
            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter("Host", this.Host));
            // Reboot is not a RestartOption member, so this result always fails. Its message lists
            // the allowed names.
            this.ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), "Reboot", "Action"));
            if (this.Fail)
            {
                throw new AggregateException(new InvalidOperationException("backend down"));
            }
        }
    }

    [Fact]
    public void ValidateCollectsFailuresUnlessTheirCodesAreIgnored()
    {
        var error = Assert.Throws<ValidationException>(() => new Parameters().Validate());

        Assert.Equal(
            new[] { ValidationStatusCode.RequiredParameterMissing, ValidationStatusCode.InvalidParameterFormat },
            error.ValidationResults.Select(r => r.StatusCode).ToArray());
        Assert.Contains("'Host'", error.Message);
        Assert.Contains("'Reboot' for 'Action' must be Start, Stop, Restart", error.Message);

        // Codes may be separated by semicolons or commas with spaces around them, and a
        // non-numeric entry such as x must not break parsing. This call passes only if both
        // failures are ignored.
        new Parameters { IgnoreValidationCodes = "10002; 10003,x" }.Validate();
    }

    [Fact]
    public void ValidateReportsAValidationThatThrowsAsExecutionFailure()
    {
        var error = Assert.Throws<ValidationException>(() => new Parameters { Host = "h", Fail = true, IgnoreValidationCodes = "10003" }.Validate());

        // The filter skips any InvalidParameterFormat result, so the check holds whether or not
        // that code is ignored.
        var result = error.ValidationResults.Single(r => r.StatusCode != ValidationStatusCode.InvalidParameterFormat);
        Assert.Equal(ValidationStatusCode.ValidationExecutionFailed, result.StatusCode);
        // The message of the exception inside the AggregateException is expected to appear in
        // TechnicalInformation.
        Assert.Contains("backend down", result.TechnicalInformation);
    }

    [Fact]
    public void RequiredParameterAllowsEmptyOnlyWhenAsked()
    {
        // By default an empty string counts as present; passing false as the third argument makes
        // it fail.
        Assert.True(ParameterValidationHelper.VerifyRequiredParameter("p", string.Empty).IsSuccessful);
        Assert.False(ParameterValidationHelper.VerifyRequiredParameter("p", string.Empty, false).IsSuccessful);
        Assert.False(ParameterValidationHelper.VerifyRequiredParameter("p", null).IsSuccessful);
    }
}
