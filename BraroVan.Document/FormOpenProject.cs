/*
 * Lists the projects stored in T_Project and switches the editor to the one the user picks.
 * FormOpenProject_Load binds the project table to the drop-down, so every item is a DataRowView
 * that the other handlers read. Picking an item shows its description and counts its folders; only
 * a project with no folders enables Delete, and its id travels to butDelete_Click through
 * butDelete.Tag. OK rewrites ProjectStatus for the old and new project, sets
 * Editor.DocNodeData.ProjectId, and leaves the chosen id in m_id for the caller to read through
 * NewId after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BraroVan.Document
{
    /// <summary>
    /// Dialog for choosing a saved project to open; NewId holds the chosen ProjectId, or -1 when no
    /// project was selected.
    /// </summary>
    public class FormOpenProject : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button butOk;
        private Button butCancel;
        private Label label3;
        private ComboBox comboBox1;
        private Label label1;
        private Label label2;
        private TextBox textBox1;
        private Button butDelete;

        /// <summary>
        /// Starts at -1 and only butOk_Click changes it, so closing with Cancel leaves whatever
        /// that handler last wrote.
        /// </summary>
        private Int32 m_id = -1;

        /// <summary>
        /// 建構子
        /// </summary>
        public FormOpenProject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 新的專案id
        /// </summary>
        public Int32 NewId
        { get { return this.m_id; } }

        private void butOk_Click(object sender, EventArgs e)
        {
            // The items are DataRowViews because the combo is bound to a DataTable; the as cast
            // gives null when nothing is selected.
            System.Data.DataRowView drv = comboBox1.SelectedItem as System.Data.DataRowView;
            // Reset first so NewId reads -1 if the user presses OK with nothing selected.
            m_id = -1; // 預設為尚未選取目標
            if (drv == null) { return; }
            try
            {
                // The unboxing cast needs the ProjectId column to hold Int32 values; any other
                // type throws here, and the catch reports it.
                m_id = (Int32)drv["ProjectId"];
                Common.BusinessClass business = Common.BusinessClass.Instance;
                // The open project is marked saved before the chosen row is marked current.
                // Editor.DocNodeData.ProjectId changes only after both writes, so the first
                // update still targets the previously open project.
                business.TableProject.Update("UPDATE T_Project SET ProjectStatus='saved' WHERE ProjectId=" + Editor.DocNodeData.ProjectId.ToString());
                business.TableProject.Update("UPDATE T_Project SET ProjectStatus='current' WHERE ProjectId=" + m_id.ToString());
                Editor.DocNodeData.ProjectId = m_id;
                // The dialog closes only when the switch succeeds; on any exception the catch
                // keeps it open.
                this.Close();
            }
            catch (Exception ex)
            {
                // 保持當前狀態
                m_id = -1;
                // The exception text is shown under this dialog's own caption.
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 載入表單資料
        /// </summary>
        private void FormOpenProject_Load(object sender, EventArgs e)
        {
            Common.BusinessClass business = Common.BusinessClass.Instance;
            System.Data.DataTable dt = business.TableProject.GetDataTable("select * from T_Project");
            // Binding a DataTable makes each item a DataRowView, which butOk_Click and the
            // selection handler both depend on.
            comboBox1.DataSource = dt;
            comboBox1.DisplayMember = "ProjectName";
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            System.Data.DataRowView drv = comboBox1.SelectedItem as System.Data.DataRowView;
            if (drv != null)
            {
                // A DBNull description turns into an empty string through ToString, so the box is
                // cleared instead of throwing.
                textBox1.Text = drv["Description"].ToString();
                Common.BusinessClass business = Common.BusinessClass.Instance;
                // The cast requires the scalar to come back as Int64; any other boxed type throws
                // here.
                Int64 count = (Int64)business.TableFolder.GetScalar("select count(FolderId) from T_Folder where ProjectId=" + drv["ProjectID"].ToString());
                if (count > 0)
                {
                    // A project that still has folders cannot be deleted.
                    butDelete.Enabled = false;                    
                }
                else
                {
                    // When folders exist, Tag keeps an earlier project's id, but the button is
                    // then disabled and its click cannot run.
                    butDelete.Enabled = true;
                    // Tag carries the project id to butDelete_Click and is written only when
                    // deletion is allowed.
                    butDelete.Tag = drv["ProjectId"];
                }
            }
        }

        /// <summary>
        /// Tag is turned into text and parsed, so the check works whatever boxed integer type the
        /// ProjectId column holds.
        /// </summary>
        private void butDelete_Click(object sender, EventArgs e)
        {
            // The project that is currently open is refused, even when it has no folders.
            if (Editor.DocNodeData.ProjectId == int.Parse(butDelete.Tag.ToString()))
            {
                MessageBox.Show(Properties.Strings.OpenProject_CannotDeleteCurrent_Message,
                                    Properties.Strings.Sync_TooManyFiles_Title,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
            }
            else // 不需要刪除專案底下目錄，因為沒有目錄才會讓你刪除專案。
            {
                if (MessageBox.Show(Properties.Strings.OpenProject_DeleteConfirm_Message,
                                        Properties.Strings.Confirm_Title,
                                        MessageBoxButtons.YesNo, //有兩個按鈕
                                        MessageBoxIcon.Question //問號的圖示
                                        ) == DialogResult.Yes)
                {
                    Common.BusinessClass business = Common.BusinessClass.Instance;
                    // The id is passed inside a filter condition; no folder rows are removed,
                    // because deletion is only enabled when the count is zero.
                    business.TableProject.Delete("projectid=" + butDelete.Tag.ToString());
                    // Reload and rebind so the deleted project drops out of the list.
                    System.Data.DataTable dt = business.TableProject.GetDataTable("select * from T_Project");
                    comboBox1.DataSource = dt;
                    comboBox1.DisplayMember = "ProjectName";
                }
            }
        }

        /// <summary>
        /// Releases the designer's component container before the base form frees the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ApplyResources runs after the fixed values are set, so any property found in the form's
        /// resources, such as a caption, replaces the value assigned just above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOpenProject));
            this.butOk = new Button();
            this.butCancel = new Button();
            this.label3 = new Label();
            this.comboBox1 = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBox1 = new TextBox();
            this.butDelete = new Button();
            this.SuspendLayout();
            // 
            // butOk
            // 
            this.butOk.Location = new Point(121, 213);
            this.butOk.Name = "butOk";
            this.butOk.Size = new Size(75, 23);
            this.butOk.TabIndex = 4;
            resources.ApplyResources(this.butOk, "butOk");
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new EventHandler(this.butOk_Click);
            // 
            // butCancel
            // 
            this.butCancel.Location = new Point(315, 216);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new Size(75, 23);
            this.butCancel.TabIndex = 5;
            resources.ApplyResources(this.butCancel, "butCancel");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new EventHandler(this.butCancel_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = Color.Navy;
            this.label3.Location = new Point(118, 25);
            this.label3.Name = "label3";
            this.label3.Size = new Size(152, 16);
            this.label3.TabIndex = 6;
            resources.ApplyResources(this.label3, "label3");
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new Point(121, 64);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(269, 21);
            this.comboBox1.TabIndex = 7;
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(56, 67);
            this.label1.Name = "label1";
            this.label1.Size = new Size(55, 13);
            this.label1.TabIndex = 8;
            resources.ApplyResources(this.label1, "label1");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(56, 100);
            this.label2.Name = "label2";
            this.label2.Size = new Size(55, 13);
            this.label2.TabIndex = 9;
            resources.ApplyResources(this.label2, "label2");
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(121, 98);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(269, 95);
            this.textBox1.TabIndex = 10;
            // 
            // butDelete
            // 
            this.butDelete.Location = new Point(218, 213);
            this.butDelete.Name = "butDelete";
            this.butDelete.Size = new Size(75, 25);
            this.butDelete.TabIndex = 11;
            resources.ApplyResources(this.butDelete, "butDelete");
            this.butDelete.UseVisualStyleBackColor = true;
            this.butDelete.Click += new EventHandler(this.butDelete_Click);
            // 
            // FormOpenProject
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(438, 262);
            this.Controls.Add(this.butDelete);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOpenProject";
            resources.ApplyResources(this, "$this");
            this.Load += new EventHandler(this.FormOpenProject_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
