using Xunit;

namespace SelfServiceConfig.Tests
{
    public class ConsoleModeTests
    {
        [Theory]
        [InlineData(0, "/help")]
        [InlineData(1, "/unknown")]
        [InlineData(1, "/s", "/r")]
        [InlineData(1, "/r")]
        [InlineData(1, "/r", "/f:Website")]
        [InlineData(1, "/s", "/p:no-such-property-file.xml")]
        public void ConsoleModeExitCodes(int exitCode, params string[] args)
        {
            var main = typeof(SelfServiceMainForm).Assembly.EntryPoint;

            Assert.Equal(exitCode, (int)main.Invoke(null, new object[] { args }));
        }
    }
}
