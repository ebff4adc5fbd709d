/*
 * Holds the data attached to each document tree node, along with process-wide static state shared
 * by the editor host. Both constructors fill the public fields and, for disk-saved "file" or
 * "folder" items, read the modification time from the file system. Relative paths are resolved
 * against the static DocRootFolder by GetFullPath, which GetUrlFromFavorite uses when it reads a
 * .url shortcut. UpdateFavorite writes such a shortcut from a template file beside the executable.
 * FileDocNodeData adds file details such as size, extension and the EditorControlClass that
 * handles the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace BraroVan.Document.Editor
{
    public class DocNodeData
    {
        public int Id;
        public string ItemType;
        public string SaveType;
        public string FileName;
        public string FilePath;
        public string Description;
        public int Order;

        /// <summary>
        /// Only assigns fields, except for the file lookup below, so every string may be null or
        /// empty. ItemType and SaveType are compared as exact, case-sensitive strings.
        /// </summary>
        public DocNodeData(int id, string m_name, int order, string itemtype, string savetype, string filepath, string desc)
        {
            this.Id = id;
            this.FileName = m_name;
            this.Order = order;
            this.ItemType = itemtype;
            this.SaveType = savetype;
            this.FilePath = filepath;
            this.Description = desc;
            // Any failure while reading the timestamp is swallowed, and ModifiedDate keeps its
            // default DateTime value. For that reason a bad path never stops a node from being
            // built.
            try
            {
                if ((itemtype == "file") || (itemtype == "folder"))
                {
                    if ((!string.IsNullOrEmpty(filepath)) && (savetype == "disk"))
                    {
                        this.ModifiedDate = File.GetLastWriteTime(filepath);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shorthand for a folder node stored on disk; it passes ItemType "folder" and SaveType
        /// "disk" to the main constructor.
        /// </summary>
        public DocNodeData(int id, string m_name, int order, string filepath, string desc) :
            this(id, m_name, order, "folder", "disk", filepath, desc)
        {
        }

        /// <summary>
        /// Returns "" for null or empty input. A path with no root is joined to DocRootFolder, so
        /// "notes\a.txt" with DocRootFolder "D:\Docs" becomes "D:\Docs\notes\a.txt". A path that
        /// already has a root, such as "C:\x" or "\x", comes back unchanged.
        /// </summary>
        public static string GetFullPath(string m_path)
        {
            if (string.IsNullOrEmpty(m_path))
                return ("");
            // 设定Url
            string m_url = Path.GetPathRoot(m_path);
            if (m_url == "")
                m_url = Path.Combine(DocRootFolder, m_path);
            else
                m_url = m_path;
            return (m_url);
        }

        /// <summary>
        /// These statics are shared by the whole process. DocRootFolder must be set before
        /// GetFullPath is given relative paths.
        /// </summary>
        public static string DocRootFolder;
        public static TreeNode CurrentNode;

        public static void UpdateFavorite(string m_url, string m_filename)
        {
            try
            {
                string m_content = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "favorite.url"));
                m_content = m_content.Replace("<<@url@>>", m_url);
                File.WriteAllText(m_filename, m_content);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves the name through GetFullPath and scans for the "[InternetShortcut]" line. The
        /// value returned is taken from the line right after it. Returns "" when the section is
        /// absent or the file cannot be read. If the section header is the last line, the index
        /// past the end throws, and the catch also yields "".
        /// </summary>
        public static string GetUrlFromFavorite(string m_filename)
        {
            try
            {
                string[] lines = File.ReadAllLines(GetFullPath(m_filename));

                for (int j = 0; j < lines.Length; j++)
                {
                    if (lines[j] == "[InternetShortcut]")
                    {
                        // Takes everything after the first '=', so "URL=value" gives "value". If
                        // there is no '=', IndexOf returns -1, so Substring(0) returns the whole
                        // line.
                        int m_id = lines[j + 1].IndexOf("=");
                        return (lines[j + 1].Substring(m_id + 1));
                    }
                }
            }
            catch
            {
            }
            return ("");
        }

        /// <summary>
        /// Shows the download-info dialog modally, and the using block disposes it once the dialog
        /// closes.
        /// </summary>
        public static void DisplayComponentDownloadInfo(string m_name, string m_msg, string m_url)
        {
            using (FormPlayerDownloadInfo m_frm = new FormPlayerDownloadInfo())
            {
                m_frm.PlayerName = m_name;
                m_frm.DisplayMessage = m_msg;
                m_frm.LinkUrl = m_url;
                m_frm.ShowDialog();
            }
        }

        public static bool IsExpired { get; set; }

        /// <summary>
        /// Only shows the warning when IsExpired is true and returns nothing. Callers must check
        /// IsExpired themselves if they need to stop the action.
        /// </summary>
        public static void DisplayExpiredMessage()
        {
            if (DocNodeData.IsExpired)
            {
                MessageBox.Show("对不起，你的使用期限已过，你不能使用该功能！", "软件使用过期警告",
                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shared, process-wide map from a string key to a context menu, created once when the type
        /// is initialized.
        /// </summary>
        public static Dictionary<string, ContextMenuStrip> MenuList = new Dictionary<string, ContextMenuStrip>();
        public static int ProjectId;
        public static int ExistingProjectId;
        public static string UserName;
        /// <summary>
        /// Set only by the constructor's disk lookup, so it is not refreshed if the file changes
        /// later.
        /// </summary>
        public DateTime ModifiedDate;
    }

    /// <summary>
    /// File node data. ImageKey starts as "txt" and EditStatus starts as "file" until the caller
    /// changes them.
    /// </summary>
    public class FileDocNodeData : DocNodeData
    {
        public string Url { get; set; }
        public string ImageKey = "txt";
        public string EditStatus = "file";
        public string FileExt;
        public long FileSize;
        public int DefaultPlayerId;

        public int ContentId;
        public EditorControlClass EditorInfo { get; set; }

        public FileDocNodeData(int id, string m_name, int order, string itemtype, string savetype, string filepath, string desc) :
            base(id, m_name, order, itemtype, savetype, filepath, desc)
        {
        }

        /// <summary>
        /// Shorthand for a file node stored on disk; it passes ItemType "file" and SaveType "disk"
        /// to the base constructor.
        /// </summary>
        public FileDocNodeData(int id, string m_name, int order, string filepath, string desc) :
            base(id, m_name, order, "file", "disk", filepath, desc)
        {
        }

        /// <summary>
        /// Rebuilds the node from the seven constructor arguments, so ModifiedDate is read again
        /// from disk. EditorInfo is copied as a reference, which means both nodes share one
        /// EditorControlClass. Url, FileExt, FileSize, DefaultPlayerId and ContentId are not
        /// carried over, and ImageKey and EditStatus go back to their initial values.
        /// </summary>
        public FileDocNodeData Clone()
        {
            return (new FileDocNodeData(
                this.Id,
                this.FileName,
                this.Order,
                this.ItemType,
                this.SaveType,
                this.FilePath,
                this.Description)
            {
                EditorInfo = this.EditorInfo,
            });
        }

        /// <summary>
        /// Only does something when SaveType is "disk". If the file is missing or unreadable, the
        /// exception is swallowed and FileSize keeps its previous value.
        /// </summary>
        public void GetFileSizeFromFile()
        {
            try
            {
                if (SaveType == "disk")
                {
                    System.IO.FileInfo m_info = new System.IO.FileInfo(this.FilePath);
                    FileSize = m_info.Length;
                    m_info = null;
                }
            }
            catch
            {
            }
        }

    }
}
