using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace EvnoRel
{
    public class UpgradeManager
    {
        private static readonly string upgradeFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Hobbit", "upgrade.txt");

        public void Keep(IUpgradeData upgradeData)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(upgradeFile));
            File.WriteAllLines(upgradeFile, new[] { upgradeData.Version, upgradeData.UpgradeLink });
        }

        public bool InstallationRequired() =>
            File.Exists(upgradeFile)
            && new Version(File.ReadAllLines(upgradeFile)[0]) > typeof(UpgradeManager).Assembly.GetName().Version;

        public void Install()
        {
            var upgradeLink = new Uri(File.ReadAllLines(upgradeFile)[1]);
            var installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(upgradeLink.LocalPath));
            using(var webClient = new WebClient())
                webClient.DownloadFile(upgradeLink, installer);
            Process.Start(installer);
        }
    }
}
