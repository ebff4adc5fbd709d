/*
 * A dialog for creating or editing a website folder node, with one name box and one description
 * box. The caller sets CurrentNode beforehand: null means create, while an existing node fills the
 * boxes and its stored id. For a new folder the caller also sets ProjectId and ParentId. On OK the
 * folder row is written through TableFolder, updating when an id is known and inserting otherwise.
 * CurrentNode is then read to build or refresh the tree node. Succeed tells the caller whether the
 * save completed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common;

namespace BraroVan.Document.Editor
{
    // Name-and-description create/edit dialog for a website folder node.
    internal sealed class FormAddEditAirWeb : Form, IFormEditor
    {
        /// <summary>
        /// A null value means create mode, and the CurrentNode getter then builds a fresh node on
        /// first read.
        /// </summary>
        private TreeNode _node;
        private DocNodeData _tag;

        public int ProjectId { get; set; }
        public int ParentId { get; set; }
        public bool Succeed { get; set; }

        private readonly TextBox _txtTitle = new TextBox();
        private readonly TextBox _txtDesc = new TextBox();
        /// <summary>
        /// -1 means no stored row yet. Any positive value makes OK update that row instead of
        /// inserting a new one.
        /// </summary>
        private int _id = -1;

        /// <summary>
        /// Used as the type of a newly built tag and sent only on insert, so editing never changes
        /// it.
        /// </summary>
        public string FolderType { get; set; } = "airweb";

        public FormAddEditAirWeb()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 168);
            Text = L("New GarriRex AirWeb website", "新建智汇网芒网站");

            var lblName = new Label { Text = L("Website name", "网站名称"), AutoSize = true, Location = new Point(16, 18) };
            _txtTitle.SetBounds(16, 38, 348, 23);

            var lblDesc = new Label { Text = L("Description (optional)", "描述（可选）"), AutoSize = true, Location = new Point(16, 70) };
            _txtDesc.SetBounds(16, 90, 348, 23);

            // DialogResult.None keeps the dialog open after the click. Ok_Click closes it only
            // once the save succeeds, so a blank name or a failed save leaves the user's input in
            // place.
            var btnOk = new Button { Text = L("OK", "确定"), DialogResult = DialogResult.None };
            btnOk.SetBounds(196, 128, 80, 28);
            btnOk.Click += new EventHandler(Ok_Click);
            var btnCancel = new Button { Text = L("Cancel", "取消") };
            btnCancel.SetBounds(284, 128, 80, 28);
            btnCancel.Click += (s, e) => { Succeed = false; Close(); };

            Controls.AddRange(new Control[] { lblName, _txtTitle, lblDesc, _txtDesc, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        // ---- IFormEditor --------------------------------------------------

        public bool DeleteFromDiskConfirm(TreeNode node) { return true; }

        /// <summary>
        /// Button2 is the default, so pressing Enter answers No.
        /// </summary>
        public bool DeleteConfirm(TreeNode node)
        {
            string msg = string.Format(
                L("Delete the GarriRex AirWeb website \"{0}\"? (The website on the server is not affected.)",
                  "确定要删除智汇网芒网站“{0}”吗？（服务器上的网站不受影响。）"), node.Text);
            return MessageBox.Show(msg, L("Please confirm", "请确认"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        public void DeleteNode(TreeNode node) { }

        public TreeNode CurrentNode
        {
            get
            {
                if (_node == null)
                {
                    _node = new TreeNode();
                    _tag = new DocNodeData(0, _txtTitle.Text, 0, "folder", FolderType,
                        _txtTitle.Text, _txtDesc.Text);
                    _tag.ModifiedDate = System.DateTime.Now;
                    _node.Tag = _tag;
                }
                else
                {
                    // In edit mode the existing tag is updated in place. A node whose Tag is not
                    // DocNodeData yields null.
                    _tag = _node.Tag as DocNodeData;
                    if (_tag == null) return null;
                    _tag.FileName = _txtTitle.Text;
                    _tag.Description = _txtDesc.Text;
                }
                // Every read of the getter reapplies the current text boxes to the node, so
                // reading it also modifies it.
                if (_id > 0) _tag.Id = _id;
                _node.Text = _txtTitle.Text;
                _node.ToolTipText = _txtDesc.Text;
                return _node;
            }
            set
            {
                // Setting null resets the title, fields and _id, so the next OK inserts a new row.
                _node = value;
                if (_node == null)
                {
                    Text = L("New GarriRex AirWeb website", "新建智汇网芒网站");
                    _txtTitle.Text = "";
                    _txtDesc.Text = "";
                    _id = -1;
                    return;
                }
                Text = L("Edit GarriRex AirWeb website", "编辑智汇网芒网站");
                _tag = _node.Tag as DocNodeData;
                if (_tag == null) return;
                _txtTitle.Text = _tag.FileName;
                _id = _tag.Id;
                _txtDesc.Text = _tag.Description;
            }
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // A whitespace-only name is rejected and the dialog stays open.
            if (string.IsNullOrWhiteSpace(_txtTitle.Text))
            {
                MessageBox.Show(L("Please enter a website name.", "请输入网站名称。"),
                    L("Warning", "提示"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                var dict = new Dictionary<string, object>();
                dict.Add("FolderName", _txtTitle.Text);
                dict.Add("FolderDate", DateTime.Now);
                dict.Add("FolderDesc", _txtDesc.Text);
                // An update sends only name, date, description and id. Type, project and parent
                // are written once, at insert.
                if (_id > 0)
                {
                    dict.Add("FolderId", _id);
                    BusinessClass.Instance.TableFolder.Update(dict);
                }
                else
                {
                    dict.Add("FolderType", FolderType);
                    dict.Add("ProjectId", ProjectId);
                    dict.Add("ParentFolder", ParentId);
                    // The returned id is kept, so a second OK in the same dialog updates rather
                    // than inserting twice.
                    _id = BusinessClass.Instance.TableFolder.Insert(dict, true);
                }
                ((DocNodeData)CurrentNode.Tag).ModifiedDate = DateTime.Now;
                Succeed = true;
                Close();
            }
            catch
            {
                // Any exception from storage or node building leaves the dialog open with no
                // message shown.
                Succeed = false;
            }
        }

        private static string L(string en, string zh)
        {
            // Any Chinese UI culture, such as zh-CN or zh-TW, gets the Chinese text; every other
            // culture gets English.
            return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? zh : en;
        }
    }
}
