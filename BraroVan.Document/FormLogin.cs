/*
 * Runs a modal sign-in dialog that accepts a numeric ID or an email address plus a password and
 * checks them through GoWebService. button1_Click validates the input, calls VerifyUsername, and
 * stores the returned registration ID and member type. It then calls VerifyUser, which fetches a
 * membership reply from a configured URL, parses it, fills ExpiredDays, IsLegal, UserVersion and
 * BuyUrl, and shows an information dialog. After the form closes the caller reads Succeed, which
 * is true only when both steps finish without throwing.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    public class FormLogin : Form
    {
        /// <summary>
        /// The caller must assign this before OK is pressed; it is used without a null check, so a
        /// missing service shows up as the generic system error.
        /// </summary>
        public GoWebDbAccessClass GoWebService;

        /// <summary>
        /// Stays false on every failure path and on exit; only a complete login sets it true.
        /// </summary>
        public bool Succeed;

        public int UserId;

        public string UserName;

        /// <summary>
        /// An empty string from the service means the credentials were rejected; otherwise it
        /// becomes the ID sent in the membership query.
        /// </summary>
        public string RegisterUserId { get; set; }
        public string MemberType { get; set; }

        public FormLogin()
        {
            InitializeComponent();
            // A missing or unloadable icon resource is ignored, so the form still opens with the
            // designer icon.
            try { Icon = BraroVan.Document.Properties.Resources.AppIcon; } catch { }
            // Must run after InitializeComponent, because it overwrites texts on the controls that
            // method creates.
            LocalizeUi();
        }

        private void LocalizeUi()
        {
            // If any resource lookup throws, the remaining assignments are skipped and those
            // controls keep their designer texts.
            try
            {
                Text = Strings.Login_WindowTitle;
                labTitle.Text = Strings.Login_Title;
                labName.Text = Strings.Login_Account;
                labpass.Text = Strings.Login_Password;
                butOk.Text = Strings.Common_OK;
                butCancel.Text = Strings.Login_Exit;
                label1.Text = Strings.Login_IdOrEmail;
                lnkRegister.Text = Strings.Login_RegisterFree;
                labRegister.Text = Strings.Login_NoAccount;
            }
            catch { }
        }


        public string LoginId
        {
            get
            {
                return txtUser.Text;
            }
            set
            {
                txtUser.Text = value;
            }
        }

        public string Password
        {
            get
            {
                return txtPassword.Text;
            }
            set
            {
                txtPassword.Text = value;
            }
        }


        /// <summary>
        /// Also runs when Esc is pressed, because butCancel is the form's CancelButton; LoginId
        /// reads empty afterwards.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // 退出
            txtUser.Text = "";
            Succeed = false;
            Close();
        }

        public void DisposeWebBrowser()
        {
            webBrowser1.Dispose();
        }

        /// <summary>
        /// DoEvents repaints the label at once when this is called during long blocking work on the
        /// UI thread.
        /// </summary>
        public void SetDisplayMessage(string m_msg)
        {
            labMsg.Text = m_msg;
            Application.DoEvents();
        }

        /// <summary>
        /// Write-only; 79 shrinks the window to its top strip where the web view sits, and 275
        /// restores the full login layout.
        /// </summary>
        public bool OnlyMessage
        {
            set
            {
                if (value)
                    Height = 79;
                else
                    Height = 275;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string m_email = "";
            string m_DLNumber = "";

            if (string.IsNullOrEmpty(txtUser.Text))
            {
                MessageBox.Show(Strings.Login_Err_IdEmpty, Strings.Login_Err_InputTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtUser.Focus();
                return;
            }

            try
            {
                long.Parse(txtUser.Text);
                m_DLNumber = txtUser.Text;
            }
            catch
            {
                // Requires only an "@" and a "." somewhere and no line break; their order and
                // position are not checked.
                if (txtUser.Text.IndexOf("@") < 0 || txtUser.Text.IndexOf(".") < 0 || txtUser.Text.IndexOf("\n") >= 0)
                {
                    MessageBox.Show(Strings.Login_Err_BadEmail, Strings.Login_Err_InputTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtUser.Focus();
                    return;
                }

                m_email = txtUser.Text;
            }

            if (string.IsNullOrEmpty(txtPassword.Text))
            {
                MessageBox.Show(Strings.Login_Err_PwdEmpty, Strings.Login_Err_InputTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPassword.Focus();
                return;
            }

            try
            {
                // Starts as "S" and is passed by ref so the service can overwrite it; the result
                // is copied to MemberType only on success.
                string m_msemberType="S";
                labMsg.Text = Strings.Login_Verifying;
                Application.DoEvents();
                RegisterUserId = GoWebService.VerifyUsername(m_DLNumber, m_email, txtPassword.Text,ref m_msemberType);
                Application.DoEvents();
                if (RegisterUserId != "")
                {
                    MemberType = m_msemberType;
                    // Exceptions inside VerifyUser, such as a malformed date, are caught below as
                    // well, so the login fails with the system error even though RegisterUserId is
                    // already set.
                    VerifyUser();
                    // If VerifyUser returns early, ExpiredDays keeps its previous value (0 on a
                    // fresh form), so the warning needs a parsed end date more than ten days past.
                    if (ExpiredDays < -10)
                    {
                        MessageBox.Show(Strings.Login_Expired_Msg, Strings.Login_Expired_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(Strings.Login_Err_BadCreds, Strings.Login_Err_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtUser.Focus();
                    return;
                }

            }
            catch 
            {
                // Network failures, a null service and parse errors all end here with one message,
                // leaving Succeed false.
                MessageBox.Show(Strings.Login_Err_System, Strings.Login_Err_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Succeed = true;
            butCancel.Enabled = false;
            butOk.Enabled = false;

            Close();
        }

        public string MemberLevel { get; set; }

        /// <summary>
        /// Queries CheckMembershipUrl with the registration ID and service id 14, then lowercases
        /// the reply. Tag matching therefore ignores case, and every extracted field comes out
        /// lowercase. If the reply is empty or the tags are missing, it returns without changing
        /// any property.
        /// </summary>
        private void VerifyUser()
        {
            string m_url = ConfigurationManager.AppSettings.Get("CheckMembershipUrl");
            string UserRegisterUrl = ConfigurationManager.AppSettings.Get("UserRegisterUrl");
            string ChangePasswordUrl = ConfigurationManager.AppSettings.Get("ChangePasswordUrl");
            string m_getUrl = string.Format("{0}?usernameid={1}&serviceid=14", m_url, RegisterUserId);

            string m_verifyResult = Utility.Instance.GetInfoFromWeb(m_getUrl).ToLower();

            string m_startTag2 = "$myfuncid=";
            
            if (string.IsNullOrEmpty(m_verifyResult))
            {
                return;
            }

            // The field block runs from just after "$myfuncid=" to the next "##"; an index of 0 or
            // less counts as not found.
            int m_index2 = m_verifyResult.IndexOf(m_startTag2);
            int m_endindex2 = m_verifyResult.IndexOf("##", m_index2 + m_startTag2.Length);

            if (m_endindex2 <= m_index2||m_index2<=0)
            {
                return;
            }

            // Splitting on "$" and dropping empty entries yields positional fields. For example,
            // "x$7$y$s$e$u$t" gives sp1[1]="7" (warning days), [3] start, [4] end, [5] encoded buy
            // URL and [6] the server's current date.
            string[] sp1 = m_verifyResult.Substring(m_index2 + m_startTag2.Length, m_endindex2 - m_index2 - m_startTag2.Length).Split("$".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            string m_leftDays = sp1[1];

            // Past this check, indices up to 6 are read, so the reply is expected to carry at
            // least seven fields.
            if (sp1.Length > 2)
            {
                DateTime m_startDate = DateTime.Parse(sp1[3]);
                DateTime m_endDate = DateTime.Parse(sp1[4]);
                TimeSpan m_period = new TimeSpan(m_endDate.Ticks - m_startDate.Ticks);
                DateTime m_todayDate = DateTime.Parse(sp1[6]);
                // Time left is measured against the date in the reply, not the local clock.
                TimeSpan m_leftTime = new TimeSpan(m_endDate.Ticks - m_todayDate.Ticks);
                // The int cast truncates toward zero: 2.75 days gives 2, and -10.5 gives -10,
                // which does not yet trigger the expired warning.
                ExpiredDays = (int)Math.Round(m_leftTime.TotalDays, 10);

                using (FormAfterLoginInfo m_dlg = new FormAfterLoginInfo())
                {
                    // A 30-day span marks the user "I" with IsLegal false; a 365-day span gives
                    // "L" with IsLegal true.
                    if (m_period.TotalDays < 180)
                    {
                        m_dlg.UserType = "I";
                        UserVersion = Strings.Auth_Unauthorized;
                        IsLegal = false;
                    }
                    else
                    {
                        m_dlg.UserType = "L";
                        UserVersion = Strings.Auth_Authorized;
                        IsLegal = true;
                    }

                    m_dlg.LeftDays = ExpiredDays;
                    m_dlg.StartDate = m_startDate.ToString("D");
                    m_dlg.EndDate = m_endDate.ToString("D");
                    m_dlg.WarningDays = int.Parse(m_leftDays);
                    string m_buyUrl = sp1[5];
                    // Utility.Decrypt decodes the URL in place before it is shown in the dialog
                    // and stored in BuyUrl.
                    Utility.Decrypt(ref m_buyUrl, false);
                    m_dlg.BuyUrl = m_buyUrl;
                    // The dialog blocks, so this form is not closed until the user dismisses it.
                    m_dlg.ShowDialog();
                    BuyUrl = m_buyUrl;
                }
            }

        }


        public int ExpiredDays { get; set; }

        public bool IsLegal { get; set; }

        public string BuyUrl { get; set; }

        public string UserVersion { get; set; }

        private void FormOne_Load(object sender, EventArgs e)
        {

        }

        private void lnkChangePass_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // A false result is turned into an exception, so a rejected update and a thrown
                // error show the same message.
                if (GoWebService.UpdateUserPassword(UserId, txtUser.Text, "cflm"))
                {
                    MessageBox.Show(Strings.Login_PwdReset_Msg, Strings.Login_PwdReset_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    txtPassword.Focus();
                }
                else
                {
                    throw new Exception();
                }

            }
            catch
            {
                MessageBox.Show(Strings.Login_Err_SaveSystem, Strings.Login_Err_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Key value 13 is Enter; it moves focus to OK rather than submitting, and a second
            // Enter then clicks the button.
            if (e.KeyValue == 13)
            {
                butOk.Focus();
            }
        }

        private void txtUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                txtPassword.Focus();
            }
        }

        public string UserRegisterUrl { get; set; }

        private void lnkRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Read into a local variable on each click, leaving the UserRegisterUrl property
            // untouched.
            string UserRegisterUrl = ConfigurationManager.AppSettings.Get("UserRegisterUrl");
            //打开注册页，可输入DL号码注册或者email注册
            Utility.Instance.ExecuteOrOpenDocument(UserRegisterUrl, false);
        }

        #region Windows Form Designer generated code

        private IContainer components;

        private Label labTitle;

        private Label labName;

        private TextBox txtUser;

        private Button butOk;

        private Button butCancel;

        private Label labpass;

        private TextBox txtPassword;

        private Label labMsg;

        private Label label1;

        private LinkLabel lnkRegister;

        private Label labRegister;

        public Microsoft.Web.WebView2.WinForms.WebView2 webBrowser1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ID box is limited to 20 characters and the password box to 16; tab order runs ID,
        /// password, OK, exit.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLogin));
            labTitle = new Label();
            labName = new Label();
            txtUser = new TextBox();
            butOk = new Button();
            butCancel = new Button();
            labpass = new Label();
            txtPassword = new TextBox();
            labMsg = new Label();
            label1 = new Label();
            lnkRegister = new LinkLabel();
            labRegister = new Label();
            webBrowser1 = new Microsoft.Web.WebView2.WinForms.WebView2();
            SuspendLayout();
            // 
            // labTitle
            // 
            labTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labTitle.AutoSize = true;
            labTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labTitle.ForeColor = Color.Navy;
            labTitle.Location = new Point(139, 9);
            labTitle.Name = "labTitle";
            labTitle.Size = new Size(56, 16);
            labTitle.TabIndex = 0;
            labTitle.Text = "请登录";
            // 
            // labName
            // 
            labName.AutoSize = true;
            labName.Location = new Point(46, 83);
            labName.Name = "labName";
            labName.Size = new Size(43, 13);
            labName.TabIndex = 1;
            labName.Text = "通行证";
            // 
            // txtUser
            // 
            txtUser.ImeMode = ImeMode.On;
            txtUser.Location = new Point(109, 80);
            txtUser.MaxLength = 20;
            txtUser.Name = "txtUser";
            txtUser.Size = new Size(170, 20);
            txtUser.TabIndex = 2;
            txtUser.KeyDown += new KeyEventHandler(txtUser_KeyDown);
            // 
            // butOk
            // 
            butOk.Location = new Point(109, 160);
            butOk.Name = "butOk";
            butOk.Size = new Size(52, 23);
            butOk.TabIndex = 5;
            butOk.Text = "确定";
            butOk.UseVisualStyleBackColor = true;
            butOk.Click += new EventHandler(button1_Click);
            // 
            // butCancel
            // 
            butCancel.DialogResult = DialogResult.Cancel;
            butCancel.Location = new Point(227, 160);
            butCancel.Name = "butCancel";
            butCancel.Size = new Size(52, 23);
            butCancel.TabIndex = 6;
            butCancel.Text = "退出";
            butCancel.UseVisualStyleBackColor = true;
            butCancel.Click += new EventHandler(button2_Click);
            // 
            // labpass
            // 
            labpass.AutoSize = true;
            labpass.Location = new Point(46, 132);
            labpass.Name = "labpass";
            labpass.Size = new Size(31, 13);
            labpass.TabIndex = 7;
            labpass.Text = "密码";
            // 
            // txtPassword
            // 
            txtPassword.ImeMode = ImeMode.On;
            txtPassword.Location = new Point(109, 129);
            txtPassword.MaxLength = 16;
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(170, 20);
            txtPassword.TabIndex = 4;
            txtPassword.KeyDown += new KeyEventHandler(txtPassword_KeyDown);
            // 
            // labMsg
            // 
            labMsg.ForeColor = Color.Red;
            labMsg.Location = new Point(3, 195);
            labMsg.Name = "labMsg";
            labMsg.Size = new Size(358, 21);
            labMsg.TabIndex = 11;
            labMsg.TextAlign = ContentAlignment.TopCenter;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(130, 107);
            label1.Name = "label1";
            label1.Size = new Size(105, 13);
            label1.TabIndex = 12;
            label1.Text = "DL号码或邮件地址";
            // 
            // lnkRegister
            // 
            lnkRegister.AutoSize = true;
            lnkRegister.Location = new Point(243, 224);
            lnkRegister.Name = "lnkRegister";
            lnkRegister.Size = new Size(55, 13);
            lnkRegister.TabIndex = 13;
            lnkRegister.TabStop = true;
            lnkRegister.Text = "免费注册";
            lnkRegister.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkRegister_LinkClicked);
            // 
            // labRegister
            // 
            labRegister.AutoSize = true;
            labRegister.ForeColor = Color.Navy;
            labRegister.Location = new Point(82, 224);
            labRegister.Name = "labRegister";
            labRegister.Size = new Size(154, 13);
            labRegister.TabIndex = 14;
            labRegister.Text = "还没有账号吗？ 请点击这里";
            // 
            // webBrowser1
            // 
            webBrowser1.Location = new Point(0, 0);
            webBrowser1.MinimumSize = new Size(20, 20);
            webBrowser1.Name = "webBrowser1";
            webBrowser1.Size = new Size(360, 55);
            webBrowser1.TabIndex = 15;
            webBrowser1.DefaultBackgroundColor = Color.White;
            webBrowser1.ZoomFactor = 1D;
            // 
            // FormLogin
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = butCancel;
            ClientSize = new Size(359, 248);
            Controls.Add(webBrowser1);
            Controls.Add(labRegister);
            Controls.Add(lnkRegister);
            Controls.Add(label1);
            Controls.Add(labMsg);
            Controls.Add(txtPassword);
            Controls.Add(labpass);
            Controls.Add(butCancel);
            Controls.Add(butOk);
            Controls.Add(txtUser);
            Controls.Add(labName);
            Controls.Add(labTitle);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLogin";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "登录窗口 - 智汇平台 NexiUni ";
            Load += new EventHandler(FormOne_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
