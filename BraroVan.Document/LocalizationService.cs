using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// The UI language: kept in Settings.Default.UILanguage, applied by Program.Main at start.
    /// </summary>
    internal static class LocalizationService
    {
        public static readonly (string CultureName, string DisplayName)[] SupportedLanguages =
        {
            ("en", "English"),
            ("zh-CN", "简体中文"),
            ("zh-TW", "繁體中文"),
        };

        public static string CurrentLanguage
        {
            get
            {
                string saved = Settings.Default.UILanguage;
                return string.IsNullOrEmpty(saved) ? CultureInfo.CurrentUICulture.Name : saved;
            }
        }

        /// <summary>Saves the choice and switches this thread's UI culture.</summary>
        public static void SetLanguage(string cultureName)
        {
            Settings.Default.UILanguage = cultureName;
            Settings.Default.Save();
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
        }

        /// <summary>Set when the user accepted a restart; the caller of the Options dialog restarts
        /// once the dialog has closed, so this process ends.</summary>
        public static bool RestartPending { get; private set; }

        /// <summary>Saves the choice and offers a restart, since open windows keep their texts.</summary>
        public static void ChangeLanguage(string cultureName, Form owner)
        {
            SetLanguage(cultureName);
            if (MessageBox.Show(owner, Strings.LanguageChange_RestartPrompt, Strings.LanguageChange_Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                RestartPending = true;
            }
        }
    }
}
