/*
 * Holds named string constants so other code can refer to these literal texts by name instead of
 * repeating them; nothing here reads or changes state.
 */
namespace WellaNor.Tools.Common
{
    /// <summary>
    /// Constants class
    /// </summary>
    public static class Constants
    {
        public const string AppSettingDefaultSqlPassword = "Default Sql Password";
        
        public const string AppSettingDefaultSqlUser = "Default Sql User";

        /// <summary>
        /// Unlike the spaced phrases around it, this value is one camel-case word, so code
        /// comparing against it must use that exact text.
        /// </summary>
        public const string AppSettingIgnoreServerCertificateWarningsConfigKeyName = "repositoryIgnoreServerCertificateWarnings";
        
        public const string AppSettingPreviousKey = "Previous Key";

        public const string AppSettingPreviousIV = "Previous IV";

        public const string AppSettingNewKey = "New Key";

        public const string AppSettingNewIV = "New IV";

        public const string AppSettingConfigFile = "Configuration File";

        public const string AppSettingConnectionString = "Connection String";

        public const string AppSettingPreBurma = "Pre Burma";

        public const string AppSettingDoNotRollbackOnError = "Do Not Rollback on Error";
    }   
}
