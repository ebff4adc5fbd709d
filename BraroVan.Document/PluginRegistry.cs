using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BraroVan.Document
{
    // Holds the merged plugin set: the built-ins from editorConfig.xml plus plugins found in
    // ConfigRoot\plugins (or bundled-plugins for Store builds).
    internal class PluginInfo
    {
        public string Id { get; set; }                          // file-type id, the toggle key
        public string Name { get; set; }
        public string Version { get; set; }
        public PluginSource Source { get; set; }
        public bool IsCore { get; set; }
        public string BaseDirectory { get; set; }               // third-party package root; null for built-ins
        public XmlNode FileTypeXml { get; set; }                // its source in the merged manifest
        public List<XmlNode> RequiredAssemblies { get; set; } = new List<XmlNode>();
        public bool Blocked { get; set; }                       // blacklist verdict
        public string BlockedReason { get; set; }

        // License gating. RequiredFeature is the feature id the plugin's optional
        // <license required="true" feature="X"/> manifest element declared (null = no requirement).
        // LicenseStatus is resolved at load from PluginRegistry.License.
        public string RequiredFeature { get; set; }
        public PluginLicenseStatus LicenseStatus { get; set; }
        public string LicenseBuyUrl { get; set; }   // manifest buy page
    }

    /// <summary>
    /// Rebuilt from scratch by Load. Every verdict (blocked, licensed, enabled) is computed on each
    /// load and never persisted here, apart from the user's toggles in State.
    /// </summary>
    internal class PluginRegistry
    {
        public PluginStateStore State { get; private set; } = new PluginStateStore();
        public List<PluginInfo> All { get; private set; } = new List<PluginInfo>();
        public PluginStringOverlay StringOverlay { get; private set; } = new PluginStringOverlay();
        public PluginBlacklistStore Blacklist { get; private set; } = new PluginBlacklistStore();
        public LicenseStore License { get; private set; } = new LicenseStore();

        // The host editorConfig path the built-ins were loaded from.
        public string EditorConfigPath { get; private set; }

        // Plugin ids that are permanent core and cannot be disabled.
        private static readonly HashSet<string> CoreBuiltins = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "disk", "text", "image", "web", "office", "pdf", "zip", "media", "others"
        };

        public void Load(string editorConfigPath)
        {
            EditorConfigPath = editorConfigPath;

            State.Load();
            All = new List<PluginInfo>();
            StringOverlay = new PluginStringOverlay();
            Blacklist = new PluginBlacklistStore();
            Blacklist.Load();
            License = new LicenseStore();
            License.Load();

            // Built-ins from editorConfig.xml (built-in plugins may declare strings too)
            LoadBuiltins(editorConfigPath);

            // Plugins: Store-channel builds load from the in-package bundled-plugins/ tree and
            // never scan ConfigRoot\plugins; every other channel uses ConfigRoot\plugins.
            if (BuildChannel.IsStore)
                LoadBundled();
            else
                LoadThirdParty();

            // Blacklist and license checks run after every source has been loaded, so built-ins
            // get the same treatment as third-party plugins.
            ApplyBlacklist();
            ApplyLicenseStatus();

            // Expose the string overlay to PluginLabels
            PluginLabels.ActiveOverlay = StringOverlay;
        }

        // Tags every loaded plugin with its license status: NotRequired / Licensed / Unlicensed /
        // Expired. Applies uniformly -- a core/built-in plugin carrying a requirement is gated too.
        private void ApplyLicenseStatus()
        {
            foreach (var p in All)
            {
                if (p == null) continue;
                // A plugin with no required feature is never gated, whatever the license state is.
                if (string.IsNullOrEmpty(p.RequiredFeature)) { p.LicenseStatus = PluginLicenseStatus.NotRequired; continue; }
                if (License.HasEntitlement(p.RequiredFeature)) { p.LicenseStatus = PluginLicenseStatus.Licensed; continue; }
                // Expiry of the whole license decides between Expired and Unlicensed. A plugin
                // whose feature is missing from a valid license is Unlicensed.
                p.LicenseStatus = License.IsExpired ? PluginLicenseStatus.Expired : PluginLicenseStatus.Unlicensed;
            }
        }

        // Tag each plugin with its blacklist verdict. Third-party plugins are checked by their folder
        // name; built-ins and bundled plugins by their file-type id.
        private void ApplyBlacklist()
        {
            foreach (var p in All)
            {
                if (p == null) continue;
                string plugID;
                // Third-party plugins are keyed by folder name, which is the package id used at
                // install. Their file-type Id can differ from it, and several file types share one
                // folder.
                if (p.Source == PluginSource.ThirdParty && !string.IsNullOrEmpty(p.BaseDirectory))
                    plugID = Path.GetFileName(p.BaseDirectory);
                else
                    plugID = p.Id;
                if (string.IsNullOrEmpty(plugID)) continue;
                var (blocked, reason) = Blacklist.Check(plugID, p.Version);
                if (blocked) { p.Blocked = true; p.BlockedReason = reason; }
            }
        }

        private void LoadBuiltins(string editorConfigPath)
        {
            if (!File.Exists(editorConfigPath)) return;
            var doc = new XmlDocument();
            // Unlike third-party manifests, a malformed editorConfig throws out of Load.
            doc.Load(editorConfigPath);

            // Index assembly nodes by id from this manifest itself
            var assembliesById = new Dictionary<string, XmlNode>(StringComparer.OrdinalIgnoreCase);
            var builtinAssemblies = doc.SelectNodes("/usercontrol/assembly/name");
            if (builtinAssemblies != null)
            {
                foreach (XmlNode a in builtinAssemblies)
                {
                    var id = a.Attributes?["id"]?.Value;
                    // If an id appears twice, the later node wins. Ids are matched
                    // case-insensitively here, but ordinal in the installer's conflict check.
                    if (!string.IsNullOrEmpty(id)) assembliesById[id] = a;
                }
            }

            var fileTypes = doc.SelectNodes("/usercontrol/fileType/*");
            if (fileTypes == null) return;

            foreach (XmlNode ft in fileTypes)
            {
                if (ft.NodeType != XmlNodeType.Element) continue;
                var pi = new PluginInfo
                {
                    Id = ft.Name,
                    Name = ResolveDisplayName(ft),
                    Source = PluginSource.Builtin,
                    IsCore = CoreBuiltins.Contains(ft.Name),
                    FileTypeXml = ft,
                };
                CollectAssemblies(ft, assembliesById, pi.RequiredAssemblies);
                All.Add(pi);
            }
        }

        private void LoadThirdParty() => EnumeratePluginFolders(PluginPaths.PluginRoot, PluginSource.ThirdParty);

        private void LoadBundled() => EnumeratePluginFolders(PluginPaths.BundledPluginRoot, PluginSource.Bundled);

        private void EnumeratePluginFolders(string root, PluginSource source)
        {
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return;

            foreach (var dir in Directory.GetDirectories(root))
            {
                // Folder names starting with a dot are skipped, so hidden or in-progress folders
                // are never loaded as plugins.
                if (Path.GetFileName(dir).StartsWith(".", StringComparison.Ordinal)) continue; // skip hidden / staging
                var manifestPath = Path.Combine(dir, "plugin.xml");
                if (!File.Exists(manifestPath)) continue;

                try
                {
                    var doc = new XmlDocument();
                    doc.Load(manifestPath);
                    var root2 = doc.SelectSingleNode("/plugin") as XmlElement;
                    if (root2 == null) continue;

                    // Optional string overlay loaded before filetypes (entries are independent of any single fileType)
                    LoadStringsBlock(doc);

                    // Optional license requirement -- soft gate; never blocks load.
                    var requiredFeature = ReadRequiredFeature(doc);
                    var licenseBuyUrl = ReadLicenseBuyUrl(doc);

                    var name = root2.Attributes?["name"]?.Value ?? Path.GetFileName(dir);
                    var version = root2.Attributes?["version"]?.Value;

                    var assembliesById = new Dictionary<string, XmlNode>(StringComparer.OrdinalIgnoreCase);
                    var assemblyNodes = doc.SelectNodes("/plugin/assembly/name");
                    if (assemblyNodes != null)
                    {
                        foreach (XmlNode a in assemblyNodes)
                        {
                            var id = a.Attributes?["id"]?.Value;
                            if (!string.IsNullOrEmpty(id)) assembliesById[id] = a;
                        }
                    }

                    var fileTypes = doc.SelectNodes("/plugin/fileType/*");
                    // One manifest yields one PluginInfo per fileType child. All of them share the
                    // plugin's name, version and license settings.
                    if (fileTypes == null) continue;

                    foreach (XmlNode ft in fileTypes)
                    {
                        if (ft.NodeType != XmlNodeType.Element) continue;
                        var pi = new PluginInfo
                        {
                            Id = ft.Name,
                            Name = name,
                            Version = version,
                            Source = source,
                            IsCore = false,
                            BaseDirectory = source == PluginSource.Bundled ? null : dir,
                            FileTypeXml = ft,
                            RequiredFeature = requiredFeature,
                            LicenseBuyUrl = licenseBuyUrl,
                        };
                        CollectAssemblies(ft, assembliesById, pi.RequiredAssemblies);
                        All.Add(pi);
                    }
                }
                catch { /* ignore bad third-party manifests */ }
            }
        }

        public bool IsEnabled(PluginInfo p)
        {
            if (p == null) return false;
            // Core plugins are always enabled. This check comes before the blacklist and license
            // checks, so it overrides both.
            if (p.IsCore) return true;
            if (p.Blocked) return false;          // blacklisted — forced off, ahead of any user setting
            if (!string.IsNullOrEmpty(p.RequiredFeature) && p.LicenseStatus != PluginLicenseStatus.Licensed) return false; // unlicensed gate
            // Plugins with no saved state are enabled by default.
            return State.IsEnabled(p.Id, defaultEnabled: true);
        }

        public void SetEnabled(PluginInfo p, bool enabled)
        {
            // Core plugins ignore toggles, which matches IsEnabled always returning true for them.
            if (p == null || p.IsCore) return;
            State.SetEnabled(p.Id, enabled, SourceLabel(p.Source));
        }

        private static string SourceLabel(PluginSource source)
        {
            switch (source)
            {
                case PluginSource.Builtin: return "builtin";
                case PluginSource.Bundled: return "bundled";
                default:                   return "thirdparty";
            }
        }

        /// <summary>
        /// Build a single editorConfig-shaped XmlDocument containing all enabled plugins merged
        /// in load order: each plugin's declared assemblies (deduped by id) and its fileType.
        /// </summary>
        public XmlDocument ComposeMergedXml()
        {
            var merged = new XmlDocument();
            var decl = merged.CreateXmlDeclaration("1.0", "utf-8", null);
            merged.AppendChild(decl);
            var root = merged.CreateElement("usercontrol");
            merged.AppendChild(root);
            var assemblyContainer = merged.CreateElement("assembly");
            root.AppendChild(assemblyContainer);
            var fileTypeContainer = merged.CreateElement("fileType");
            root.AppendChild(fileTypeContainer);

            var seenAssemblyIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var p in All)
            {
                if (!IsEnabled(p)) continue;
                foreach (XmlNode asm in p.RequiredAssemblies)
                {
                    var id = asm.Attributes?["id"]?.Value;
                    // The first enabled plugin to declare an assembly id keeps it. Later
                    // declarations of the same id are dropped, so the order of All decides which
                    // definition wins.
                    if (string.IsNullOrEmpty(id) || !seenAssemblyIds.Add(id)) continue;
                    var imported = merged.ImportNode(asm, deep: true);
                    assemblyContainer.AppendChild(imported);
                }
                if (p.FileTypeXml != null)
                {
                    var imported = merged.ImportNode(p.FileTypeXml, deep: true);
                    fileTypeContainer.AppendChild(imported);
                }
            }

            return merged;
        }

        public void ApplyBaseDirectories(EditorList editor)
        {
            // assemblyId -> baseDir, from third-party plugins only
            var dirsByAssemblyId = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in All)
            {
                if (p.Source != PluginSource.ThirdParty) continue;
                if (!IsEnabled(p)) continue;
                if (string.IsNullOrEmpty(p.BaseDirectory)) continue;
                foreach (XmlNode asm in p.RequiredAssemblies)
                {
                    var id = asm.Attributes?["id"]?.Value;
                    // When two third-party plugins share an assembly id, the later one's folder
                    // overwrites the earlier, which is the opposite of the first-wins rule in
                    // ComposeMergedXml.
                    if (!string.IsNullOrEmpty(id)) dirsByAssemblyId[id] = p.BaseDirectory;
                }
            }
            editor.ApplyBaseDirectories(dirsByAssemblyId);
        }

        // Reads the optional <license required="true" feature="X"/> element from <plugin>.
        // Returns the feature id only when the element is present, required="true" (case-insensitive),
        // and carries a non-empty feature attribute; null otherwise.
        private static string ReadRequiredFeature(XmlDocument doc)
        {
            var license = doc.SelectSingleNode("/plugin/license");
            if (license == null) return null;
            if (!string.Equals(license.Attributes?["required"]?.Value, "true", StringComparison.OrdinalIgnoreCase)) return null;
            var feature = license.Attributes?["feature"]?.Value;
            return !string.IsNullOrEmpty(feature) ? feature : null;
        }

        // Reads <license buyUrl="..."/> -- the plugin's own buy/renew page. Null when absent/blank.
        private static string ReadLicenseBuyUrl(XmlDocument doc)
        {
            var url = doc.SelectSingleNode("/plugin/license")?.Attributes?["buyUrl"]?.Value;
            return !string.IsNullOrWhiteSpace(url) ? url.Trim() : null;
        }

        // Reads <plugin><strings><s key="X" resx="Y"/></strings></plugin> and appends to overlay.
        private void LoadStringsBlock(XmlDocument doc)
        {
            var entries = doc.SelectNodes("/plugin/strings/s");
            if (entries == null) return;
            foreach (XmlNode node in entries)
            {
                if (node.NodeType != XmlNodeType.Element) continue;
                var attrs = node.Attributes;
                if (attrs == null) continue;
                var key = attrs["key"]?.Value;
                if (string.IsNullOrEmpty(key)) continue;
                foreach (XmlAttribute a in attrs)
                {
                    // The key attribute is skipped in any casing. Every other attribute is taken
                    // as a localized value for that key.
                    if (string.Equals(a.Name, "key", StringComparison.OrdinalIgnoreCase)) continue;
                    // attribute name = resx suffix (e.g., "resx", "resx.zh-CN", "resx.x-test")
                    StringOverlay.Add(key, a.Name, a.Value);
                }
            }
        }

        // Collect only the assemblies actually referenced by this fileType's assemblyid entries
        private static void CollectAssemblies(XmlNode fileTypeElement,
                                              Dictionary<string, XmlNode> assembliesById,
                                              List<XmlNode> output)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlNode child in fileTypeElement.ChildNodes)
            {
                // Each child of the fileType can name an assemblyid. An id that no assembly
                // declares is dropped silently.
                var asmId = child.Attributes?["assemblyid"]?.Value;
                if (string.IsNullOrEmpty(asmId) || !seen.Add(asmId)) continue;
                if (assembliesById.TryGetValue(asmId, out var asm))
                    output.Add(asm);
            }
        }

        private static string ResolveDisplayName(XmlNode fileTypeElement)
        {
            // Prefer docType attribute (e.g., "Text file") if present; fallback to element name.
            var docType = fileTypeElement.Attributes?["docType"]?.Value;
            if (!string.IsNullOrEmpty(docType)) return PluginLabels.Resolve(docType);
            return fileTypeElement.Name;
        }
    }
}
