/*
 * Downloads a user's album thumbnails from an online photo root into a local folder while a
 * progress window counts albums and photos. InitMessage must run first: it resets the counters,
 * reads the root path from configuration, creates the WebClient and the progress form, and queries
 * the user's album and photo counts. The window is shown only when the name is non-empty and both
 * counts are positive. The caller then calls DownloadOneAlbum once per album, and Close releases
 * the form and the client.
 */
using BelmeTra.Common;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace BraroVan.Document;

public class DownloadPhoto
{
    DataTable _table;
    string m_server = "";
    string m_serverPath = "";
    WebClient _client = null;
    FormImportMessage m_Mform = null;

    private string m_username = "";
    private int m_albumNum = 0;
    private int m_photoNum = 0;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, and null becomes
    /// an empty string; for example O'Neil becomes O''Neil.
    /// </summary>
    static string SqlText(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }

    /// <summary>
    /// Returns 1 when the window is shown and downloads can begin, and -1 otherwise. Both counts go
    /// through int.Parse, so a non-numeric query result throws here.
    /// </summary>
    public int InitMessage(string m_olid)
    {
        // Both counters start at 1 because they are post-incremented to number the album and photo
        // currently shown.
        m_albumNum = 1;
        m_photoNum = 1;

        m_username = m_olid;

        // Each photo URL is this root with SmallImagePath appended directly, with no separator
        // added.
        m_server = CommonUtility.GetValueFromConfig("PhotoRootPath");

        _client = new WebClient();

        m_Mform = new FormImportMessage();

        m_Mform.DisplayMessages = [BraroVan.Document.Properties.Strings.Prog_AlbumProgress, BraroVan.Document.Properties.Strings.Prog_PhotoCount,
            BraroVan.Document.Properties.Strings.Prog_DownloadingAlbums, BraroVan.Document.Properties.Strings.Prog_CountingAlbums,BraroVan.Document.Properties.Strings.Prog_AlbumCount, BraroVan.Document.Properties.Strings.Prog_PhotoCount];

        m_Mform.FolderNum = int.Parse(CommonUtility.GetSingleDataByAdapter(string.Format("select count(a.AlbumId) from BBAlbum a inner join aspnet_Users d on d.UserId=a.UserId  where d.UserName='{0}'", SqlText(m_username))));
        m_Mform.FilesNum = int.Parse(CommonUtility.GetSingleDataByAdapter(string.Format("select COUNT(PhotoId) from BBPhoto a inner join BBAlbum b on a.AlbumId=b.AlbumId inner join aspnet_Users d on d.UserId=b.UserId  where d.UserName='{0}'", SqlText(m_username))));
        m_Mform.ResetProgressMax();

        if (!string.IsNullOrEmpty(m_username) && m_Mform.FolderNum > 0L && m_Mform.FilesNum > 0L)
        {

            m_Mform.SetMessageInfoWindow(true, BraroVan.Document.Properties.Strings.Prog_DownloadingThumbs);
            m_Mform.Show();
            return 1;
        }
        else
        {
            return -1;
        }
    }


    /// <summary>
    /// Each field is set to null after it is closed, so a second call does nothing, and errors from
    /// Close or Dispose are swallowed.
    /// </summary>
    public void Close()
    {
        if (m_Mform != null)
        {
            try { m_Mform.Close(); } catch { }
            m_Mform = null;
        }
        if (_client != null)
        {
            try { _client.Dispose(); } catch { }
            _client = null;
        }
    }


    /// <summary>
    /// The album counter advances even when listing fails. For example, after one album with 5
    /// photos, a second album of 3 photos shows album 2 and files 6, 7 and 8. Errors anywhere in
    /// the method are swallowed.
    /// </summary>
    public void DownloadOneAlbum(string _albumid, string m_rpath)
    {
        try
        {
            m_Mform.SetFolderNum = m_albumNum++;
            _table = GetPhotoListByAlbumId(_albumid);
            if (_table != null && _table.Rows.Count > 0)
            {
                foreach (DataRow m_row in _table.Rows)
                {
                    m_Mform.SetFileNum = m_photoNum++;
                    var m_photoid = m_row.GetString("PhotoId");
                    var m_page = m_row.GetString("SmallImagePath");

                    // One failed photo does not stop the rest of the album.
                    try { DownloadSmallPhotoFromOnline(m_rpath, m_page); } catch { }
                }
            }
        }
        catch { }
    }

    void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {

    }

    void _client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
    }

    void DownloadSmallPhotoFromOnline(string m_root, string m_file)
    {
        _client.DownloadFile(new Uri(m_server + m_file), Path.Combine(m_root, Path.GetFileName(m_file)));
    }

    /// <summary>
    /// Photos come back in DisOrder order. A failed query yields null, which DownloadOneAlbum
    /// treats like an empty album.
    /// </summary>
    DataTable GetPhotoListByAlbumId(string _albumid)
    {
        try
        {
            return CommonUtility.GetDataTableByAdapter("select PhotoId,Title,DisOrder,ShareWay,SmallImagePath,BigImagePath,PhotoDate,Description from BBPhoto where AlbumId='" + SqlText(_albumid) + "' order by DisOrder");
        }
        catch { }

        return null;
    }
}
