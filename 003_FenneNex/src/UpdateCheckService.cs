/*
 * Checks for a different application version on a background task and, when one is found, starts a
 * separate updater program and closes the main window. GetVersionInfo downloads an XML file from
 * appConfig.UpdateVersionFileUrl and deserializes it into VersionInfo. Check compares its Version
 * string with appConfig.Version, and any inequality triggers the update, not only a higher number.
 * StartUpdateProcess copies the updater executable from the application folder into the temp
 * folder and starts it there, passing the current version, the new version and the download URL as
 * quoted arguments. appConfig must have been filled by MEF before Check is called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.ComponentModel.Composition;
using FenneNex;
using System.Windows;


namespace FenneNex
{
    [Export]
    public class UpdateCheckService
    {
        [Import]
        private AppConfig appConfig { get; set; }

        public void Check()
        {
            // Check returns at once; the download and the comparison run on a thread-pool thread.
            new Task(() =>
            {
                VersionInfo versionInfo = this.GetVersionInfo();
                if (versionInfo == null)
                {
                    return;
                }

                // Plain string equality, so "1.0" and "1.0.0" count as different versions.
                if (versionInfo.Version == appConfig.Version)
                {
                    return;
                }

                // MessageBox.Show blocks this worker thread until it is dismissed, so the updater
                // starts only after the user has seen the notice.
                MessageBox.Show("版本从" + appConfig.Version + "升级到" + versionInfo.Version);

                this.StartUpdateProcess(appConfig.Version, versionInfo.Version,
                    versionInfo.DownloadFile);
                // The main window may be touched only on the UI thread, hence Dispatcher.Invoke
                // from this background task.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Close();
                });
            }).Start();
        }

        private VersionInfo GetVersionInfo()
        {
            VersionInfo versionInfo = null;
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                string strData = null;
                try
                {
                    // A fresh GUID in the query string makes every request URL unique, so a cached
                    // copy of the version file is not served.
                    strData = client.DownloadString(appConfig.UpdateVersionFileUrl + "?time="
                        + Guid.NewGuid().ToString("N"));
                }
                catch
                {
                    // network error
                    return null;
                }

                // Whitespace before an XML declaration makes the document invalid, so the
                // downloaded text is trimmed before parsing.
                strData = strData.Trim();
                using (StringReader reader = new StringReader(strData))
                {
                    XmlSerializer s = new XmlSerializer(typeof(VersionInfo));
                    // Only the download is inside the try; malformed XML throws from this call
                    // rather than returning null.
                    versionInfo = (VersionInfo)s.Deserialize(reader);
                }
            }
            return versionInfo;
        }

        private void StartUpdateProcess(string currentVersion, string newVersion,
            string installerFileUrl)
        {
            string updaterFileName = "OnlineSchoolMgtAutoUpdater.exe";

            // 将自动更新程序的最新版本拷贝到临时目录
            string startPath = Directory.GetParent(
                Assembly.GetExecutingAssembly().Location).FullName;
            string sourceFile = Path.Combine(startPath, updaterFileName);
            string dir = Path.GetTempPath();
            string destFile = Path.Combine(dir, updaterFileName);
            // Passing true as the third argument overwrites a copy left in the temp folder by an
            // earlier run.
            File.Copy(sourceFile, destFile, true);

            // 启动自动更新程序
            string commandLine = string.Format(
                "{0} {1} {2}", QuoteArgument(currentVersion), QuoteArgument(newVersion),
                QuoteArgument(installerFileUrl));
            // Process.Start does not wait for the updater; Check goes on to close the main window.
            Process.Start(destFile, commandLine);
        }

        /// <summary>
        /// Wraps a value in double quotes so the standard Windows command-line parsing reads it
        /// back as one argument. Backslashes are counted rather than copied at once. Before a quote
        /// they become 2n+1 so the quote is escaped, before other characters they stay n, and at
        /// the end they become 2n so the closing quote is not escaped. For example, C:\dir\ becomes
        /// "C:\dir\\" and a\"b becomes "a\\\"b". A null or empty value becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

    }

    /// <summary>
    /// Shape of the version XML: a VersionInfo root with Version, UpdateDate, Changes and
    /// DownloadFile child elements. A missing element leaves its property null, and Check reads
    /// only Version and DownloadFile.
    /// </summary>
    [Serializable, XmlRoot("VersionInfo")]
    public class VersionInfo
    {
        [XmlElement("Version")]
        public string Version { get; set; }
        [XmlElement("UpdateDate")]
        public string UpdateDate { get; set; }
        [XmlElement("Changes")]
        public string Changes { get; set; }
        [XmlElement("DownloadFile")]
        public string DownloadFile { get; set; }
    }
}
