/*
 * Loads every row of the T_WebTag table, sorted by TagNo, into an editable grid, and writes the
 * grid's changes back to the database when OK is clicked. Load binds the grid to m_set and records
 * each loaded TagId in m_keys. OK then walks the table's rows, inserts rows that have no id,
 * updates the rest, and deletes tags whose ids were not seen. Both handlers share m_set and
 * m_keys, so Load must run before OK. After a save the form stays open and shows a message.
 */
using BraroVan.Common;
using BraroVan.Document.Editor.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    public class FormWebTag : Form
    {
        /// <summary>
        /// Deleted grid rows stay in this table in the Deleted state, because AcceptChanges is not
        /// called. Their keys leave m_keys once deleted, so later saves skip them.
        /// </summary>
        private DataSet m_set;
        private IContainer components;
        private DataGridView dataGridView1;
        private Button butOK;
        private Button butCancel;
        /// <summary>
        /// Maps each TagId loaded from the database or inserted by saving. Each save first marks
        /// all ids true, then marks the ids still present as false.
        /// </summary>
        private Dictionary<int, bool> m_keys = new Dictionary<int, bool>();

        public FormWebTag()
        {
            InitializeComponent();
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FormWebTag_Load(object sender, EventArgs e)
        {
            m_set = BusinessClass.Instance.TableWebTag.GetDataSet("select * from T_WebTag order by TagNo");
            this.dataGridView1.DataSource = m_set;
            this.dataGridView1.DataMember = m_set.Tables[0].TableName;
            this.dataGridView1.AllowUserToAddRows = true;
            this.dataGridView1.AllowUserToDeleteRows = true;
            this.dataGridView1.AllowUserToOrderColumns = true;
            this.dataGridView1.AllowUserToResizeRows = true;
            // The key column stays in the table for reading and writing but is hidden from the
            // user.
            this.dataGridView1.Columns["TagId"].Visible = false;
            this.dataGridView1.Columns["TagNo"].HeaderText = Strings.Column_TagNo;
            this.dataGridView1.Columns["TagNo"].Width = 70;
            this.dataGridView1.Columns["TagName"].HeaderText = Strings.Column_TagName;
            this.dataGridView1.Columns["TagName"].Width = 150;
            this.dataGridView1.Columns["TagDes"].HeaderText = Strings.Column_TagDes;
            this.dataGridView1.Columns["TagDes"].Width = 280;
            this.dataGridView1.ImeMode = ImeMode.On;
            foreach (DataRow row in m_set.Tables[0].Rows)
            {
                // Add throws on a duplicate TagId, so this relies on Load running once per form
                // instance.
                m_keys.Add((int)row["TagId"], true);
            }
        }

        private void butOK_Click(object sender, EventArgs e)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            int id = 0;
            // Iterating over a copy is needed because assigning a value while enumerating the live
            // Keys collection would invalidate the enumerator.
            foreach (int key in new List<int>(m_keys.Keys))
            {
                m_keys[key] = true;
            }
            foreach (DataRow row in m_set.Tables[0].Rows)
            {
                // Reading a deleted row's fields throws, and its key stays true, so it is deleted
                // below.
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                // A row added in the grid has no TagId yet, so it maps to 0 and is inserted.
                id = row["TagId"] == System.DBNull.Value ? 0 : (int)row["TagId"];
                args["TagNo"] = row["TagNo"].ToString();
                args["TagName"] = row["TagName"].ToString();
                args["TagDes"] = row["TagDes"].ToString();
                if (id == 0)
                {
                    id = BusinessClass.Instance.TableWebTag.Insert(args, true);
                    // Writing the new id back makes a second OK click update this row, not insert
                    // it again.
                    row["TagId"] = id;
                    // Tracking the new id means a later save that no longer finds this row will
                    // delete it from the database.
                    m_keys[id] = false;
                }
                else
                {
                    args["TagId"] = id;
                    // An id that is not in m_keys is updated but not added, so it is never a
                    // candidate for deletion.
                    if (m_keys.ContainsKey(id))
                    {
                        m_keys[id] = false;
                    }
                    BusinessClass.Instance.TableWebTag.Update(args);
                }
                // Clearing stops an update's TagId from carrying into the next row's insert.
                args.Clear();
                id = -1;
            }
            // Keys still true were loaded or inserted earlier but not found among the grid's
            // remaining rows at save, so those tags are removed from the database.
            foreach (KeyValuePair<int, bool> pair in new List<KeyValuePair<int, bool>>(m_keys))
            {
                if (pair.Value)
                {
                    BusinessClass.Instance.TableWebTag.Delete("TagId=" + pair.Key.ToString());
                    m_keys.Remove(pair.Key);
                }
            }
            MessageBox.Show(Strings.SaveSuccess_Continue_Message, Strings.SaveSuccess_Title);
        }

        /// <summary>
        /// Standard designer disposal of the component container, followed by the base form's
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid, the OK and Cancel buttons, and a fixed dialog frame. ApplyResources
        /// fills in each button's and the form's localized properties.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormWebTag));
            this.dataGridView1 = new DataGridView();
            this.butOK = new Button();
            this.butCancel = new Button();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            this.SuspendLayout();
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(12, 23);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new Size(605, 264);
            this.dataGridView1.TabIndex = 0;
            this.butOK.Location = new Point(112, 305);
            this.butOK.Name = "butOK";
            this.butOK.Size = new Size(75, 23);
            this.butOK.TabIndex = 1;
            resources.ApplyResources(this.butOK, "butOK");
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new EventHandler(this.butOK_Click);
            this.butCancel.Location = new Point(451, 305);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new Size(75, 23);
            this.butCancel.TabIndex = 2;
            resources.ApplyResources(this.butCancel, "butCancel");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new EventHandler(this.butCancel_Click);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(632, 350);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.dataGridView1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FormWebTag";
            resources.ApplyResources(this, "$this");
            this.Load += new EventHandler(this.FormWebTag_Load);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
