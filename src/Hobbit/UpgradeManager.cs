/*
 * Stores an upgrade offer in a text file under local application data, with the version on line
 * one and the link on line two. At a later start, InstallationRequired checks the stored offer.
 * Install reads the same file, downloads the installer to the temp folder and starts it.
 */
using System;
using System.Configuration;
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

        public bool InstallationRequired()
        {
            if(!File.Exists(upgradeFile))
                return false;
            var upgrade = File.ReadAllLines(upgradeFile);
            return Version.TryParse(upgrade[0], out var version)
                && version > typeof(UpgradeManager).Assembly.GetName().Version
                && FromService(upgrade[1]);
        }

        private static bool FromService(string link) =>
            Uri.TryCreate(link, UriKind.Absolute, out var upgradeLink)
            && Uri.TryCreate(ConfigurationManager.AppSettings["url"], UriKind.Absolute, out var serviceUrl)
            && Uri.Compare(upgradeLink, serviceUrl, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;

        public void Install()
        {
            var upgradeLink = new Uri(File.ReadAllLines(upgradeFile)[1]);
            // The installer keeps the file name from the link, e.g. setup.exe in the temp folder.
            var installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(upgradeLink.LocalPath));
            using(var webClient = new WebClient())
                webClient.DownloadFile(upgradeLink, installer);
            Process.Start(installer);
        }
    }
}
