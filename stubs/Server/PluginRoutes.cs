// Stands in for the vendor's plugin feed (PluginUpdateService): GET .../smart-config.xml lists the
// plugin packages (*.zip) in the state folder's plugins/ with the id and version their plugin.xml
// declares, and GET .../<name>.zip serves the package. A smart-config.xml placed in that folder is
// served instead, with "{base}" replaced by this server's address. The app's own update feed is not
// served.
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Xml;

namespace BraroVan.StandInServer;

public sealed partial class StandInServer
{
    private void AddPluginRoutes()
    {
        _routes.Add(r =>
        {
            if (r.Method != "GET" || !r.Path.EndsWith("/smart-config.xml", StringComparison.OrdinalIgnoreCase)) return false;
            string dir = Dir("plugins");
            string given = Path.Combine(dir, "smart-config.xml");
            string xml = File.Exists(given) ? File.ReadAllText(given).Replace("{base}", BaseUrl) : ManifestFromPackages(dir);
            r.Send(200, "application/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
            return true;
        });

        _routes.Add(r =>
        {
            if (r.Method != "GET" || !r.Path.StartsWith("/plugins/", StringComparison.OrdinalIgnoreCase) || !r.Path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)) return false;
            string path = Path.Combine(Dir("plugins"), Safe(Uri.UnescapeDataString(r.Path.Substring(r.Path.LastIndexOf('/') + 1))));
            if (!File.Exists(path)) return false;
            r.Send(200, "application/zip", File.ReadAllBytes(path));
            return true;
        });
    }

    private string ManifestFromPackages(string dir)
    {
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<smartconfig>\n  <plugins>\n");
        foreach (var zip in Directory.GetFiles(dir, "*.zip").OrderBy(x => x, StringComparer.Ordinal))
        {
            try
            {
                using var archive = ZipFile.OpenRead(zip);
                var entry = archive.GetEntry("plugin.xml");
                if (entry == null) continue;
                var doc = new XmlDocument();
                using (var s = entry.Open()) doc.Load(s);
                var root = doc.SelectSingleNode("/plugin") as XmlElement;
                string id = root?.GetAttribute("id") ?? "";
                if (id.Length == 0) continue;
                sb.Append("    <plugin id=\"").Append(SecurityElement.Escape(id)).Append("\" version=\"").Append(SecurityElement.Escape(root!.GetAttribute("version")))
                  .Append("\" url=\"").Append(SecurityElement.Escape(BaseUrl + "/plugins/" + Uri.EscapeDataString(Path.GetFileName(zip)))).Append("\" />\n");
            }
            catch { }
        }
        return sb.Append("  </plugins>\n</smartconfig>\n").ToString();
    }
}
