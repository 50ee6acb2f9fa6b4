/*
 * Estimates the progress of an install driven by RepoUtil.exe by reading a log file that may still
 * be open for writing, and describes its latest step in readable form.
 * GetRepoUtilExeExecutionPercent reads the whole file without locking it and turns the number of
 * RepoUtil.exe mentions into a percentage of a fixed expected count. It passes the same text to
 * ExtractRepoUtilLastExecutionInformation, which finds the last relevant log line and tries the
 * regex rules in repoUtilCommandLineParserRules. Helper token extractors fill each rule's format
 * string. All state is static and is never reassigned in this class, so calls need no particular
 * order.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using EvteTo.RaldaVik.Utilities;

    [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "RepoUtil", Justification = "Tempory name")]
    public static class RepoUtilLogFileCommandLineParser
    {
        /// <summary>
        /// As a regex, the doubled backslash matches one literal backslash and the dot matches any
        /// character, so a path such as "C:\tools\RepoUtil.exe" counts once per occurrence.
        /// </summary>
        private const string RepoUtilMentionInLogFileRegExpression = @"\\RepoUtil.exe";

        /// <summary>
        /// Divisor for the percentage: mentions counted in the log are measured against this many
        /// expected ones.
        /// </summary>
        private const int RepoUtilMentionExpectedCount = 43;

        /// <summary>
        /// The command patterns below need a double quote right after RepoUtil.exe, as in a quoted
        /// executable path, with the command name anywhere later on the line.
        /// </summary>
        private static Regex workflowInstallRegEx = new Regex("RepoUtil.exe\".*Workflow-Install", RegexOptions.Compiled);

        private static Regex assemblySqlInstallRegEx = new Regex("RepoUtil.exe\".*Assembly-SqlInstall", RegexOptions.Compiled);

        private static Regex modelInstallRegEx = new Regex("RepoUtil.exe\".*Model-Install", RegexOptions.Compiled);

        private static Regex orchestratorTaskInstallRegEx = new Regex("RepoUtil.exe\".*OrchestratorTask-Install", RegexOptions.Compiled);

        private static Regex eventsInstallRegEx = new Regex("RepoUtil.exe\".*Events-Install", RegexOptions.Compiled);

        private static Regex schedulesInstallRegEx = new Regex("RepoUtil.exe\".*Schedules-Install", RegexOptions.Compiled);

        private static Regex propertySetValueRegEx = new Regex("RepoUtil.exe\".*Property-SetValue", RegexOptions.Compiled);

        private static Regex emailTemplateInstallRegEx = new Regex("RepoUtil.exe\".*EmailTemplate-Install", RegexOptions.Compiled);

        /// <summary>
        /// Unlike the patterns above, this one expects an unquoted executable followed by exactly
        /// one space and then the command.
        /// </summary>
        private static Regex modelConfigImportRegEx = new Regex("RepoUtil.exe Model-Config-Import", RegexOptions.Compiled);

        /// <summary>
        /// Matches a colon, exactly two spaces, "##", an optional alphanumeric word and a space,
        /// e.g. "10:15:02:  ##Step Copying files".
        /// </summary>
        private static Regex detectSharpSharpMessage = new Regex(": {2}##[A-Za-z0-9]* ", RegexOptions.Compiled);

        /// <summary>
        /// Exact match only, so "-name" or "-N" do not count as the name switch.
        /// </summary>
        private static Predicate<string> isDashNToken = (string t) => t == "-n";

        /// <summary>
        /// Maps each pattern to the format string for the last action. Depending on the rule, the
        /// single argument is a file name, a property name or the ## message text.
        /// </summary>
        private static Dictionary<Regex, string> repoUtilCommandLineParserRules = new Dictionary<Regex, string>
                                                                            {
                                                                              { workflowInstallRegEx, "Loading Workflow {0}" },
                                                                              { assemblySqlInstallRegEx, "Loading Assembly {0}" },
                                                                              { modelInstallRegEx, "Loading Model {0}" },
                                                                              { orchestratorTaskInstallRegEx, "Loading Orchestrator Task {0}" },
                                                                              { eventsInstallRegEx, "Loading Event {0}" },
                                                                              { schedulesInstallRegEx, "Loading Schedule {0}" },
                                                                              { propertySetValueRegEx, "Loading Property {0}" },
                                                                              { emailTemplateInstallRegEx, "Loading Email Template {0}" },
                                                                              { detectSharpSharpMessage, "{0}" },
                                                                              { modelConfigImportRegEx, "Loading Model Config {0}" }
                                                                            };

        /// <summary>
        /// The suffix checks include the closing quote, so only quoted .xaml, .dll or .xml paths
        /// are recognized, and they are compared ordinally and case-sensitively.
        /// </summary>
        private static Predicate<string> isFileToken = (string t) => t.EndsWith(".xaml\"", StringComparison.Ordinal) || t.EndsWith(".dll\"", StringComparison.Ordinal) || t.EndsWith(".xml\"", StringComparison.Ordinal);

        /// <summary>
        /// The count is truncated to an integer: 10 mentions give 10 * 100 / 43 = 23.25, reported
        /// as 23. Nothing caps the value, so more than 43 mentions report over 100.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "RepoUtil", Justification = "Tempory name")]
        public static RepoUtilExecutionInfo GetRepoUtilExeExecutionPercent(string fileName)
        {
            RepoUtilExecutionInfo repoUtilExecutionInfo = new RepoUtilExecutionInfo();
            string text = ReadTextFileNoLock(fileName);
            if (text != null)
            {
                int count = Regex.Matches(text, RepoUtilMentionInLogFileRegExpression).Count;
                double num = ((double)count * 100) / (double)RepoUtilMentionExpectedCount;
                repoUtilExecutionInfo.PercentExecuted = (int)num;
                // This may be null when no line could be interpreted, unlike the empty string used
                // for a missing file.
                repoUtilExecutionInfo.LastAction = ExtractRepoUtilLastExecutionInformation(text);
            }
            else
            {
                repoUtilExecutionInfo.PercentExecuted = 0;
                repoUtilExecutionInfo.LastAction = string.Empty;
            }
            
            return repoUtilExecutionInfo;
        }

        /// <summary>
        /// Returns a readable description of the newest recognizable step, or null. Any exception
        /// is swallowed and yields null, including the index error thrown when "-n" is the last
        /// token.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "RepoUtil", Justification = "Tempory name")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "no exception should interrup installation")]
        public static string ExtractRepoUtilLastExecutionInformation(string text)
        {
            try
            {
                List<string> list = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList<string>();
                string detectedLine = null;
                int index = list.Count - 1;
                // Scanning only starts when the split produced at least two lines, so text without
                // any newline yields null.
                if (index > 0)
                {
                    // Walks backward so that the most recent line containing RepoUtil.exe or a ##
                    // message is chosen.
                    while (index >= 0 && detectedLine == null)
                    {
                        if (list[index].Contains(@"RepoUtil.exe") || detectSharpSharpMessage.IsMatch(list[index]))
                        {
                            detectedLine = list[index];
                        }
                        else
                        {
                            index--;
                        }
                    }
                }

                if (detectedLine == null)
                {
                    return null;
                }

                // Every pattern that matches the line is tried in turn. A rule that cannot extract
                // its value falls through to the next rule instead of ending the search.
                foreach (var commandType in repoUtilCommandLineParserRules)
                {
                    if (commandType.Key.IsMatch(detectedLine))
                    {
                        if (commandType.Key == propertySetValueRegEx)
                        {
                            // Splitting on spaces and backslashes leaves the quoted name as its
                            // own token: for '... Property-SetValue -n "Timeout"' the result is
                            // "Loading Property Timeout".
                            var tokens = detectedLine.Split(new char[] { ' ', '\\' }).ToList<string>();
                            string name = GetTokenAfterDashN(tokens);
                            if (name == null)
                            {
                                continue;
                            }

                            return commandType.Value.FormatString(name);
                        }

                        if (commandType.Key == detectSharpSharpMessage)
                        {
                            string message = GetSharpSharpMessage(detectedLine);
                            if (string.IsNullOrEmpty(message))
                            {
                                continue;
                            }

                            return commandType.Value.FormatString(message);
                        }

                        // For '"C:\bin\RepoUtil.exe" Workflow-Install "D:\wf\Main.xaml"' the split
                        // leaves 'Main.xaml"', which gives "Loading Workflow Main.xaml". Without a
                        // file token the loop moves on to the next rule.
                        var tokensRepoutil = detectedLine.Split(new char[] { ' ', '\\' }).ToList<string>();
                        string fileTokenName = GetXamlDllOrXmlFileToken(tokensRepoutil);
                        if (fileTokenName != null)
                        {
                            return commandType.Value.FormatString(fileTokenName);
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the text after the first space that follows the first "##"; for "10:15:02:
        /// ##Step Copying files" that is "Copying files". With no space after "##", the whole line
        /// comes back.
        /// </summary>
        private static string GetSharpSharpMessage(string line)
        {
            int index = line.IndexOf("##", StringComparison.Ordinal);
            if (index != -1)
            {
                int trimmIndex = line.IndexOf(" ", index, StringComparison.Ordinal);
                if (trimmIndex != -1)
                {
                    return line.Substring(trimmIndex + 1);
                }
            }

            return line;
        }

        /// <summary>
        /// Returns the token after the first exact "-n" with its double quotes removed, or null
        /// when there is no "-n".
        /// </summary>
        private static string GetTokenAfterDashN(List<string> tokens)
        {
            int dashNCmdIndex = tokens.FindIndex(isDashNToken);
            if (dashNCmdIndex != -1)
            {
                return tokens[dashNCmdIndex + 1].Replace("\"", string.Empty);
            }

            return null;
        }

        /// <summary>
        /// Returns the first token that ends in a quoted file extension, with its quotes stripped,
        /// or null if there is none.
        /// </summary>
        private static string GetXamlDllOrXmlFileToken(List<string> tokens)
        {
            int xamlTokenIndex = tokens.FindIndex(isFileToken);
            if (xamlTokenIndex != -1)
            {
                return tokens[xamlTokenIndex].Replace("\"", string.Empty);
            }

            return null;
        }

        /// <summary>
        /// FileShare.ReadWrite allows reading while another process still has the log open for
        /// writing. A missing file gives null, which the caller reports as zero progress.
        /// </summary>
        private static string ReadTextFileNoLock(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }

            return null;
        }

        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "RepoUtil", Justification = "Tempory name")]
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "internal use")]
        public class RepoUtilExecutionInfo
        {
            public int PercentExecuted { get; set; }

            public string LastAction { get; set; }
        }
    }
}
