/*
 * Declares the contracts between the host and plugin editors, plus the metadata classes that
 * describe and load them. AssemblyInfo loads a plugin DLL and creates an instance for each
 * ClassInfo in ControlList, storing each one as an IEditorInterface actor or as a form or control.
 * EditorControlClass groups the viewers and editors for one document type, each linked to a
 * ClassInfo through TheClass. It builds the file dialog filter, picks icons by extension, adds and
 * removes context-menu items, and forwards menu clicks. Its AttachSaveEvents hands its save
 * delegates to every loaded actor.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    /// <summary>
    /// Used both for saving content and, through OnContextMenuClicked, for menu clicks; in the menu
    /// case the sender is a ViewerInfo or EditorInfo and the string is its dictionary key.
    /// </summary>
    public delegate void SaveTextToFile(object m_sender, string m_content);

    /// <summary>
    /// 窗体需实现这个接口
    /// </summary>
    public interface IForm
    {
        void AddFilesToTreeView(TreeNode m_node, string m_path, int m_order, string m_filter);
    }

    /// <summary>
    /// 窗体需实现这个接口:编号和调用
    /// </summary>
    public interface IFormEditor
    {
        int ProjectId { get; set; }
        int ParentId { get; set; }
        bool DeleteConfirm(TreeNode node);
        bool DeleteFromDiskConfirm(TreeNode node);
        TreeNode CurrentNode { get; set; }
        void DeleteNode(TreeNode node);
        bool Succeed { get; set; }
    }

    /// <summary>
    /// 窗体需实现这个接口
    /// </summary>
    public interface IEditorInterface
    {
        FileDocNodeData TreeNodeFileInfo { get; set; }
        bool HasChanged { get; set; }
        void Create();
        void Close();
        void Display();
        void Play();
        void Stop();
        EditorControlClass EditorInfo { get; set; }

        SaveTextToFile SaveToDisk { get; set; }
        SaveTextToFile SaveToDb { get; set; }
        /// <summary>
        /// 保存和返回存储内容
        /// </summary>
        string TextContent { get; set; }
        bool DocumentLoaded { get; set; }
        string MissingInstalledMessage { get; }
        /// <summary>
        /// AssemblyInfo.LoadControl reads this right after creating the instance. When it is false,
        /// the instance is not stored as the actor or the control.
        /// </summary>
        bool LoadControl { get; }
        void Copy(int m_newId, int m_oldId);
    }

    /// <summary>
    /// 公共类
    /// </summary>
    public class ViewerInfo
    {
        /// <summary>
        /// 唯一编号，用于区分editor
        /// </summary>
        public string Id { get; set; }
        public string AssemblyId { get; set; }
        public string ClassId { get; set; }
        public bool Default { get; set; }
        public string Menu { get; set; }
        public string Path { get; set; }
        public string Url { get; set; }
        public ClassInfo TheClass { get; set; }
    }
    public class EditorInfo : ViewerInfo
    {
        public string EditMenu { get; set; }
        public string NewMenu { get; set; }
        public string DeleteMenu { get; set; }
        public string DeleteDiskMenu { get; set; }
        public string SortMenu { get; set; }
        /// <summary>
        /// 标识符，是否是控件还是窗体
        /// </summary>
        public bool IsControl { get; set; }
    }

    /// <summary>
    /// 在dll中定义的控件类或者窗体类，类Id即DLL文件里的Assembly的Id
    /// </summary>
    public class AssemblyInfo
    {
        public Assembly TheAssembly { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// ClassList里-ClassInfo知道了具体的class名称，还需要知道命名空间
        /// </summary>
        public string NameSpace { get; set; }
        public string FileName { get; set; }
        public string BaseDirectory { get; set; }
        /// <summary>
        /// Looks in BaseDirectory when it is set, otherwise in the executable's folder. A missing
        /// file is skipped without a message, so TheAssembly stays as it was. A load failure shows
        /// a message box and also leaves TheAssembly as it was.
        /// </summary>
        public void LoadAssembly()
        {
            string _filename = System.IO.Path.Combine(!string.IsNullOrEmpty(BaseDirectory) ? BaseDirectory:System.IO.Path.GetDirectoryName(Application.ExecutablePath), FileName);
            if (System.IO.File.Exists(_filename))
            {
                try
                {
                    TheAssembly = Assembly.LoadFrom(_filename);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Assembly " + FileName + " has problem.");
                }
            }
        }

        /// <summary>
        /// Check if a plugin has been installed in a particular computer.
        /// </summary>
        /// <param name="m_regpath"></param>
        /// <returns></returns>
        private bool ComponentInstalled(string m_regpath)
        {
            bool m_ok = false;
            try
            {
                if (Microsoft.Win32.Registry.GetValue(m_regpath, "", "") != null)
                {
                    m_ok = true;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return (m_ok);
        }

        /// <summary>
        /// 在窗口中所有者 Dispose();
        /// </summary>
        public void LoadControl()
        {
            if (TheAssembly == null)
                return;

            foreach (var row in this.ControlList)
            {
                try
                {
                    row.Value.Actor = null;
                    if (!string.IsNullOrEmpty(row.Value.ClassName))
                    {
                        // The full type name is NameSpace plus "." plus ClassName. A class that
                        // cannot be found is skipped without a message.
                        System.Type t = TheAssembly.GetType(NameSpace + "." + row.Value.ClassName);
                        if (t == null)
                            continue;
                        // Needs a public parameterless constructor. Any exception from creating
                        // the instance is caught below, reported in a message box, and the loop
                        // moves on to the next entry.
                        object obj = Activator.CreateInstance(t);

                        if (obj is IEditorInterface)
                        {
                            if (((IEditorInterface)obj).LoadControl)
                            {
                                row.Value.EditControl = obj as System.Windows.Forms.UserControl;
                                row.Value.Actor = obj as IEditorInterface;
                            }
                        }
                        else
                        {
                            // For a non-editor type, a Form goes to EditForm, and otherwise the
                            // object goes to EditControl if it is a UserControl. Separately, it
                            // goes to Editor if it implements IFormEditor, so one object can fill
                            // two of these slots.
                            row.Value.EditForm = obj as System.Windows.Forms.Form;
                            if (row.Value.EditForm == null)
                            {
                                row.Value.EditControl = obj as System.Windows.Forms.UserControl;
                            }
                            row.Value.Editor = obj as IFormEditor;
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error in:" + row.Value.ClassName + " is\r\n" + ex.ToString());
                }
            }
        }

        public System.Collections.Generic.Dictionary<string, ClassInfo> ControlList = new System.Collections.Generic.Dictionary<string, ClassInfo>();
    }

    /// <summary>
    /// 在dll中定义的控件类或者窗体类
    /// </summary>
    public class ClassInfo
    {
        /// <summary>
        /// 类名
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 释放资源
        /// </summary>
        public bool Dispose { get; set; }
        /// <summary>
        /// 类的唯一编号
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 安装注册位置，用于检查是否已安装
        /// </summary>
        public string RegistryPath { get; set; }

        /// <summary>
        /// Filled by AssemblyInfo.LoadControl, and read by EditorControlClass.AttachSaveEvents when
        /// it wires up save delegates.
        /// </summary>
        public IEditorInterface Actor { get; set; }
        public System.Windows.Forms.UserControl EditControl { get; set; }
        public IFormEditor Editor { get; set; }
        public System.Windows.Forms.Form EditForm { get; set; }
    }

    /// <summary>
    /// 图片类
    /// </summary>
    public class FileIconClass
    {
        public string IconPath { get; set; }
        public string FileExt { get; set; }
        public string Filter { get; set; }
    }

    /// <summary>
    /// 编辑控件和窗体的容器类
    /// EditorControlClass是所有编辑器的总容器
    /// </summary>
    public class EditorControlClass
    {
        public SaveTextToFile OnSaveDisk;
        public SaveTextToFile OnSaveDb;
        public string EditName { get; set; }
        /// <summary>
        /// 文件图片列表和扩展名列表
        /// </summary>
        public System.Collections.Generic.Dictionary<string, FileIconClass> IconList { get; set; }
        /// <summary>
        /// 默认图标文件名
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 默认图标全路径名
        /// </summary>
        public string IconPath { get; set; }
        /// <summary>
        /// 是否是目录
        /// </summary>
        public bool IsFolder { get; set; }
        /// <summary>
        /// 如果是目录，打开时显示的图片
        /// </summary>
        public string OpenIcon { get; set; }
        /// <summary>
        /// 图标路径名
        /// </summary>
        public string OpenIconPath { get; set; }
        /// <summary>
        /// 文档类型，用于区分不同的编辑器类型
        /// </summary>
        public string DocType { get; set; }
        /// <summary>
        /// 用于解决套用Type
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// 查看器容器
        /// </summary>
        public System.Collections.Generic.Dictionary<string, ViewerInfo> ViewerList { get; set; }
        /// <summary>
        /// 编辑容器
        /// </summary>
        public System.Collections.Generic.Dictionary<string, EditorInfo> EditorList { get; set; }
        public FileDocNodeData TreeNodeFileInfo { get; set; }

        /// <summary>
        /// Returns null for an unknown name, which Viewer(string) does not do.
        /// </summary>
        public EditorInfo Editor(string m_name)
        {
            if (EditorList.ContainsKey(m_name))
                return (EditorList[m_name]);
            return (null);
        }

        /// <summary>
        /// Returns whichever editor the dictionary enumerates first, or null when the list is
        /// empty.
        /// </summary>
        public EditorInfo FirstEditor()
        {
            foreach (System.Collections.Generic.KeyValuePair<string, EditorInfo> _item in EditorList)
            {
                return (_item.Value);
            }
            return (null);
        }

        /// <summary>
        /// Returns the first editor with Default set, or null if none is marked as default.
        /// </summary>
        public EditorInfo Editor()
        {
            foreach (System.Collections.Generic.KeyValuePair<string, EditorInfo> _item in EditorList)
            {
                if (_item.Value.Default)
                    return (_item.Value);
            }
            return (null);
        }

        public ViewerInfo Viewer(string m_name)
        {
            return (ViewerList[m_name]);
        }


        public ViewerInfo Viewer()
        {
            foreach (System.Collections.Generic.KeyValuePair<string, ViewerInfo> _item in ViewerList)
            {
                if (_item.Value.Default)
                    return (_item.Value);
            }
            return (null);
        }

        /// <summary>
        /// Returns the first IconList key in enumeration order, or "" when IconList is empty.
        /// </summary>
        public string GetFirstExtension()
        {
            foreach (System.Collections.Generic.KeyValuePair<string, FileIconClass> _item in IconList)
            {
                return (_item.Key);
            }
            return ("");
        }

        /// <summary>
        /// Builds an OpenFileDialog-style filter string: first an "all formats" entry covering
        /// every extension, then one entry per extension. For keys "doc" (Filter "Word") and "txt"
        /// (Filter "Text"), the result is
        /// "所有格式(*.doc;*.txt)|*.doc;*.txt|Word(*.doc)|*.doc|Text(*.txt)|*.txt".
        /// </summary>
        public string GetFileFilter()
        {
            string _filter = "所有格式";
            string _pat = "";
            string _mask = "";
            foreach (System.Collections.Generic.KeyValuePair<string, FileIconClass> _item in IconList)
            {
                if (_pat != "")
                    _pat = _pat + "|";
                _pat = _pat + _item.Value.Filter + "(*." + _item.Key + ")|*." + _item.Key;


                if (_mask != "")
                    _mask = _mask + ";";
                _mask = _mask + "*." + _item.Key;
            }
            _filter = _filter + "(" + _mask + ")|" + _mask + "|" + _pat;
            return (_filter);
        }

        public event SaveTextToFile OnContextMenuClicked;

        /// <summary>
        /// Removes the items that AttachContextMenus added, using the same "v_" and "e_" name
        /// prefixes. Each separator is removed only if its list has at least one entry.
        /// </summary>
        public void DetachMenuItems(ContextMenuStrip m_menu)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, ViewerInfo> row in this.ViewerList)
            {
                if (m_menu.Items.ContainsKey("v_sep"))
                    m_menu.Items.RemoveByKey("v_sep");

                if (m_menu.Items.ContainsKey("v_" + row.Key))
                    m_menu.Items.RemoveByKey("v_" + row.Key);
            }
            foreach (System.Collections.Generic.KeyValuePair<string, EditorInfo> row in this.EditorList)
            {
                if (m_menu.Items.ContainsKey("e_sep"))
                    m_menu.Items.RemoveByKey("e_sep");

                if (m_menu.Items.ContainsKey("e_" + row.Key))
                    m_menu.Items.RemoveByKey("e_" + row.Key);
            }
        }

        /// <summary>
        /// Attach VIEWERLIST to right mouse button context menus
        /// </summary>
        /// <param name="m_menu"></param>
        public void AttachContextMenus(ContextMenuStrip m_menu)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, ViewerInfo> row in this.ViewerList)
            {
                if (!string.IsNullOrEmpty(row.Value.Menu))
                {
                    if (!m_menu.Items.ContainsKey("v_sep"))
                    {
                        var m_line = new ToolStripSeparator();
                        m_line.Name = "v_sep";
                        m_menu.Items.Add(m_line);
                    }
                    if (!m_menu.Items.ContainsKey("v_" + row.Key))
                    {
                        var v_item = new ToolStripMenuItem();
                        v_item.Name = "v_" + row.Key;
                        v_item.Text = row.Value.Menu;
                        v_item.Tag = row.Key;
                        v_item.Click += new System.EventHandler(this.m_item_Click);

                        m_menu.Items.Add(v_item);
                    }
                }
            }

            foreach (System.Collections.Generic.KeyValuePair<string, EditorInfo> row in this.EditorList)
            {
                if (!string.IsNullOrEmpty(row.Value.EditMenu))
                {
                    if (!m_menu.Items.ContainsKey("e_sep"))
                    {
                        var m_line = new ToolStripSeparator();
                        m_line.Name = "e_sep";
                        m_menu.Items.Add(m_line);
                    }
                    if (!m_menu.Items.ContainsKey("e_" + row.Key))
                    {
                        var v_item = new ToolStripMenuItem();
                        v_item.Name = "e_" + row.Key;
                        v_item.Text = row.Value.EditMenu;
                        v_item.Tag = row.Key;
                        v_item.Click += new System.EventHandler(this.m_item_Click);

                        m_menu.Items.Add(v_item);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first two characters of the item name to decide between a viewer and an editor.
        /// It then raises OnContextMenuClicked, passing the matching ViewerInfo or EditorInfo as
        /// the sender and the key as the string. Nothing happens when there are no subscribers.
        /// </summary>
        private void m_item_Click(object sender, EventArgs e)
        {
            var tmp = (sender as ToolStripMenuItem);
            if ((tmp != null) && (tmp.Tag != null))
            {
                if ((tmp.Name.Substring(0, 2) == "v_") && (OnContextMenuClicked != null))
                {
                    OnContextMenuClicked(this.Viewer(tmp.Tag.ToString()), tmp.Tag.ToString());
                }
                if ((tmp.Name.Substring(0, 2) == "e_") && (OnContextMenuClicked != null))
                {
                    OnContextMenuClicked(this.Editor(tmp.Tag.ToString()), tmp.Tag.ToString());
                }
            }
        }

        /// <summary>
        /// Copies the current OnSaveDb and OnSaveDisk values into each actor that has been loaded.
        /// Because the delegate values are copied at call time, this must run after actors are
        /// created and after the delegates are set. Changing the delegates later does not reach the
        /// actors until this is called again.
        /// </summary>
        public void AttachSaveEvents()
        {
            foreach (System.Collections.Generic.KeyValuePair<string, ViewerInfo> row in this.ViewerList)
            {
                if (row.Value.TheClass != null)
                {
                    if (row.Value.TheClass.Actor != null)
                    {
                        row.Value.TheClass.Actor.SaveToDb = this.OnSaveDb;
                        row.Value.TheClass.Actor.SaveToDisk = this.OnSaveDisk;
                    }
                }
            }
            foreach (System.Collections.Generic.KeyValuePair<string, EditorInfo> row in this.EditorList)
            {
                if (row.Value.TheClass != null)
                {
                    if (row.Value.TheClass.Actor != null)
                    {
                        row.Value.TheClass.Actor.SaveToDb = this.OnSaveDb;
                        row.Value.TheClass.Actor.SaveToDisk = this.OnSaveDisk;
                    }
                }
            }
        }

        //find the file icon image key
        public string GetIconByExt(string m_ext)
        {
            // The extension is lowercased, but FileExt patterns are used as written.
            m_ext = m_ext.ToLower();
            if ((IconList == null) || (IconList.Count < 1))
                return Icon;

            foreach (System.Collections.Generic.KeyValuePair<string, FileIconClass> _icon in this.IconList)
            {
                // Each FileExt is turned into a regex by replacing "*" with ".*", and IsMatch is
                // not anchored. For example, "do*" becomes "do.*", which matches "docx". Entries
                // without an IconPath are skipped. The method returns the matching IconList key,
                // falling back to Icon when nothing matches or the list is empty.
                if ((System.Text.RegularExpressions.Regex.IsMatch(m_ext, _icon.Value.FileExt.Replace("*", ".*"))) && (!string.IsNullOrEmpty(_icon.Value.IconPath)))
                {
                    return _icon.Key;
                }
            }
            return Icon;
        }
    }
}
