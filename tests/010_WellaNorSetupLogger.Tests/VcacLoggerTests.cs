/*
 * Checks the line format VcacLogger appends to a file in a given folder. It also checks that
 * writing into a folder that does not exist fails as VcacConfigurationException without blocking
 * later writes.
 */
using System;
using System.IO;
using WellaNor.Setup.Exceptions;
using WellaNor.Setup.Logger;
using Xunit;

public class VcacLoggerTests
{
    [Fact]
    public void AppendsTypedAndUntypedLines()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            var logger = new VcacLogger(dir, "config.log");
            logger.LogConfigurationMessage("first");
            // An empty message writes no line, so only two lines follow.
            logger.LogConfigurationMessage("", CONFIG_OUTPUT_TYPE.ERROR);
            logger.LogConfigurationMessage("second", CONFIG_OUTPUT_TYPE.ERROR);

            string[] lines = File.ReadAllLines(Path.Combine(dir, "config.log"));

            Assert.Equal(2, lines.Length);
            // A message without a type has no prefix, and an ERROR one starts with "ERROR : ".
            // Both carry a timestamp to the second followed by " :" and the text.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} :first$", lines[0]);
            Assert.Matches(@"^ERROR : \d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} :second$", lines[1]);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void MissingFolderBecomesConfigurationException()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        // The folder is not created before the first write, so that write has to fail.
        var logger = new VcacLogger(dir, "config.log");

        Assert.Throws<VcacConfigurationException>(() => logger.LogConfigurationMessage("x", CONFIG_OUTPUT_TYPE.INFO));
        // The semaphore is released on failure, so the next write is not blocked.
        Directory.CreateDirectory(dir);
        try
        {
            logger.LogConfigurationMessage("y", CONFIG_OUTPUT_TYPE.INFO);
            Assert.Single(File.ReadAllLines(Path.Combine(dir, "config.log")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
