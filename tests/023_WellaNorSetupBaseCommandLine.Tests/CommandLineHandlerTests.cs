/*
 * Checks CommandLineHandler.TryParseOptions against a CommandLineInfo. Slash options set the
 * matching members regardless of case: /S sets S, and /p:value sets P. A bare argument is passed
 * over without error. A missing value or an unknown option returns false with an error message,
 * and the first such error is kept even when a valid option follows it.
 */
using WellaNor.Setup.Base.CommandLine;
using Xunit;

public class CommandLineHandlerTests
{
    [Fact]
    public void FillsBoolAndStringOptions()
    {
        var info = new CommandLineInfo();
        string error;

        bool ok = CommandLineHandler.TryParseOptions(new[] { "/S", "extra", @"/p:C:\a.txt" }, info, out error);

        Assert.True(ok);
        Assert.Null(error);
        Assert.True(info.S);
        Assert.False(info.R);
        Assert.Equal(@"C:\a.txt", info.P);
    }

    [Theory]
    [InlineData("/p", "Error: Option 'p' requires a value.")]
    [InlineData("/x:1", "Error: Option 'x' is not supported.")]
    public void ReportsBadOption(string arg, string expected)
    {
        var info = new CommandLineInfo();
        string error;

        Assert.False(CommandLineHandler.TryParseOptions(new[] { arg }, info, out error));
        Assert.Equal(expected, error);
        // A failed parse leaves P unset.
        Assert.Null(info.P);
    }

    [Fact]
    public void AnEarlierBadOptionIsNotClearedByALaterGoodOne()
    {
        var info = new CommandLineInfo();
        string error;

        Assert.False(CommandLineHandler.TryParseOptions(new[] { "/x:1", "/s" }, info, out error));
        Assert.Equal("Error: Option 'x' is not supported.", error);
    }
}
