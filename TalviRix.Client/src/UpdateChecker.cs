/*
 * Compares the running assembly version with the version reported by the server and, if they
 * differ, asks the user to update and hands off to update.exe. Everything runs inside one try with
 * an empty catch, so a failed request or a missing field ends the check silently.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using MeldaVex.DapperFramework;
using MeldaVex.DapperFramework.VersionInfo;

namespace TalviRix.Client
{
    public static class UpdateChecker
    {
        /// <summary>
        /// 后台不同步更新
        /// </summary>
        /// <returns></returns>
        public static async Task CheckUpdateAsync()
        {
            try
            {
                HttpAccessor httpAccessor = new HttpAccessor();
                var response = await httpAccessor.VersionUpdate();
                string versionInfo = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                if (response != null && versionInfo != $"{response.Version.ToLower().Replace("v", "")}.0")
                {
                    var messageBoxButton = MessageBoxButton.OKCancel;
                    // A forced update offers only an OK button, so the user has no Cancel choice.
                    if (response.ForceUpdate == 1) messageBoxButton = MessageBoxButton.OK;
                    if (MessageBox.Show("E-MC发现新的版本,是否立即升级?", "提示", messageBoxButton) == MessageBoxResult.OK)
                    {
                        string exePath = Path.Combine(Environment.CurrentDirectory, "update.exe");

                        // The arguments become update "<version>" "<url>", each quoted by
                        // QuoteArgument; the working directory is the folder that holds
                        // update.exe.
                        ProcessStartInfo info = new ProcessStartInfo(exePath)
                        {
                            UseShellExecute = true,
                            WorkingDirectory = exePath.Substring(0, exePath.LastIndexOf(Path.DirectorySeparatorChar)),
                            Arguments = "update " + QuoteArgument(response.Version) + " " + QuoteArgument(response.Url),
                        };

                        // The client exits right after starting the updater, without waiting for
                        // it.
                        Process.Start(info);
                        Environment.Exit(Environment.ExitCode);
                        GC.Collect();

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Removes double quotes, then doubles any trailing backslashes so they do not escape the
        /// closing quote under Windows argument parsing. For example, C:\dir\ becomes "C:\dir\\",
        /// and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string text = (value ?? string.Empty).Replace("\"", string.Empty);
            int trailing = text.Length - text.TrimEnd('\\').Length;
            return "\"" + text + new string('\\', trailing) + "\"";
        }

    }
}
