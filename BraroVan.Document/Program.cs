using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Velopack;

namespace BraroVan.Document
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            VelopackApp.Build().Run();
            string lang = Properties.Settings.Default.UILanguage;
            if (!string.IsNullOrEmpty(lang))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            }
            Application.EnableVisualStyles();
            // FormDocExplorer shows the splash, asks for the document root and opens the database
            // (OpenDatabase) before it builds itself.
            Application.Run(new FormDocExplorer());
        }

        /// <summary>
        /// Binds Db to &lt;root&gt;\SystemData, promoting a restored database first. Without a root the
        /// executable's folder is used.
        /// </summary>
        internal static void OpenDatabase(string root)
        {
            if (string.IsNullOrWhiteSpace(root)) root = Application.StartupPath;
            string systemData = Path.Combine(root, "SystemData");
            Directory.CreateDirectory(systemData);
            Services.Sync.RestoreService.PromotePending(systemData);
            BraroVan.Common.AdoNet.Db.SetDatabasePath = systemData;
        }
    }
}
