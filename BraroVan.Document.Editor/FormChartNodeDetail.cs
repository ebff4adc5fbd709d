/*
 * A Windows Forms dialog edits one chart node, which is a T_Folder row holding the title and
 * description, plus its T_Member row holding the contact fields and register date. The constructor
 * fixes the mode, branch type and ids. The Load handler fills the controls from the database only
 * when updating an existing folder. OK validates the input and then SaveDataToDb writes the folder
 * first and the member second, because a new member needs the new folder's id. After the dialog
 * closes, Succeed, FolderId and the Inserted ids report what was written.
 */
using BraroVan.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    public class FormChartNodeDetail : Form
    {
        private readonly ChartNodeMode _mode;
        private readonly BranchType _branchType;
        /// <summary>
        /// Not readonly because SaveDataToDb replaces it with the newly inserted folder id in every
        /// insert mode.
        /// </summary>
        private int _folderId;
        private readonly int _parentFolderId;
        private readonly int _projectId;
        private IContainer components = null;
        private Label label1;
        private TextBox txtTitle;
        private Label label3;
        private TextBox textNumber;
        private Label label4;
        private TextBox textName;
        private Label label5;
        private TextBox textLocation;
        private Label label6;
        private TextBox textAddress;
        private Label label11;
        private TextBox textQQ;
        private Label label10;
        private TextBox textMSN;
        private Label label9;
        private TextBox textSkype;
        private Label label8;
        private TextBox textEmail;
        private Label label7;
        private TextBox textPhone;
        private Label label12;
        private TextBox textCareer;
        private Label label14;
        private TextBox textUC;
        private Label label13;
        private DateTimePicker dateTimePicker1;
        private Label label2;
        private TextBox txtDes;
        private Button butOk;
        private Button butCancel;

        public int FolderId
        {
            get => _folderId;
        }

        public int ParentFolderId
        {
            get => _parentFolderId;
        }

        public ChartNodeMode Mode
        {
            get => _mode;
        }

        /// <summary>
        /// Becomes true only after SaveDataToDb returns without an exception; it is false on Cancel
        /// or on a failed save.
        /// </summary>
        public bool Succeed { get; private set; }

        /// <summary>
        /// Set in insert modes to the ParentFolder given to the new folder; for AddPartner this is
        /// the adult's own parent, not _parentFolderId.
        /// </summary>
        public int InsertedUnderFolderId { get; private set; }

        /// <summary>
        /// Set only in AddPartner mode, to the id of the union folder row.
        /// </summary>
        public int InsertedUnionFolderId { get; private set; }

        /// <summary>
        /// Defaults the branch type to OrgChart, so inserted folders get FolderType "chart".
        /// </summary>
        public FormChartNodeDetail(int folderId, int parentFolderId, int projectId, ChartNodeMode mode)
            : this(folderId, parentFolderId, projectId, mode, BranchType.OrgChart)
        {
        }

        /// <summary>
        /// -1 means no member row is known yet; PopulateDataFromDb or the first insert sets it, and
        /// SaveDataToDb uses it to choose between update and insert.
        /// </summary>
        private int _memberId = -1;

        public FormChartNodeDetail(int folderId, int parentFolderId, int projectId, ChartNodeMode mode, BranchType branchType)
        {
            InitializeComponent();
            _folderId = folderId;
            _parentFolderId = parentFolderId;
            _projectId = projectId;
            _mode = mode;
            _branchType = branchType;

            // Both insert modes and AddPartner use the add title; every other mode, Update
            // included, gets the update title.
            if (_mode == ChartNodeMode.InsertBranchUnder || _mode == ChartNodeMode.InsertBranchUp)
                Text = Properties.Strings.Add_Branch_Title;
            else if (_mode == ChartNodeMode.AddPartner)
                Text = Properties.Strings.Add_Branch_Title;
            else
                Text = Properties.Strings.Update_Branch_Title;
        }

        private void FormChartNodeDetail_Load(object? sender, EventArgs e)
        {
            // Only an Update on a positive folder id reads stored data; otherwise the form starts
            // empty with the current date.
            if (_mode == ChartNodeMode.Update && _folderId > 0)
                PopulateDataFromDb();
            else
                dateTimePicker1.Value = DateTime.Now;
        }

        private void PopulateDataFromDb()
        {
            // The folder row supplies only the title; the description box is filled later from the
            // member's Others column.
            var dt = BusinessClass.Instance.TableFolder.GetDataTable("select * from T_Folder where FolderId=" + _folderId);
            if (dt != null && dt.Rows.Count > 0)
            {
                var row = dt.Rows[0];
                txtTitle.Text = GetDbValue(row, "FolderName");
            }

            var dtm = BusinessClass.Instance.TableMember.GetDataTable("select * from T_Member where FolderId=" + _folderId);
            // Without a member row, _memberId stays -1, so saving will insert a new member for
            // this folder.
            if (dtm == null || dtm.Rows.Count < 1)
            {
                dateTimePicker1.Value = DateTime.Now;
                return;
            }

            var m = dtm.Rows[0];
            textName.Text = GetDbValue(m, "MemberName");
            textLocation.Text = GetDbValue(m, "Location");
            textQQ.Text = GetDbValue(m, "QQ");
            textMSN.Text = GetDbValue(m, "MSN");
            textSkype.Text = GetDbValue(m, "Skype");
            textUC.Text = GetDbValue(m, "UC");
            textEmail.Text = GetDbValue(m, "Email");
            textPhone.Text = GetDbValue(m, "Phone");
            textAddress.Text = GetDbValue(m, "Address");
            textCareer.Text = GetDbValue(m, "Career");
            textNumber.Text = GetDbValue(m, "UnitNumber");
            txtDes.Text = GetDbValue(m, "Others");
            // Remembered so that saving updates this member row instead of inserting a second one.
            _memberId = Convert.ToInt32(m["MemberId"]);

            // GetDbValue returns "" for a missing or null column, leaving the picker unchanged;
            // otherwise the text is parsed with the current culture.
            var dt1 = GetDbValue(m, "RegisterDate");
            if (dt1 != "")
                dateTimePicker1.Value = DateTime.Parse(dt1);
        }

        /// <summary>
        /// A missing column and DBNull both become "", so callers treat an absent value and a null
        /// value alike.
        /// </summary>
        private static string GetDbValue(DataRow rs, string m_name)
        {
            if (!rs.Table.Columns.Contains(m_name))
                return "";

            if (rs[m_name] == DBNull.Value)
                return "";

            return rs[m_name].ToString() ?? "";
        }

        private void SaveDataToDb()
        {
            // Update rewrites only the name and description of the existing folder, keyed by
            // FolderId.
            if (_mode == ChartNodeMode.Update)
            {
                var updateFolderData = new Dictionary<string, object>();
                updateFolderData["FolderId"] = _folderId;
                updateFolderData["FolderName"] = txtTitle.Text;
                updateFolderData["FolderDesc"] = txtDes.Text;
                BusinessClass.Instance.TableFolder.Update(updateFolderData);
            }
            else
            {
                // InsertBranchUnder and InsertBranchUp place the new folder directly under
                // _parentFolderId.
                int sharedParentId = _parentFolderId;
                // The partner becomes a sibling of the adult. For example, if adult folder 12 has
                // ParentFolder 5, the new folder goes under 5; a missing or null ParentFolder
                // gives 0.
                if (_mode == ChartNodeMode.AddPartner)
                {
                    var spVal = BusinessClass.Instance.TableFolder.GetScalar("select ParentFolder from T_Folder where FolderId=" + _parentFolderId);
                    if (spVal != null && spVal != DBNull.Value)
                        sharedParentId = Convert.ToInt32(spVal);
                    else
                        sharedParentId = 0;
                }

                var insertFolderData = new Dictionary<string, object>();
                insertFolderData["FolderName"] = txtTitle.Text;
                insertFolderData["FolderDesc"] = txtDes.Text;
                insertFolderData["FolderDate"] = DateTime.Now;
                insertFolderData["FolderType"] = _branchType == BranchType.FamilyTree ? "family" : "chart";
                insertFolderData["ProjectId"] = _projectId;
                insertFolderData["ParentFolder"] = sharedParentId;

                // Replacing _folderId makes both the FolderId property and the member's FolderId
                // point at the new row.
                _folderId = BusinessClass.Instance.TableFolder.Insert(insertFolderData, true);
                InsertedUnderFolderId = sharedParentId;

                if (_mode == ChartNodeMode.AddPartner)
                    InsertedUnionFolderId = InsertUnionRow(_parentFolderId, _folderId, sharedParentId);
            }

            var insertData = new Dictionary<string, object>();
            insertData["MemberName"] = textName.Text;
            insertData["Location"] = textLocation.Text;
            insertData["QQ"] = textQQ.Text;
            insertData["MSN"] = textMSN.Text;
            insertData["Skype"] = textSkype.Text;
            insertData["UC"] = textUC.Text;
            insertData["Email"] = textEmail.Text;
            insertData["Phone"] = textPhone.Text;
            insertData["Address"] = textAddress.Text;
            insertData["Career"] = textCareer.Text;
            // The description is stored both as FolderDesc and as the member's Others, which is
            // why loading reads it back from Others.
            insertData["Others"] = txtDes.Text;
            insertData["FolderId"] = _folderId;
            insertData["UnitNumber"] = textNumber.Text;
            insertData["RegisterDate"] = dateTimePicker1.Value;
            insertData["Status"] = "Member";

            // Look up parent member's id.
            if (_memberId < 1 && _parentFolderId > 0)
            {
                // Only a member not yet saved gets a ReferenceId, taken from the member of
                // _parentFolderId. If that folder has no member, the key is left out.
                var pm = BusinessClass.Instance.TableMember.GetScalar("select MemberId from T_Member where FolderId=" + _parentFolderId);
                if (pm != null && pm != DBNull.Value)
                    insertData["ReferenceId"] = Convert.ToInt32(pm);
            }

            // _memberId is positive either because it was loaded for an update or because an
            // earlier insert returned it.
            if (_memberId > 0)
            {
                insertData["MemberId"] = _memberId;
                BusinessClass.Instance.TableMember.Update(insertData);
            }
            else
            {
                // The returned value is kept, so a later save from this instance updates the row
                // instead of inserting again.
                _memberId = BusinessClass.Instance.TableMember.Insert(insertData, true);
            }
        }

        // Stored as a T_Folder row with FolderType="union"; ParentFolder holds the
        // primary adult folder id and PartnerFolderId the partner's folder id.
        private int InsertUnionRow(int primaryAdultFolderId, int partnerFolderId, int sharedParentFolderId)
        {
            // The name and description are left empty; a union row carries only the type, project
            // and the two folder links.
            var unionData = new Dictionary<string, object>();
            unionData["FolderName"] = "";
            unionData["FolderDesc"] = "";
            unionData["FolderDate"] = DateTime.Now;
            unionData["FolderType"] = "union";
            unionData["ProjectId"] = _projectId;
            unionData["ParentFolder"] = primaryAdultFolderId;
            unionData["PartnerFolderId"] = partnerFolderId;
            return BusinessClass.Instance.TableFolder.Insert(unionData, true);
        }

        private void butOk_Click(object? sender, EventArgs e)
        {
            // The expiry check runs before validation, so nothing is written while DocNodeData
            // reports expired.
            if (DocNodeData.IsExpired)
            {
                DocNodeData.DisplayExpiredMessage();
                return;
            }

            // The title is the only required field; a title of only spaces still passes
            // IsNullOrEmpty.
            if (String.IsNullOrEmpty(txtTitle.Text))
            {
                MessageBox.Show(Properties.Strings.Insert_BranchEmpty_Message, Properties.Strings.Warning_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // On an exception the dialog stays open and shows the message, so the user can correct
            // the input and press OK again.
            try
            {
                SaveDataToDb();
                Succeed = true;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Succeed = false;
                MessageBox.Show(ex.Message, Properties.Strings.Warning_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void butCancel_Click(object? sender, EventArgs e)
        {
            // Cancel writes nothing and leaves the Inserted ids at their defaults.
            Succeed = false;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Disposes the designer container before the base form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out two columns of labelled fields, and MaxLength caps each input, for example 16
        /// characters for QQ and 250 for the address. Most label texts come from resources, while
        /// the QQ, MSN and Skype labels are fixed. It also wires OK, Cancel and Load; Load runs
        /// only after the constructor has set the mode fields.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FormChartNodeDetail));
            label1 = new Label();
            txtTitle = new TextBox();
            label3 = new Label();
            textNumber = new TextBox();
            label4 = new Label();
            textName = new TextBox();
            label5 = new Label();
            textLocation = new TextBox();
            label6 = new Label();
            textAddress = new TextBox();
            label11 = new Label();
            textQQ = new TextBox();
            label10 = new Label();
            textMSN = new TextBox();
            label9 = new Label();
            textSkype = new TextBox();
            label8 = new Label();
            textEmail = new TextBox();
            label7 = new Label();
            textPhone = new TextBox();
            label12 = new Label();
            textCareer = new TextBox();
            label13 = new Label();
            label14 = new Label();
            textUC = new TextBox();
            dateTimePicker1 = new DateTimePicker();
            label2 = new Label();
            txtDes = new TextBox();
            butOk = new Button();
            butCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(20, 22);
            label1.Name = "label1";
            label1.Size = new Size(67, 13);
            label1.TabIndex = 0;
            resources.ApplyResources(label1, "label1");
            // 
            // txtTitle
            // 
            txtTitle.ImeMode = ImeMode.On;
            txtTitle.Location = new Point(95, 19);
            txtTitle.MaxLength = 50;
            txtTitle.Name = "txtTitle";
            txtTitle.Size = new Size(210, 20);
            txtTitle.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(325, 22);
            label3.Name = "label3";
            label3.Size = new Size(67, 13);
            label3.TabIndex = 2;
            resources.ApplyResources(label3, "label3");
            // 
            // textNumber
            // 
            textNumber.ImeMode = ImeMode.On;
            textNumber.Location = new Point(395, 19);
            textNumber.MaxLength = 50;
            textNumber.Name = "textNumber";
            textNumber.Size = new Size(197, 20);
            textNumber.TabIndex = 3;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(20, 55);
            label4.Name = "label4";
            label4.Size = new Size(43, 13);
            label4.TabIndex = 4;
            resources.ApplyResources(label4, "label4");
            // 
            // textName
            // 
            textName.ImeMode = ImeMode.On;
            textName.Location = new Point(95, 52);
            textName.MaxLength = 50;
            textName.Name = "textName";
            textName.Size = new Size(210, 20);
            textName.TabIndex = 5;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(325, 55);
            label5.Name = "label5";
            label5.Size = new Size(55, 13);
            label5.TabIndex = 6;
            resources.ApplyResources(label5, "label5");
            // 
            // textLocation
            // 
            textLocation.ImeMode = ImeMode.On;
            textLocation.Location = new Point(395, 52);
            textLocation.MaxLength = 50;
            textLocation.Name = "textLocation";
            textLocation.Size = new Size(197, 20);
            textLocation.TabIndex = 7;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(20, 88);
            label6.Name = "label6";
            label6.Size = new Size(43, 13);
            label6.TabIndex = 8;
            resources.ApplyResources(label6, "label6");
            // 
            // textAddress
            // 
            textAddress.ImeMode = ImeMode.On;
            textAddress.Location = new Point(95, 85);
            textAddress.MaxLength = 250;
            textAddress.Name = "textAddress";
            textAddress.Size = new Size(497, 20);
            textAddress.TabIndex = 9;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(20, 121);
            label11.Name = "label11";
            label11.Size = new Size(35, 13);
            label11.TabIndex = 10;
            label11.Text = "QQ:";
            // 
            // textQQ
            // 
            textQQ.ImeMode = ImeMode.On;
            textQQ.Location = new Point(95, 118);
            textQQ.MaxLength = 16;
            textQQ.Name = "textQQ";
            textQQ.Size = new Size(210, 20);
            textQQ.TabIndex = 11;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(325, 121);
            label10.Name = "label10";
            label10.Size = new Size(43, 13);
            label10.TabIndex = 12;
            label10.Text = "MSN:";
            // 
            // textMSN
            // 
            textMSN.ImeMode = ImeMode.On;
            textMSN.Location = new Point(395, 118);
            textMSN.MaxLength = 50;
            textMSN.Name = "textMSN";
            textMSN.Size = new Size(197, 20);
            textMSN.TabIndex = 13;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(20, 154);
            label9.Name = "label9";
            label9.Size = new Size(49, 13);
            label9.TabIndex = 14;
            label9.Text = "Skype:";
            // 
            // textSkype
            // 
            textSkype.ImeMode = ImeMode.On;
            textSkype.Location = new Point(95, 151);
            textSkype.MaxLength = 25;
            textSkype.Name = "textSkype";
            textSkype.Size = new Size(210, 20);
            textSkype.TabIndex = 15;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(325, 154);
            label8.Name = "label8";
            label8.Size = new Size(67, 13);
            label8.TabIndex = 16;
            resources.ApplyResources(label8, "label8");
            // 
            // textEmail
            // 
            textEmail.ImeMode = ImeMode.On;
            textEmail.Location = new Point(395, 151);
            textEmail.MaxLength = 128;
            textEmail.Name = "textEmail";
            textEmail.Size = new Size(197, 20);
            textEmail.TabIndex = 17;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(20, 187);
            label7.Name = "label7";
            label7.Size = new Size(43, 13);
            label7.TabIndex = 18;
            resources.ApplyResources(label7, "label7");
            // 
            // textPhone
            // 
            textPhone.ImeMode = ImeMode.On;
            textPhone.Location = new Point(95, 184);
            textPhone.MaxLength = 50;
            textPhone.Name = "textPhone";
            textPhone.Size = new Size(210, 20);
            textPhone.TabIndex = 19;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new Point(325, 187);
            label12.Name = "label12";
            label12.Size = new Size(43, 13);
            label12.TabIndex = 20;
            resources.ApplyResources(label12, "label12");
            // 
            // textCareer
            // 
            textCareer.ImeMode = ImeMode.On;
            textCareer.Location = new Point(395, 184);
            textCareer.MaxLength = 128;
            textCareer.Name = "textCareer";
            textCareer.Size = new Size(197, 20);
            textCareer.TabIndex = 21;
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new Point(20, 220);
            label14.Name = "label14";
            label14.Size = new Size(58, 13);
            label14.TabIndex = 22;
            resources.ApplyResources(label14, "label14");
            // 
            // textUC
            // 
            textUC.ImeMode = ImeMode.On;
            textUC.Location = new Point(95, 217);
            textUC.MaxLength = 64;
            textUC.Name = "textUC";
            textUC.Size = new Size(210, 20);
            textUC.TabIndex = 23;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new Point(325, 220);
            label13.Name = "label13";
            label13.Size = new Size(67, 13);
            label13.TabIndex = 24;
            resources.ApplyResources(label13, "label13");
            // 
            // dateTimePicker1
            // 
            dateTimePicker1.Location = new Point(395, 217);
            dateTimePicker1.Name = "dateTimePicker1";
            dateTimePicker1.Size = new Size(197, 20);
            dateTimePicker1.TabIndex = 25;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(20, 257);
            label2.Name = "label2";
            label2.Size = new Size(43, 13);
            label2.TabIndex = 26;
            resources.ApplyResources(label2, "label2");
            // 
            // txtDes
            // 
            txtDes.ImeMode = ImeMode.On;
            txtDes.Location = new Point(95, 254);
            txtDes.Multiline = true;
            txtDes.Name = "txtDes";
            txtDes.ScrollBars = ScrollBars.Both;
            txtDes.Size = new Size(497, 92);
            txtDes.TabIndex = 27;
            // 
            // butOk
            // 
            butOk.Location = new Point(395, 360);
            butOk.Name = "butOk";
            butOk.Size = new Size(95, 27);
            butOk.TabIndex = 28;
            butOk.UseVisualStyleBackColor = true;
            resources.ApplyResources(butOk, "butOk");
            butOk.Click += butOk_Click;
            // 
            // butCancel
            // 
            butCancel.Location = new Point(497, 360);
            butCancel.Name = "butCancel";
            butCancel.Size = new Size(95, 27);
            butCancel.TabIndex = 29;
            butCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(butCancel, "butCancel");
            butCancel.Click += butCancel_Click;
            // 
            // FormChartNodeDetail
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(620, 405);
            Controls.Add(label1);
            Controls.Add(txtTitle);
            Controls.Add(label3);
            Controls.Add(textNumber);
            Controls.Add(label4);
            Controls.Add(textName);
            Controls.Add(label5);
            Controls.Add(textLocation);
            Controls.Add(label6);
            Controls.Add(textAddress);
            Controls.Add(label11);
            Controls.Add(textQQ);
            Controls.Add(label10);
            Controls.Add(textMSN);
            Controls.Add(label9);
            Controls.Add(textSkype);
            Controls.Add(label8);
            Controls.Add(textEmail);
            Controls.Add(label7);
            Controls.Add(textPhone);
            Controls.Add(label12);
            Controls.Add(textCareer);
            Controls.Add(label14);
            Controls.Add(textUC);
            Controls.Add(label13);
            Controls.Add(dateTimePicker1);
            Controls.Add(label2);
            Controls.Add(txtDes);
            Controls.Add(butOk);
            Controls.Add(butCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormChartNodeDetail";
            StartPosition = FormStartPosition.CenterParent;
            resources.ApplyResources(this, "$this");
            Load += FormChartNodeDetail_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
