/*
 * Entry point that allows one running instance: a second launch only calls
 * SingleInstance.ShowFirstInstance and ends. The first instance checks for a pending installation
 * and installs instead of running when one is needed. Otherwise it runs the tray context until
 * exit, shows the message of any escaping exception in an error box, and stops the instance guard.
 */
using System;
using System.Windows.Forms;
using MutexManager;

namespace EvnoRel
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            if(!SingleInstance.Start())
            {
                SingleInstance.ShowFirstInstance();
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                var upgradeManager = new UpgradeManager();
                if(upgradeManager.InstallationRequired())
                {
                    SingleInstance.Stop();
                    upgradeManager.Install();
                }
                else
                {
                    try
                    {
                        Application.Run(new ThisApplicationContext(upgradeManager));
                    }
                    catch(Exception exception)
                    {
                        MessageBox.Show(exception.Message, "Nieoczekiwane zakończenie programu", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    SingleInstance.Stop();
                }
            }
        }
    }
}
