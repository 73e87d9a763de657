// Stand-in for the client's auto-updater (OnlineSchoolMgtAutoUpdater.exe), which is not in the
// repository. UpdateCheckService starts it as: "<current version>" "<new version>" "<download address>".
// It downloads that file into the temp folder and starts it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace OnlineSchoolMgtAutoUpdater
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                return 1;
            }
            string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args[2]).LocalPath));
            using (var client = new WebClient())
            {
                client.DownloadFile(args[2], file);
            }
            Process.Start(file);
            return 0;
        }
    }
}
