using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace BraroVan.Document
{
    // Reads the plugin feed (smart-config.xml) and installs packages from it.
    // Feed: <... ><plugin id="records" version="1.2.0" url="records-1.2.0.zip"/>...</...>;
    // a relative url is taken relative to the feed.
    internal static class PluginUpdateService
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>What the last UpgradeOneAsync did, for traces and messages.</summary>
        public static string LastStatus { get; private set; }

        /// <summary>Plugin id -> (version, absolute download url) from the first upgrade URL that
        /// answers with a feed. Each URL is the feed itself (*.xml) or the folder holding
        /// smart-config.xml. Empty when none answers.</summary>
        public static async Task<Dictionary<string, (string Ver, string Url)>> FetchPluginManifestAsync(List<string> upgradeUrls, CancellationToken ct)
        {
            var feed = new Dictionary<string, (string Ver, string Url)>(StringComparer.OrdinalIgnoreCase);
            if (upgradeUrls == null) return feed;
            foreach (var u in upgradeUrls)
            {
                if (string.IsNullOrWhiteSpace(u)) continue;
                ct.ThrowIfCancellationRequested();
                var manifestUrl = new Uri(u.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? u : u.TrimEnd('/') + "/smart-config.xml");
                try
                {
                    var resp = await _http.GetAsync(manifestUrl, ct).ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) continue;
                    var doc = new XmlDocument();
                    doc.LoadXml(await resp.Content.ReadAsStringAsync().ConfigureAwait(false));
                    foreach (XmlElement p in doc.SelectNodes("//plugin"))
                    {
                        var id = p.GetAttribute("id");
                        var url = p.GetAttribute("url");
                        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(url)) continue;
                        feed[id] = (p.GetAttribute("version"), new Uri(manifestUrl, url).ToString());
                    }
                    if (feed.Count > 0) return feed;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException)) { }
            }
            return feed;
        }

        /// <summary>Downloads the package and installs it (a present plugin is staged as an upgrade
        /// that applies at the next start). True when installed or staged.</summary>
        public static async Task<bool> UpgradeOneAsync(string url, string editorConfigPath, CancellationToken ct)
        {
            var zip = Path.Combine(Path.GetTempPath(), "plugin_" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                using (var resp = await _http.GetAsync(url, ct).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode)
                    {
                        LastStatus = "Download failed: HTTP " + (int)resp.StatusCode;
                        return false;
                    }
                    File.WriteAllBytes(zip, await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                }
                var result = PluginPackageInstaller.Install(zip, editorConfigPath);
                LastStatus = result.Status + (string.IsNullOrEmpty(result.ErrorDetail) ? "" : ": " + result.ErrorDetail);
                return result.Status == PluginPackageInstaller.InstallStatus.Installed
                    || result.Status == PluginPackageInstaller.InstallStatus.Upgraded;
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                LastStatus = "Download failed: " + ex.Message;
                return false;
            }
            finally
            {
                try { File.Delete(zip); } catch { }
            }
        }
    }
}
