using WellaNor.Common.Utils;

namespace WellaNor.Repository
{
    /// <summary>
    /// The scrambling of secured values for repository clients; the same as <see cref="ScramblerHelpers"/>.
    /// </summary>
    public static class ScramblerHelpersClient
    {
        public static string Scramble(string value)
        {
            return ScramblerHelpers.Scramble(value);
        }

        public static string Unscramble(string value)
        {
            return ScramblerHelpers.Unscramble(value);
        }
    }
}
