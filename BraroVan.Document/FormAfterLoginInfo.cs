using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    /// <summary>
    /// What the membership check found, shown once at start: member type ("L" licensed, "I" trial or
    /// none), the membership period, the days left (in red inside the warning days) and a buy link.
    /// </summary>
    public class FormAfterLoginInfo : Form
    {
        public string UserType { get; set; }
        public int LeftDays { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int WarningDays { get; set; }
        public string BuyUrl { get; set; }

        public FormAfterLoginInfo()
        {
            Text = Strings.Auth_WindowTitle;
            ClientSize = new Size(380, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            try { Icon = Resources.AppIcon; } catch { }
        }

        /// <summary>
        /// Controls are built here rather than in the constructor because their texts depend on
        /// properties set between construction and showing. Set every property before the form is
        /// shown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Only "L" counts as licensed. Any other value, null included, shows the unauthorized
            // text in red.
            bool licensed = UserType == "L";
            var font = new Font(Font, FontStyle.Bold);
            var ok = new Button { Text = Strings.Common_OK, DialogResult = DialogResult.OK, Location = new Point(290, 134), Size = new Size(75, 26) };
            // The buy link stays hidden when BuyUrl is empty.
            var buy = new LinkLabel { Text = Strings.Auth_Buy, Location = new Point(14, 140), AutoSize = true, Visible = !string.IsNullOrEmpty(BuyUrl) };
            buy.LinkClicked += (s, ev) => BraroVan.Common.Utility.Instance.ExecuteOrOpenDocument(BuyUrl);
            // A LeftDays value below 1 shows the expired text with EndDate. The line turns red
            // once LeftDays is at or below WarningDays: with 30 warning days, 12 days left shows
            // in red.
            Controls.AddRange(new Control[]
            {
                new Label { Text = licensed ? Strings.Auth_Authorized : Strings.Auth_Unauthorized, Location = new Point(14, 14), AutoSize = true, Font = font, ForeColor = licensed ? Color.DarkBlue : Color.Red },
                new Label { Text = licensed ? Strings.Auth_Word_Use : Strings.Auth_Word_Trial, Location = new Point(14, 44), AutoSize = true },
                new Label { Text = string.Format(Strings.Auth_Period_Format, StartDate, EndDate), Location = new Point(14, 70), AutoSize = true },
                new Label
                {
                    Text = LeftDays < 1 ? string.Format(Strings.Auth_Expired_Format, EndDate) : string.Format(Strings.Auth_Remaining_Format, LeftDays),
                    ForeColor = LeftDays <= WarningDays ? Color.Red : SystemColors.ControlText, Location = new Point(14, 96), AutoSize = true
                },
                buy, ok
            });
            AcceptButton = ok;
            // Called after the controls are added, so Load handlers see them.
            base.OnLoad(e);
        }
    }
}
