using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Common;
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Adds or edits one typed T_Folder row (name and description); subclasses set the folder type
    /// and the texts.
    /// </summary>
    public class FormAddEditChart : Form, IFormEditor
    {
        private TreeNode _node;
        /// <summary>
        /// -1 means the row is not saved yet. Any Id above 0 makes OK update the row instead of
        /// inserting one.
        /// </summary>
        private int _id = -1;
        private readonly Label _lblTitle = new Label { AutoSize = true, Location = new Point(16, 18) };
        private readonly TextBox _txtTitle = new TextBox();
        private readonly TextBox _txtDesc = new TextBox { Multiline = true };

        public int ProjectId { get; set; }
        public int ParentId { get; set; }
        public bool Succeed { get; set; }
        public string FolderType { get; set; } = "chart";
        public string DeleteMessage { get; set; } = Strings.Delete_Branch_Format;
        public string AddMessage { get; set; } = Strings.Add_Branch_Title;
        public string UpdateMessage { get; set; } = Strings.Update_Branch_Title;
        public string TitleCaption { get => _lblTitle.Text; set => _lblTitle.Text = value; }

        public FormAddEditChart()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 200);
            _txtTitle.SetBounds(16, 38, 348, 23);
            var lblDesc = new Label { Text = Strings.Column_Description, AutoSize = true, Location = new Point(16, 70) };
            _txtDesc.SetBounds(16, 90, 348, 60);
            var btnOk = new Button { Text = Strings.Button_OK };
            btnOk.SetBounds(196, 162, 80, 28);
            btnOk.Click += Ok_Click;
            var btnCancel = new Button { Text = Strings.Button_Cancel, DialogResult = DialogResult.Cancel };
            btnCancel.SetBounds(284, 162, 80, 28);
            btnCancel.Click += (s, e) => { Succeed = false; Close(); };
            Controls.AddRange(new Control[] { _lblTitle, _txtTitle, lblDesc, _txtDesc, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public bool DeleteFromDiskConfirm(TreeNode node) { return true; }

        /// <summary>
        /// DeleteMessage is a format pattern that receives the node text as {0}. No is the default
        /// button, so pressing Enter does not confirm.
        /// </summary>
        public bool DeleteConfirm(TreeNode node)
        {
            return MessageBox.Show(string.Format(DeleteMessage, node.Text), Strings.Confirm_Title,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        public void DeleteNode(TreeNode node) { }

        public TreeNode CurrentNode
        {
            get
            {
                // With no node set, a new node with id 0 is built from the boxes. Every read then
                // copies the box contents into the tag and node text again, and applies the saved
                // id once there is one.
                if (_node == null)
                {
                    _node = new TreeNode();
                    _node.Tag = new DocNodeData(0, _txtTitle.Text, 0, "folder", FolderType, _txtTitle.Text, _txtDesc.Text) { ModifiedDate = DateTime.Now };
                }
                // A node whose Tag is not DocNodeData yields null.
                if (!(_node.Tag is DocNodeData tag)) return null;
                tag.FileName = _txtTitle.Text;
                tag.Description = _txtDesc.Text;
                if (_id > 0) tag.Id = _id;
                _node.Text = _txtTitle.Text;
                _node.ToolTipText = _txtDesc.Text;
                return _node;
            }
            set
            {
                // Null, or a node without DocNodeData, puts the form in add mode: AddMessage
                // caption, empty boxes and _id -1.
                _node = value;
                var tag = _node?.Tag as DocNodeData;
                Text = tag == null ? AddMessage : UpdateMessage;
                _txtTitle.Text = tag?.FileName ?? "";
                _txtDesc.Text = tag?.Description ?? "";
                _id = tag?.Id ?? -1;
            }
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name is rejected and the dialog stays open.
            if (string.IsNullOrWhiteSpace(_txtTitle.Text))
            {
                MessageBox.Show(Strings.Insert_BranchEmpty_Message, Strings.Warning_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            var dict = new Dictionary<string, object>
            {
                { "FolderName", _txtTitle.Text },
                { "FolderDate", DateTime.Now },
                { "FolderDesc", _txtDesc.Text },
            };
            // An update writes only the name, date and description. Type, project and parent are
            // written only on insert.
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
                _id = BusinessClass.Instance.TableFolder.Insert(dict, true);
            }
            // Succeed is true only when an id above 0 came back from the update path or the
            // insert.
            Succeed = _id > 0;
            // Reading CurrentNode here refreshes the node with the saved id before its date is
            // set.
            if (Succeed) ((DocNodeData)CurrentNode.Tag).ModifiedDate = DateTime.Now;
            Close();
        }
    }
}
