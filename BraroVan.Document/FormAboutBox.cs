using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>Help › About: the about picture, product name, version, company and copyright.</summary>
    public class FormAboutBox : Form
    {
        public FormAboutBox()
        {
            Text = Strings.About_ProductName;
            ClientSize = new Size(460, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            // A failing icon lookup leaves the default icon instead of stopping the form.
            try { Icon = Resources.AppIcon; } catch { }

            var picture = new PictureBox { Location = new Point(12, 12), Size = new Size(436, 120), SizeMode = PictureBoxSizeMode.Zoom };
            // Any zh culture, such as zh-CN or zh-TW, gets the Chinese picture; every other
            // culture gets the English one. A failed lookup leaves the box empty.
            bool zh = System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
            try { picture.Image = zh ? Resources.DocManager_about_image : Resources.DocManager_about_image_en; } catch { }

            // The installed version wins. When it is null, the assembly version is shown.
            string version = HostUpdateService.GetInstalledVersion() ?? typeof(FormAboutBox).Assembly.GetName().Version.ToString();
            var ok = new Button { Text = Strings.Common_OK, DialogResult = DialogResult.OK, Location = new Point(373, 294), Size = new Size(75, 26) };
            Controls.AddRange(new Control[]
            {
                picture,
                new Label { Text = Strings.About_ProductName, Location = new Point(12, 142), AutoSize = true, Font = new Font(Font.FontFamily, 12f, FontStyle.Bold) },
                new Label { Text = Strings.About_Version_Label + " " + version, Location = new Point(12, 170), AutoSize = true },
                new Label { Text = Strings.About_Slogan, Location = new Point(12, 192), AutoSize = true },
                new Label { Text = Strings.About_Description, Location = new Point(12, 214), Size = new Size(436, 34) },
                new Label { Text = Strings.About_Company, Location = new Point(12, 252), AutoSize = true },
                new Label { Text = string.Format(Strings.About_Copyright_Format, DateTime.Now.Year), Location = new Point(12, 272), AutoSize = true },
                ok
            });
            // OK serves as both the Enter and the Esc button.
            AcceptButton = CancelButton = ok;
        }
    }
}
