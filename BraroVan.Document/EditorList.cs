/*
 * Keeps one shared registry of file-type handlers read from XML, and reorders document tree nodes.
 * ReadEditFromXmlDoc first records assembly and class entries from /usercontrol/assembly, then
 * builds one EditorControlClass per element under the first fileType node, linking each viewer and
 * editor to a ClassInfo already registered. ApplyBaseDirectories and LoadAssembly then act on the
 * recorded assemblies. AddControl, the menu, icon and save helpers and the extension indexer all
 * read from the built list. TreeNodesSortedClass reorders a node's children by name, date, size or
 * type and keeps per-method toggle state, so repeating a sort on the same node reverses it. It
 * then writes the new positions back to the file and folder tables.
 */
using BelmeTra.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using BraroVan.Document.Editor;

namespace BraroVan.Document;

public class EditorList
{

    /// <summary>
    /// Created once at type initialization. The constructor is private, so Instance is the only way
    /// to reach the registry.
    /// </summary>
    private static readonly EditorList _instance = new();
    /// <summary>
    /// Kept in XML read order. The indexer and IsTypeRegistered return the first match, so earlier
    /// entries win over later ones.
    /// </summary>
    List<EditorControlClass> _list = [];
    /// <summary>
    /// Keyed by assembly id. The first definition of an id is kept, and GetAssemblyInfo skips later
    /// ones along with their classes.
    /// </summary>
    Dictionary<string, AssemblyInfo> _assembly = new Dictionary<string, AssemblyInfo>();
    /// <summary>
    /// Persists across calls to GetMenusForAdding, so the same dictionary and the same menu items
    /// are handed out each time.
    /// </summary>
    Dictionary<string, ToolStripMenuItem> _addmenus = new Dictionary<string,ToolStripMenuItem>();
    private EditorList() { }



    /// <summary>
    /// Copies the values into a new list, so callers get a snapshot that later registrations do not
    /// change.
    /// </summary>
    public IEnumerable<AssemblyInfo> LoadedAssemblies
    {
        get
        {
            var m_assemblies = new List<AssemblyInfo>(_assembly.Values.Count);
            foreach (AssemblyInfo m_assembly in _assembly.Values)
            {
                m_assemblies.Add(m_assembly);
            }
            return m_assemblies;
        }
    }



    /// <summary>
    /// For each registered type, adds its viewers' controls first and then its editors' controls,
    /// in dictionary order.
    /// </summary>
    public void AddControl(Control.ControlCollection m_controls)
    {
        foreach (EditorControlClass m_info in _list)
        {
            foreach (KeyValuePair<string, ViewerInfo> pair in m_info.ViewerList)
            {
                AddOneControl(m_controls, pair.Value, m_info);
            }

            foreach (KeyValuePair<string, EditorInfo> pair in m_info.EditorList)
            {
                AddOneControl(m_controls, pair.Value, m_info);

            }
        }
    }

    /// <summary>
    /// Returns null when either id is empty, the assembly id is unknown, or the class id is not
    /// among that assembly's controls.
    /// </summary>
    public ClassInfo GetClass(string m_assemblyid, string m_classid)
    {
        if (string.IsNullOrEmpty(m_assemblyid))
        {
            return null;
        }
        if (_assembly.ContainsKey(m_assemblyid))
        {
            if (string.IsNullOrEmpty(m_classid))
            {
                return null;
            }

            if (_assembly[m_assemblyid].ControlList.ContainsKey(m_classid))
            {
                return _assembly[m_assemblyid].ControlList[m_classid];
            }
        }
        return null;
    }

    /// <summary>
    /// Images are keyed by Icon, by OpenIcon and by each IconList key. An existing key is removed
    /// first, so a later entry replaces the image of an earlier one. Any failure, such as a missing
    /// file, ends the whole pass, and the remaining images are not added.
    /// </summary>
    public void AddExtraImagesIcon(ImageList m_imagelist)
    {
        try
        {
            foreach (EditorControlClass m_info in _list)
            {
                if (!string.IsNullOrEmpty(m_info.IconPath))
                {
                    if (m_imagelist.Images.ContainsKey(m_info.Icon))
                    {
                        m_imagelist.Images.RemoveByKey(m_info.Icon);
                    }
                    m_imagelist.Images.Add(m_info.Icon, Image.FromFile(m_info.IconPath));
                }

                if (!string.IsNullOrEmpty(m_info.OpenIconPath))
                {
                    if (m_imagelist.Images.ContainsKey(m_info.OpenIcon))
                    {
                        m_imagelist.Images.RemoveByKey(m_info.OpenIcon);
                    }
                    m_imagelist.Images.Add(m_info.OpenIcon, Image.FromFile(m_info.OpenIconPath));
                }


                foreach (KeyValuePair<string, FileIconClass> pair in m_info.IconList)
                {
                    if (!string.IsNullOrEmpty(pair.Value.IconPath))
                    {
                        if (m_imagelist.Images.ContainsKey(pair.Key))
                        {
                            m_imagelist.Images.RemoveByKey(pair.Key);
                        }
                        m_imagelist.Images.Add(pair.Key, Image.FromFile(pair.Value.IconPath));
                    }
                }
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Skips entries whose ids are empty or do not resolve. Actor.EditorInfo is set and Create is
    /// called before the control joins the collection and is docked to fill.
    /// </summary>
    void AddOneControl(Control.ControlCollection m_controls, ViewerInfo v, EditorControlClass m_info)
    {
        if (string.IsNullOrEmpty(v.AssemblyId) || string.IsNullOrEmpty(v.ClassId)) return;



        if (_assembly.ContainsKey(v.AssemblyId) && !string.IsNullOrEmpty(v.ClassId))
        {
            var m_assembly = _assembly[v.AssemblyId];
            if (m_assembly.ControlList.ContainsKey(v.ClassId))
            {
                var m_class = m_assembly.ControlList[v.ClassId];

                if (m_class.Actor != null)
                {
                    m_class.Actor.EditorInfo = m_info;

                    if (m_class.EditControl != null)
                    {
                        m_class.Actor.Create();

                        m_controls.Add(m_class.EditControl);

                        m_class.EditControl.Dock=DockStyle.Fill;
                    }
                }
            }
        }

    }



    /// <summary>
    /// Each item is named Icon + "__" + editor key; for icon "doc" and editor "word" that gives
    /// "doc__word". Tag keeps the editor key. A name already present keeps its earlier item, and
    /// the newly built duplicate is discarded. Only editors with a NewMenu get an item.
    /// </summary>
    public Dictionary<string,ToolStripMenuItem> GetMenusForAdding()
    {
       
        foreach (EditorControlClass m_info in _list)
        {
            foreach (KeyValuePair<string, EditorInfo> pair in m_info.EditorList)
            {
                if (!string.IsNullOrEmpty(pair.Value.NewMenu))
                {
                    var mi = new ToolStripMenuItem();
                    mi.Name = m_info.Icon + "__" + pair.Key;
                    mi.Tag = pair.Key;
                    mi.Text = pair.Value.NewMenu;

                    if (!_addmenus.ContainsKey(mi.Name))
                    {
                        _addmenus.Add(mi.Name, mi);
                    }
                }
                    
            }
        }

        return _addmenus;
    }


    /// <summary>
    /// Gives every registered entry the same two delegates and then has it attach its save events.
    /// Entries read afterwards get neither.
    /// </summary>
    public void AttachSaveFunction(SaveTextToFile m_disk, SaveTextToFile m_db)
    {
        foreach (EditorControlClass m_info in _list)
        {
            m_info.OnSaveDb = m_db;
            m_info.OnSaveDisk = m_disk;

            m_info.AttachSaveEvents();
        }
    }




    public static EditorList Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Reads only the first matched node. Each element child becomes an AssemblyInfo, with
    /// attribute names matched ignoring case.
    /// </summary>
    public void GetAssemblyInfo(XmlNodeList m_xmllist)
    {
        if (m_xmllist.Count < 1) return;


        foreach (XmlNode m_son in m_xmllist[0].ChildNodes)
        {
            if (m_son.NodeType != XmlNodeType.Element) continue;
            AssemblyInfo m_info = new AssemblyInfo();

            foreach (XmlAttribute m_atr in m_son.Attributes)
            {
                if (string.Compare(m_atr.Name, "id", true) == 0) m_info.Id = m_atr.Value;
                if (string.Compare(m_atr.Name, "filename", true) == 0) m_info.FileName = m_atr.Value;
                if (string.Compare(m_atr.Name, "namespace", true) == 0) m_info.NameSpace = m_atr.Value;
            }


            // An assembly whose id is already registered is skipped together with its classes. A
            // class id repeated inside one assembly makes Add throw, so that assembly is not
            // registered and ReadEditFromXmlDoc returns false.
            if (m_info.Id != "" && !_assembly.ContainsKey(m_info.Id))
            {
                foreach (XmlNode m_subson in m_son.ChildNodes)
                {
                    if (m_subson.NodeType != XmlNodeType.Element) continue;
                    ClassInfo m_classinfo = GetClassInfo(m_subson);
                    m_info.ControlList.Add(m_classinfo.Id, m_classinfo);
                }
                _assembly.Add(m_info.Id, m_info);
            }
        }
    }

    /// <summary>
    /// Dispose is true only for the value "yes" in any case. Unknown attributes are ignored.
    /// </summary>
    ClassInfo GetClassInfo(XmlNode m_son)
    {
        var m_info = new ClassInfo();
        foreach (XmlAttribute m_atr in m_son.Attributes)
        {
            if (string.Compare(m_atr.Name, "id", true) == 0) { m_info.Id = m_atr.Value; }
            else if (string.Compare(m_atr.Name, "classname", true) == 0) { m_info.ClassName = m_atr.Value; }
            else if (string.Compare(m_atr.Name, "dispose", true) == 0) { m_info.Dispose = string.Compare(m_atr.Value, "yes", true) == 0; }
            else if (string.Compare(m_atr.Name, "registry", true) == 0) { m_info.RegistryPath = m_atr.Value; }
        }
        return m_info;
    }

    /// <summary>
    /// For each assembly, LoadControl runs after LoadAssembly.
    /// </summary>
    public void LoadAssembly()
    {
        foreach (KeyValuePair<string, AssemblyInfo> kvp in _assembly)
        {
            kvp.Value.LoadAssembly();
            kvp.Value.LoadControl();
        }
    }

    /// <summary>
    /// 把每个 assemblyId 映射到的根目录写入对应 AssemblyInfo.BaseDirectory。
    /// </summary>
    /// <param name="assemblyIdToBaseDir">key: AssemblyInfo.Id；value: 根目录</param>
    public void ApplyBaseDirectories(Dictionary<string, string> assemblyIdToBaseDir)
    {
        // A null or empty map changes nothing, and assemblies whose id is not in the map keep
        // their current BaseDirectory.
        if (assemblyIdToBaseDir == null || assemblyIdToBaseDir.Count == 0) return;
        foreach (KeyValuePair<string, AssemblyInfo> kvp in _assembly)
        {
            if (assemblyIdToBaseDir.TryGetValue(kvp.Key, out var d)) kvp.Value.BaseDirectory = d;
        }
    }

    /// <summary>
    /// m_ext must not be null. The first pass matches folder entries by EditName, ignoring case.
    /// The second pass checks each entry's Icon, then an exact IconList key using the lower-cased
    /// input, then wildcard patterns where * becomes .*. For example, FileExt "xl*" gives "^xl.*$",
    /// which matches "xlsx". Returns null when nothing matches.
    /// </summary>
    public EditorControlClass this[string m_ext]
    {
        get
        {
            var m_fileext = m_ext.ToLower();
            foreach (EditorControlClass m_info in _list)
            {
                if (m_info.IsFolder && string.Compare(m_info.EditName, m_ext, true) == 0) return m_info;
            }

            foreach (EditorControlClass m_info in _list)
            {
                if (string.Compare(m_info.Icon, m_ext, true) == 0)
                {
                    return m_info;
                }

                // Keys are stored as written in XML, so this exact lookup only finds keys written
                // in lower case.
                if (m_info.IconList.ContainsKey(m_fileext))
                {
                    return m_info;
                }

                foreach (KeyValuePair<string, FileIconClass> pair in m_info.IconList)
                {
                    string m_pattern = "^" + pair.Value.FileExt.Replace("*", ".*") + "$";
                    if (Regex.IsMatch(m_ext, m_pattern)) return m_info;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 判断某个文件类型是否已被本地 EditorList 注册。返回 true 表示可处理；false 表示没有对应的编辑器。
    /// 匹配文件夹 EditName、Icon 和 IconList 扩展名。
    /// </summary>
    public bool IsTypeRegistered(string type)
    {
        // Wildcard patterns are not tried here. A type that the indexer finds only through a *
        // pattern reports false.
        if (string.IsNullOrEmpty(type)) return false;
        var ext = type.ToLower();
        foreach (EditorControlClass m_info in _list)
        {
            if (m_info.IsFolder && string.Compare(m_info.EditName, type, true) == 0) return true;
            if (string.Compare(m_info.Icon, type, true) == 0) return true;
            if (m_info.IconList.ContainsKey(ext)) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes to it affect every lookup.
    /// </summary>
    public List<EditorControlClass> GetEditorList
    {
        get
        {
            return _list;
        }
    }

    /// <summary>通过 PluginLabels 把 XML 里的标签值解析成显示用的字符串。</summary>
    private static string ResolveLabel(string value) => PluginLabels.Resolve(value);

    /// <summary>
    /// Any load or parse failure returns false. Entries added before the failure stay registered.
    /// </summary>
    public bool ReadEditFromXml(string m_path)
    {
        try
        {
            XmlDocument m_doc = new XmlDocument();
            m_doc.Load(m_path);
            return ReadEditFromXmlDoc(m_doc);
        }
        catch (Exception)
        {
        }
        return false;
    }

    /// <summary>
    /// Assemblies are read before file types because GetClass resolves each viewer and editor
    /// against entries already in the assembly registry.
    /// </summary>
    public bool ReadEditFromXmlDoc(XmlDocument m_doc)
    {
        try
        {
            GetAssemblyInfo(m_doc.SelectNodes("/usercontrol/assembly"));

            XmlNodeList m_list = m_doc.SelectNodes("/usercontrol/fileType");

            // Returns false without any fileType node, but the assembly entries just read remain
            // registered.
            if (m_list.Count < 1)
            {
                return false;
            }


            XmlNode m_node = m_list[0];

            foreach (XmlNode m_son in m_node.ChildNodes)
            {
                if (m_son.NodeType != XmlNodeType.Element) continue;
                var m_info = new EditorControlClass();

                // The element name becomes EditName, which folder lookups in the indexer and in
                // IsTypeRegistered compare against.
                m_info.EditName = m_son.Name;

                foreach (XmlAttribute m_atr in m_son.Attributes)
                {
                    if (string.Compare(m_atr.Name, "type", true) == 0)
                    {
                        // IsFolder is true only for the value "folder", ignoring case.
                        m_info.IsFolder = string.Compare(m_atr.Value, "folder", true) == 0;
                    }

                    if (string.Compare(m_atr.Name, "icon", true) == 0)
                    {
                        m_info.Icon = m_atr.Value;
                    }

                    if (string.Compare(m_atr.Name, "path", true) == 0)
                    {
                        m_info.IconPath = m_atr.Value;
                    }

                    if (string.Compare(m_atr.Name, "openicon", true) == 0)
                    {
                        m_info.OpenIcon = m_atr.Value;
                    }

                    if (string.Compare(m_atr.Name, "openpath", true) == 0)
                    {
                        m_info.OpenIconPath = m_atr.Value;
                    }

                    if (string.Compare(m_atr.Name, "docType", true) == 0)
                    {
                        m_info.DocType = ResolveLabel(m_atr.Value);
                    }

                    if (string.Compare(m_atr.Name, "groupid", true) == 0)
                    {
                        m_info.GroupId = m_atr.Value;
                    }
                }

                // Each entry gets its own fresh dictionaries, so entries never share viewers,
                // editors or icons.
                m_info.ViewerList = new Dictionary<string, ViewerInfo>();
                m_info.EditorList = new Dictionary<string, EditorInfo>();
                m_info.IconList = new Dictionary<string, FileIconClass>();

                foreach (XmlNode m_subson in m_son.ChildNodes)
                {
                    // Each element child of an icon node becomes a FileIconClass keyed by its ext.
                    // A repeated ext replaces the earlier icon.
                    if (string.Compare(m_subson.Name, "icon", true) == 0)
                    {
                        foreach (XmlNode m_subxml in m_subson.ChildNodes)
                        {
                            if (m_subxml.NodeType != XmlNodeType.Element) continue;
                            var m_icon = new FileIconClass();
                            foreach (XmlAttribute m_subatr in m_subxml.Attributes)
                            {
                                if (string.Compare(m_subatr.Name, "path", true) == 0)
                                {
                                    m_icon.IconPath = m_subatr.Value;
                                }

                                if (string.Compare(m_subatr.Name, "ext", true) == 0)
                                {
                                    m_icon.FileExt = m_subatr.Value;
                                }

                                if (string.Compare(m_subatr.Name, "filter", true) == 0)
                                {
                                    m_icon.Filter = ResolveLabel(m_subatr.Value);
                                }
                            }

                            m_info.IconList[m_icon.FileExt] = m_icon;
                        }
                    }

                    if (string.Compare(m_subson.Name, "viewer", true) == 0)
                    {
                        var m_view = new ViewerInfo();
                        foreach (XmlAttribute m_subatr in m_subson.Attributes)
                        {
                            if (string.Compare(m_subatr.Name, "id", true) == 0)
                            {
                                m_view.Id = m_subatr.Value;
                            }

                            if (string.Compare(m_subatr.Name, "classid", true) == 0)
                            {
                                m_view.ClassId = m_subatr.Value;
                            }
                            if (string.Compare(m_subatr.Name, "assemblyid", true) == 0)
                            {
                                m_view.AssemblyId = m_subatr.Value;
                            }

                            if (string.Compare(m_subatr.Name, "default", true) == 0)
                            {
                                m_view.Default = string.Compare(m_subatr.Value, "yes", true) == 0;
                            }

                            if (string.Compare(m_subatr.Name, "path", true) == 0)
                            {
                                m_view.Path = m_subatr.Value;
                            }

                            if (string.Compare(m_subatr.Name, "menu", true) == 0)
                            {
                                m_view.Menu = ResolveLabel(m_subatr.Value);
                            }

                            if (string.Compare(m_subatr.Name, "url", true) == 0)
                            {
                                m_view.Url = m_subatr.Value;
                            }

                        }

                        // TheClass stays null when the assembly or class id is unknown at this
                        // point. AddOneControl then skips the viewer.
                        m_view.TheClass = GetClass(m_view.AssemblyId, m_view.ClassId);

                        // A repeated viewer id replaces the earlier one.
                        m_info.ViewerList[m_view.Id] = m_view;
                    }

                    if (string.Compare(m_subson.Name, "editor", true) == 0)
                    {
                        var m_edit = new EditorInfo();
                        foreach (XmlAttribute m_subatr in m_subson.Attributes)
                        {
                            if (string.Compare(m_subatr.Name, "id", true) == 0)
                            {
                                m_edit.Id = m_subatr.Value;
                            }

                            if (string.Compare(m_subatr.Name, "classid", true) == 0)
                            {
                                m_edit.ClassId = m_subatr.Value;
                            }
                            if (string.Compare(m_subatr.Name, "assemblyid", true) == 0)
                            {
                                m_edit.AssemblyId = m_subatr.Value;
                            }

                            if (string.Compare(m_subatr.Name, "default", true) == 0)
                            {
                                m_edit.Default = string.Compare(m_subatr.Value, "yes", true) == 0;
                            }

                            if (string.Compare(m_subatr.Name, "path", true) == 0)
                            {
                                m_edit.Path = m_subatr.Value;
                            }

                            if (string.Compare(m_subatr.Name, "newMenu", true) == 0)
                            {
                                m_edit.NewMenu = ResolveLabel(m_subatr.Value);
                            }

                            if (string.Compare(m_subatr.Name, "editMenu", true) == 0)
                            {
                                m_edit.EditMenu = ResolveLabel(m_subatr.Value);
                            }

                            if (string.Compare(m_subatr.Name, "deleteMenu", true) == 0)
                            {
                                m_edit.DeleteMenu = ResolveLabel(m_subatr.Value);
                            }

                            if (string.Compare(m_subatr.Name, "deleteDiskMenu", true) == 0)
                            {
                                m_edit.DeleteDiskMenu = ResolveLabel(m_subatr.Value);
                            }

                            if (string.Compare(m_subatr.Name, "sortMenu", true) == 0)
                            {
                                m_edit.SortMenu = ResolveLabel(m_subatr.Value);
                            }

                            if (string.Compare(m_subatr.Name, "isControl", true) == 0)
                            {
                                m_edit.IsControl = string.Compare(m_subatr.Value, "yes", true) == 0;
                            }
                        }

                        // Resolved the same way as viewers. Because the key is Id, a repeated
                        // editor id replaces the earlier one.
                        m_edit.TheClass = GetClass(m_edit.AssemblyId, m_edit.ClassId);

                        m_info.EditorList[m_edit.Id] = m_edit;
                    }

                }

                // The entry is appended even when it declares no viewers, editors or icons.
                _list.Add(m_info);
            }

            return true;
        }
        catch (Exception)
        {
        }

        return false;

    }





   
}


/// <summary>
/// All sort state here is static, so it is shared by every tree that uses these methods.
/// </summary>
public static class TreeNodesSortedClass
{
    /// <summary>
    /// Resets all four toggles, so the next request for any method performs a fresh sort.
    /// </summary>
    public static void InitStatus()
    {
        // false means the next request for that method sorts. true means a repeat on the same
        // folder reverses the current order.
        m_orderStatus[OrderMethod.Name] = false;
        m_orderStatus[OrderMethod.Date] = false;
        m_orderStatus[OrderMethod.Size] = false;
        m_orderStatus[OrderMethod.Type] = false;
    }

    /// <summary>
    /// DBNull becomes an empty string. An unknown column makes the DataRow indexer throw.
    /// </summary>
    public static string GetString(this DataRow row, string m_name)
    {
        if (row[m_name] != DBNull.Value)
        {
            return row[m_name].ToString();
        }
        return "";
    }

    /// <summary>
    /// -1 stands for null or empty. Any other text goes through Convert.ToInt32, which throws on
    /// non-numeric values.
    /// </summary>
    public static int GetInt(this DataRow row, string m_name)
    {
        if (row[m_name] == DBNull.Value || row[m_name].ToString() == "") return -1;
        return Convert.ToInt32(row[m_name]);
    }

    public static long GetLong(this DataRow row, string m_name)
    {
        if (row[m_name] == DBNull.Value || row[m_name].ToString() == "") return -1L;
        return Convert.ToInt64(row[m_name]);
    }

    /// <summary>
    /// Null or empty reads as false. Other values must convert with Convert.ToBoolean.
    /// </summary>
    public static bool GetBool(this DataRow row, string m_name)
    {
        if (row[m_name] == DBNull.Value || row[m_name].ToString() == "") return false;
        return Convert.ToBoolean(row[m_name]);
    }

    /// <summary>主要作用是，定义按照什么方式排序（按名字、时间、类型、大小）</summary>
    public enum OrderMethod { Name, Date, Size, Type };

    /// <summary>主要用来存储用户按了什么排序方式</summary>
    public static OrderMethod OrderWay { get; set; }

    /// <summary>
    /// Lower-cases the input and drops its first character. Input longer than four characters keeps
    /// only the next three, so ".docx" gives "doc" and ".txt" gives "txt". Null or empty input is
    /// returned unchanged.
    /// </summary>
    static string GetFileType(string m_ext)
    {
        if (!string.IsNullOrEmpty(m_ext))
        {
            m_ext = m_ext.ToLower();
            if (m_ext.Length > 4)
                m_ext = m_ext.Substring(1, 3);
            else
                m_ext = m_ext.Substring(1);
        }
        return m_ext;
    }

    /// <summary>
    /// A scratch list that is cleared and refilled for each sort.
    /// </summary>
    static List<TreeNode> nd = new List<TreeNode>();

    /// <summary>
    /// Filled on first use by OrderByType.
    /// </summary>
    static Dictionary<OrderMethod, bool> m_orderStatus = new Dictionary<OrderMethod, bool>();

    /// <summary>The node whose children were ordered last.</summary>
    static TreeNode m_lastSorted;

    public delegate int FolderComparer(DocNodeData x, DocNodeData y);

    public delegate int FileComparer(FileDocNodeData x, FileDocNodeData y);

    static FolderComparer m_folder = MyFolderComparer;

    static FileComparer m_filer = MyFileComparer;


    /// <summary>
    /// Name sorts by FileName and Date by ModifiedDate. Type uses FileName when SaveType is equal,
    /// otherwise SaveType when ItemType is equal, otherwise ItemType. Size falls through to
    /// FileName.
    /// </summary>
    static int MyFolderComparer(DocNodeData x, DocNodeData y)
    {
        if (OrderWay == OrderMethod.Name)
        {
            return string.Compare(x.FileName, y.FileName);
        }
        else if (OrderWay == OrderMethod.Date)
        {
            return DateTime.Compare(x.ModifiedDate, y.ModifiedDate);
        }
        else if (OrderWay == OrderMethod.Type)
        {
            if (x.SaveType == y.SaveType)
            {
                return string.Compare(x.FileName, y.FileName);
            }
            else
            {
                if (x.ItemType == y.ItemType)
                {
                    return string.Compare(x.SaveType, y.SaveType);
                }
                else
                {
                    return string.Compare(x.ItemType, y.ItemType);
                }
            }
        }
        return string.Compare(x.FileName, y.FileName);
    }

    /// <summary>
    /// Size sorts ascending by FileSize. Type looks up and caches each node's EditorInfo from its
    /// shortened extension; if either lookup fails, the pair counts as equal. It then orders by
    /// GroupId, ImageKey, extension ignoring case, and FileName. Other methods use the folder
    /// comparer.
    /// </summary>
    static int MyFileComparer(FileDocNodeData x, FileDocNodeData y)
    {
        if (OrderWay == OrderMethod.Size)
        {
            if (x.FileSize > y.FileSize)
            {
                return 1;
            }
            else if (x.FileSize < y.FileSize)
            {
                return -1;
            }
            return 0;
        }
        else if (OrderWay == OrderMethod.Type)
        {
            if (x.EditorInfo == null)
            {
                x.EditorInfo = EditorList.Instance[GetFileType(x.FileExt)];
                if (x.EditorInfo == null) return 0;
            }

            if (y.EditorInfo == null)
            {
                y.EditorInfo = EditorList.Instance[GetFileType(y.FileExt)];
                if (y.EditorInfo == null) return 0;
            }

            if (x.EditorInfo.GroupId == y.EditorInfo.GroupId)
            {

                if (x.ImageKey == y.ImageKey)
                {

                    if (string.Compare(x.FileExt, y.FileExt, true) == 0)
                    {
                        return string.Compare(x.FileName, y.FileName);
                    }
                    return string.Compare(x.FileExt, y.FileExt, true);
                }
                return string.Compare(x.ImageKey, y.ImageKey);
            }
            return string.Compare(x.EditorInfo.GroupId, y.EditorInfo.GroupId);
        }
        return MyFolderComparer(x, y);
    }

    static private void OrderByType(TreeNode m_node)
    {
        if (m_orderStatus.Count < 1)
        {
            InitStatus();
        }

        if (m_node == null) { return; }

        TreeNodeCollection nodes = m_node.Nodes;

        // With fewer than two children, nothing is reordered, no order is saved, and the
        // last-sorted node is unchanged.
        if (nodes.Count < 2) return;

        nd.Clear();

        foreach (TreeNode n in nodes)
        {
            nd.Add(n);
        }

        // Asking for the same method twice in a row on the same folder reverses the list instead
        // of sorting it again. Any other request sorts.
        if (m_orderStatus[OrderWay] && m_lastSorted == m_node)
        {
            nd.Reverse();
            m_orderStatus[OrderWay] = false;
        }
        else
        {
            // Files sort before folders: file against folder gives -1, and folder against file
            // gives 1. A node with a null Tag on the left goes after the other node, and other
            // mixes count as equal.
            nd.Sort(delegate (TreeNode x, TreeNode y)
            {
                if (x.Tag != null)
                {
                    if (x.Tag is FileDocNodeData)
                    {
                        if (y.Tag is FileDocNodeData)
                        {
                            return m_filer(x.Tag as FileDocNodeData, y.Tag as FileDocNodeData);
                        }
                        else if (y.Tag is DocNodeData)
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (y.Tag is FileDocNodeData)
                        {
                            return 1;
                        }
                        else if (y.Tag is DocNodeData)
                        {
                            return m_folder(x.Tag as DocNodeData, y.Tag as DocNodeData);
                        }
                    }
                    return 0;
                }
                return 1;
            });
            // Only the current method's toggle is left set. Calling SortByName twice on one node
            // sorts and then reverses, and a third call sorts again. Any other method in between
            // clears the toggle.
            InitStatus();
            m_orderStatus[OrderWay] = true;
        }
        m_lastSorted = m_node;

        // Only children whose Tag is a DocNodeData are added back to the collection.
        nodes.Clear();
        int i = 1;
        foreach (TreeNode n in nd)
        {
            var dt = n.Tag as DocNodeData;
            if (dt != null)
            {
                // Positions are numbered from 1 in the new order. Each one is written to FileOrder
                // or FolderOrder with one update per node.
                dt.Order = i++;

                nodes.Add(n);

                if (dt is FileDocNodeData)
                {
                    BraroVan.Common.BusinessClass.Instance.TableFile.Update("update T_File set FileOrder=" + dt.Order + " where FileId=" + dt.Id);
                }
                else
                {
                    BraroVan.Common.BusinessClass.Instance.TableFile.Update("update T_Folder set FolderOrder=" + dt.Order + " where FolderId=" + dt.Id);
                }


            }
        }
    }

    /// <summary>
    /// 按时间排序
    /// </summary>
    public static void SortByDate(this TreeNode m_list)
    {
        // OrderWay stays set after the call and is what the comparers read while sorting.
        OrderWay = OrderMethod.Date;
        OrderByType(m_list);

    }

    public static void SortBySize(this TreeNode m_list)
    {
        OrderWay = OrderMethod.Size;
        OrderByType(m_list);
    }

    public static void SortByType(this TreeNode m_list)
    {
        OrderWay = OrderMethod.Type;
        OrderByType(m_list);
    }

    public static void SortByName(this TreeNode m_list)
    {
        OrderWay = OrderMethod.Name;
        OrderByType(m_list);
    }
}
