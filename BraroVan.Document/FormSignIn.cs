using System.Net;
using BelmeTra.Common.Api;
using BelmeTra.Common.Settings;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// Account sign-in (Account › Sign in): posts the account to <c>BelmeTraSettings.AuthApiUrl</c> and keeps
    /// the token and its expiry in belmeTra.json. Closes with OK once signed in.
    /// </summary>
    internal class FormSignIn : Form
    {
        private readonly TextBox _txtUser = new TextBox { Location = new Point(110, 20), Size = new Size(220, 23) };
        private readonly TextBox _txtPassword = new TextBox { Location = new Point(110, 56), Size = new Size(220, 23), PasswordChar = '*' };
        private readonly Label _lblMsg = new Label { Location = new Point(12, 92), Size = new Size(318, 34), ForeColor = Color.Red };
        private readonly Button _btnOk = new Button { Location = new Point(174, 130), Size = new Size(75, 26) };

        public FormSignIn()
        {
            Text = Strings.App_Menu_SignIn;
            ClientSize = new Size(344, 168);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            _btnOk.Text = Strings.Common_OK;
            var btnCancel = new Button { Text = Strings.Login_Exit, DialogResult = DialogResult.Cancel, Location = new Point(255, 130), Size = new Size(75, 26) };
            Controls.AddRange(new Control[]
            {
                new Label { Text = Strings.Login_Account, Location = new Point(12, 23), AutoSize = true }, _txtUser,
                new Label { Text = Strings.Login_Password, Location = new Point(12, 59), AutoSize = true }, _txtPassword,
                _lblMsg, _btnOk, btnCancel
            });
            AcceptButton = _btnOk;
            CancelButton = btnCancel;
            _txtUser.Text = BelmeTraSettings.Load().UserName ?? "";
            _btnOk.Click += async (s, e) =>
            {
                _btnOk.Enabled = false;
                _lblMsg.Text = Strings.Login_Verifying;
                string err = await SignInAsync(_txtUser.Text.Trim(), _txtPassword.Text);
                _btnOk.Enabled = true;
                _lblMsg.Text = err ?? "";
                if (err == null) { DialogResult = DialogResult.OK; Close(); }
            };
        }

        /// <summary>
        /// Signs the account in and stores the session in the settings file. Returns null on success,
        /// otherwise the message to show; the stored session is left as it was.
        /// </summary>
        public static async Task<string> SignInAsync(string user, string password, string settingsPath = null)
        {
            if (string.IsNullOrEmpty(user)) return Strings.Login_Err_IdEmpty;
            if (string.IsNullOrEmpty(password)) return Strings.Login_Err_PwdEmpty;
            var settings = BelmeTraSettings.Load(settingsPath);
            try
            {
                using var client = new AuthApiClient(settings.AuthApiUrl);
                AuthLoginResult r = await client.LoginAsync(user, password);
                settings.AccessToken = r.AccessToken;
                settings.TokenExpiresAt = r.ExpiresAtUtc;
                settings.UserName = string.IsNullOrEmpty(r.UserName) ? user : r.UserName;
                settings.DisplayName = r.DisplayName;
                settings.Save(settingsPath);
                return null;
            }
            catch (BelmeTraApiException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized || ex.StatusCode == HttpStatusCode.BadRequest || ex.StatusCode == HttpStatusCode.Forbidden)
            {
                return Strings.Login_Err_BadCreds;
            }
            catch (Exception ex)
            {
                return Strings.Login_Err_System + " " + ex.GetBaseException().Message;
            }
        }
    }
}
