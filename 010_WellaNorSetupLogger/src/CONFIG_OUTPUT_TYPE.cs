/*
 * Names the four labels that can prefix a log entry.
 */
namespace WellaNor.Setup.Logger
{
    public enum CONFIG_OUTPUT_TYPE
    {
      INFO,WARNING,ERROR,INFORMATION
    }
}
