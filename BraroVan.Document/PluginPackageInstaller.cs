/*
 * Installs a plugin package from a zip by extracting it into a dot-prefixed folder under the
 * plugin root, then checking plugin.xml for its id, minimum host version and assembly ids.
 * Assembly ids are compared against those in the host's editor config. A package that passes is
 * moved into the staging slot for its id. On a fresh install it then goes from staging into the
 * plugin folder and is recorded in the state store. On an upgrade the files stay in staging and
 * the existing entry is marked pending removal. Checked failures come back as InstallResult status
 * codes, and the finally block deletes the extraction folder unless it has already been moved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BraroVan.Document
{
    // Validates and unpacks a plugin .zip (manifest = plugin.xml). Extract → validate → stage → move into
    // <ConfigRoot>\plugins\<id>\.
    internal static class PluginPackageInstaller
    {
        public enum InstallStatus
        {
            Installed,            // fresh install
            Upgraded,             // an existing plugin folder was present
            InvalidPackage,
            MissingPluginId,
            InvalidPluginId,
            AssemblyIdConflict,
            AppTooOld,
            Failed
        }

        /// <summary>
        /// Only one group of fields is filled per result. Ok sets id, name and version. Fail sets
        /// ErrorDetail, plus ConflictAssemblyId or RequiredAppVersion for the two statuses that use
        /// them.
        /// </summary>
        public class InstallResult
        {
            public InstallStatus Status;
            public string PluginId;
            public string DisplayName;
            public string Version;
            public string ErrorDetail;          // developer-facing detail (not localized)
            public string ConflictAssemblyId;   // for AssemblyIdConflict
            public string RequiredAppVersion;   // for AppTooOld
        }

        /// <summary>
        /// editorConfigPath may be null or point to a missing file; the built-in conflict check
        /// then finds nothing and the install goes on.
        /// </summary>
        public static InstallResult Install(string zipPath, string editorConfigPath)
        {
            if (string.IsNullOrEmpty(zipPath) || !File.Exists(zipPath))
                return Fail(InstallStatus.Failed, "Plugin package not found.");

            // This creates ConfigRoot and PluginRoot. That must happen first because the
            // extraction folder is created inside PluginRoot.
            if (!PluginPaths.EnsureCreated())
                return Fail(InstallStatus.Failed, "Plugin directory is not writable.");

            // Extract into a dot folder under the plugin root for validation: the Directory.Move
            // into staging below only works within one filesystem.
            var extractDir = Path.Combine(PluginPaths.PluginRoot, ".install_" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(extractDir);
                try
                {
                    // A corrupt archive or an entry that cannot be written throws here, and the
                    // exception message becomes the InvalidPackage detail.
                    System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, extractDir);
                }
                catch (Exception ex)
                {
                    return Fail(InstallStatus.InvalidPackage, ex.Message);
                }

                var manifestPath = Path.Combine(extractDir, "plugin.xml");
                if (!File.Exists(manifestPath))
                    return Fail(InstallStatus.InvalidPackage, "plugin.xml not found at package root.");

                var doc = new XmlDocument();
                try { doc.Load(manifestPath); }
                catch (XmlException ex) { return Fail(InstallStatus.InvalidPackage, ex.Message); }

                var root = doc.SelectSingleNode("/plugin") as XmlElement;
                if (root == null)
                    return Fail(InstallStatus.InvalidPackage, "Manifest root must be <plugin>.");

                // Only a missing or empty attribute counts as missing. A whitespace-only id gets
                // past this check and is trimmed before the id check.
                var rawId = root.Attributes?["id"]?.Value;
                if (string.IsNullOrEmpty(rawId))
                    return Fail(InstallStatus.MissingPluginId, "<plugin id=\"…\"> attribute is required.");

                var id = rawId.Trim();
                if (!PluginStartupActions.IsSafePluginId(id))
                    return Fail(InstallStatus.InvalidPluginId, "Plugin id must be 1–64 chars: letters, digits, dash, underscore.");

                // The display name falls back to the id; version stays null when the attribute is
                // absent.
                var name = root.Attributes?["name"]?.Value ?? id;
                var version = root.Attributes?["version"]?.Value;
                var minAppVersion = root.Attributes?["minAppVersion"]?.Value;

                var nameNodes = doc.SelectNodes("/plugin/assembly/name");
                if (nameNodes == null || nameNodes.Count == 0)
                    return Fail(InstallStatus.InvalidPackage, "Manifest must declare at least one <assembly><name>.");

                // minAppVersion gate (host version = the entry assembly's version).
                if (!string.IsNullOrEmpty(minAppVersion))
                {
                    // Version.TryParse needs two to four numeric parts. For example, "2.1" parses,
                    // but "2" does not and gives InvalidPackage.
                    if (!Version.TryParse(minAppVersion, out var required))
                        return Fail(InstallStatus.InvalidPackage, $"minAppVersion '{minAppVersion}' is not a valid version string.");

                    var hostVersion = GetHostVersion();
                    if (hostVersion != null && hostVersion < required)
                    {
                        var fail = Fail(InstallStatus.AppTooOld, $"Plugin requires host {required}; this build is {hostVersion}.");
                        fail.RequiredAppVersion = required.ToString();
                        return fail;
                    }
                }

                // Reject if any declared assembly id collides with a built-in (any plugin).
                if (TryFindBuiltinConflict(editorConfigPath, nameNodes, out var conflictId))
                {
                    var fail = Fail(InstallStatus.AssemblyIdConflict,
                        $"Assembly id '{conflictId}' is already declared by a built-in plugin.");
                    fail.ConflictAssemblyId = conflictId;
                    return fail;
                }

                // Stage the candidate files in the staging folder for <id>.
                var stagedRoot = PluginStartupActions.GetStagingFolder(id);
                // A staging folder left from an earlier attempt is cleared here. Otherwise
                // Directory.Move would fail because the target already exists.
                if (Directory.Exists(stagedRoot))
                {
                    try { Directory.Delete(stagedRoot, recursive: true); }
                    catch (Exception ex) { return Fail(InstallStatus.Failed, "Could not clear staging: " + ex.Message); }
                }

                try
                {
                    var stagingParent = Path.GetDirectoryName(stagedRoot);
                    Directory.CreateDirectory(stagingParent!);
                    // Move the extracted dir into the staging slot.
                    Directory.Move(extractDir, stagedRoot);
                    // Clearing the path tells the finally block the folder now lives at stagedRoot
                    // and must not be deleted.
                    extractDir = null; // ownership transferred — don't clean up in finally
                }
                catch (Exception ex)
                {
                    return Fail(InstallStatus.Failed, "Could not stage package: " + ex.Message);
                }

                var pluginTargetDir = PluginPaths.GetPluginFolder(id);
                // The choice between fresh install and upgrade rests only on whether the target
                // plugin folder exists.
                var wasExisting = Directory.Exists(pluginTargetDir);

                var state = new PluginStateStore();
                state.Load();

                if (!wasExisting)
                {
                    // Fresh install: move into place, record in the registry.
                    try { Directory.Move(stagedRoot, pluginTargetDir); }
                    catch (Exception ex) { return Fail(InstallStatus.Failed, "Could not commit install: " + ex.Message); }

                    // The registry entry is written only after the move succeeds, so a failed move
                    // leaves the state store unchanged.
                    state.RecordInstall(id, "thirdparty");
                    state.Save();
                    return Ok(InstallStatus.Installed, id, name, version);
                }

                // Upgrade: flag the existing plugin as pending removal and record the new install.
                state.MarkPendingRemoval(id, "thirdparty");
                // The upgrade path does not touch the existing plugin folder; the new files stay
                // in staging.
                state.RecordInstall(id, "thirdparty");
                var entry = state.GetEntry(id);
                // PendingRemoval is set on the entry after RecordInstall, so the saved entry has
                // the flag whatever RecordInstall stores.
                if (entry != null)
                    entry.PendingRemoval = true;
                state.Save();
                return Ok(InstallStatus.Upgraded, id, name, version);
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the result already being
                // returned.
                if (extractDir != null)
                {
                    try { if (Directory.Exists(extractDir)) Directory.Delete(extractDir, recursive: true); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// A missing or unloadable editor config gives false, not a failure. Ids are compared
        /// ordinally and case-sensitively, so "PDF" does not match "pdf". Only the first colliding
        /// id is reported.
        /// </summary>
        private static bool TryFindBuiltinConflict(string editorConfigPath, XmlNodeList newAssemblies, out string conflictId)
        {
            conflictId = null;
            if (string.IsNullOrEmpty(editorConfigPath) || !File.Exists(editorConfigPath))
                return false;

            XmlDocument manifest;
            try { manifest = new XmlDocument(); manifest.Load(editorConfigPath); }
            catch { return false; }

            var builtinIds = new HashSet<string>(StringComparer.Ordinal);
            var builtinNodes = manifest.SelectNodes("/usercontrol/assembly/name");
            if (builtinNodes != null)
            {
                foreach (XmlNode builtinNode in builtinNodes)
                {
                    var builtinId = builtinNode.Attributes?["id"]?.Value;
                    if (builtinId != null) builtinIds.Add(builtinId);
                }
            }

            foreach (XmlNode assemblyNode in newAssemblies)
            {
                var id = assemblyNode.Attributes?["id"]?.Value;
                // Assembly name elements without an id are skipped rather than rejected.
                if (string.IsNullOrEmpty(id)) continue;
                if (builtinIds.Contains(id))
                {
                    conflictId = id;
                    return true;
                }
            }
            return false;
        }

        private static Version? GetHostVersion()
        {
            try
            {
                var v = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;
                if (v == null || v == new Version(1, 0, 0, 0)) return null; // dev build / unknown — skip the gate
                return v;
            }
            catch { return null; }
        }

        private static InstallResult Fail(InstallStatus status, string detail)
            => new InstallResult { Status = status, ErrorDetail = detail };

        private static InstallResult Ok(InstallStatus status, string id, string name, string version)
            => new InstallResult { Status = status, PluginId = id, DisplayName = name, Version = version };
    }
}
