/*
 * Shows a dialog for naming and describing a folder, then writes the entry through
 * BusinessClass.Instance.TableFolder. If NewId holds an ID above zero, the OK handler updates that
 * folder. Otherwise it inserts a new folder using FolderType, ParentId, FolderOrder and
 * DocNodeData.ProjectId, and stores the returned ID in NewId. The caller sets these properties and
 * the label texts before showing the form, then reads Succeed and NewId after it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;

namespace BraroVan.Document
{
    public class FormNewOpenFolder : Form
    {
        /// <summary>
        /// -1 means no folder yet; the OK handler treats any value of 0 or less as a new folder.
        /// </summary>
        private int m_id = -1;
        /// <summary>
        /// If left null or empty, it falls back to "db" when the folder is inserted.
        /// </summary>
        private string m_type;

        /// <summary>
        /// </summary>
        public FormNewOpenFolder()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
        }

        public int NewId
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public int ParentId { get; set; }

        public int FolderOrder { get; set; }

        public string FolderType
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        public string Title
        {
            get
            {
                return label3.Text;
            }
            set
            {
                label3.Text = value;
            }
        }

        public string DescriptionTitle
        {
            get
            {
                return label2.Text;
            }
            set
            {
                label2.Text = value;
            }
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // An empty name blocks saving and keeps the dialog open.
            if (string.IsNullOrEmpty(txtTitle.Text))
            {
                MessageBox.Show(Strings.EmptyFolderName_Message, Strings.Sync_SelectFile_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Dictionary<string, object> m_data = new Dictionary<string, object>();

            try
            {
                m_data.Add("FolderName", txtTitle.Text);
                // Stamped with the local time on both insert and update.
                m_data.Add("FolderDate", DateTime.Now);
                m_data.Add("FolderDesc", txtDes.Text);

                // An update sends only name, date, description and ID, so type, parent, order and
                // project keep their stored values.
                if (m_id > 0)//编辑
                {
                    m_data.Add("FolderId", m_id);
                    BusinessClass.Instance.TableFolder.Update(m_data);
                }
                else
                {
                    m_data.Add("FolderType", string.IsNullOrEmpty(m_type) ? "db" : m_type);
                    m_data.Add("ProjectId", DocNodeData.ProjectId);
                    m_data.Add("ParentFolder", ParentId);
                    m_data.Add("FolderOrder", FolderOrder);
                    // The returned ID replaces m_id, so NewId reports the new folder after a
                    // successful insert.
                    m_id=BusinessClass.Instance.TableFolder.Insert(m_data, true);
                }

                Succeed = true;
                Close();

            }
            catch (Exception ee)
            {
                // The dialog stays open and shows the exception text, so the user can correct the
                // input and try again.
                Succeed = false;
                MessageBox.Show(ee.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public bool Succeed { get; set; }

        public string DefaultTitle
        {
            get
            {
                return txtTitle.Text;
            }
            set
            {
                txtTitle.Text = value;
            }
        }

        public string DefaultDescription
        {
            get
            {
                return txtDes.Text;
            }
            set
            {
                txtDes.Text = value;
            }
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            // Cancel writes nothing; it only reports Succeed as false.
            Succeed = false;
            Close();
        }

        private IContainer components;

        private Label label1;

        private TextBox txtTitle;

        private TextBox txtDes;

        private Label label2;

        private Button butOk;

        private Button butCancel;

        private Label label3;

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Label and button texts and the window title come from the form's resources through
        /// ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormNewOpenFolder));
            label1 = new Label();
            txtTitle = new TextBox();
            txtDes = new TextBox();
            label2 = new Label();
            butOk = new Button();
            butCancel = new Button();
            label3 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(30, 70);
            label1.Name = "label1";
            label1.Size = new Size(79, 13);
            label1.TabIndex = 0;
            resources.ApplyResources(label1, "label1");
            // 
            // txtTitle
            // 
            txtTitle.ImeMode = ImeMode.On;
            txtTitle.Location = new Point(103, 70);
            txtTitle.Name = "txtTitle";
            txtTitle.Size = new Size(258, 20);
            txtTitle.TabIndex = 1;
            // 
            // txtDes
            // 
            txtDes.ImeMode = ImeMode.On;
            txtDes.Location = new Point(103, 106);
            txtDes.Multiline = true;
            txtDes.Name = "txtDes";
            txtDes.Size = new Size(258, 65);
            txtDes.TabIndex = 3;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(30, 106);
            label2.Name = "label2";
            label2.Size = new Size(67, 13);
            label2.TabIndex = 2;
            resources.ApplyResources(label2, "label2");
            // 
            // butOk
            // 
            butOk.Location = new Point(103, 200);
            butOk.Name = "butOk";
            butOk.Size = new Size(75, 23);
            butOk.TabIndex = 4;
            resources.ApplyResources(butOk, "butOk");
            butOk.UseVisualStyleBackColor = true;
            butOk.Click += new EventHandler(butOk_Click);
            // 
            // butCancel
            // 
            butCancel.Location = new Point(286, 200);
            butCancel.Name = "butCancel";
            butCancel.Size = new Size(75, 23);
            butCancel.TabIndex = 5;
            resources.ApplyResources(butCancel, "butCancel");
            butCancel.UseVisualStyleBackColor = true;
            butCancel.Click += new EventHandler(butCancel_Click);
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label3.ForeColor = Color.Navy;
            label3.Location = new Point(133, 25);
            label3.Name = "label3";
            label3.Size = new Size(136, 16);
            label3.TabIndex = 6;
            resources.ApplyResources(label3, "label3");
            // 
            // FormNewOpenFolder
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(404, 253);
            Controls.Add(label3);
            Controls.Add(butCancel);
            Controls.Add(butOk);
            Controls.Add(txtDes);
            Controls.Add(label2);
            Controls.Add(txtTitle);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormNewOpenFolder";
            resources.ApplyResources(this, "$this");
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
