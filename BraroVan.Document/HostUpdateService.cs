/*
 * Wraps Velopack's update manager around a fixed web feed to check for, download and apply newer
 * releases. One path is in two steps: CheckLatestAsync stores the manager and found release with
 * the download flag cleared, and DownloadStagedAsync then fetches that release and sets the flag.
 * RunAsync checks and downloads in a single call. The static fields are shared by these calls and
 * ApplyAndRestart, and most failures come back as null or do nothing.
 */
using Velopack;
using Velopack.Sources;

namespace BraroVan.Document
{
    /// <summary>
    /// Velopack 更新服务。
    /// 检查 / 下载 / 应用新版本安装包。
    /// </summary>
    internal static class HostUpdateService
    {
        private const string UpdateFeedUrl = "https://upgrade.example/smart-assistant/app/";

        /// <summary>
        /// Kept from the last check so that download and apply use the same manager that found the
        /// release.
        /// </summary>
        private static UpdateManager? _mgr;
        /// <summary>
        /// Replaced by every successful check, so a newer check overrides an earlier staged
        /// release.
        /// </summary>
        private static UpdateInfo? _staged;
        /// <summary>True once the staged release has been downloaded.</summary>
        private static bool _downloaded;

        /// <summary>
        /// After CheckLatestAsync alone this is false, because _staged is set but _downloaded was
        /// reset.
        /// </summary>
        public static bool HasStagedUpdate => _staged is not null && _downloaded;

        /// <summary>读取当前安装的版本号（用于设置弹窗显示）。</summary>
        public static string? GetInstalledVersion()
        {
            try
            {
                var mgr = new UpdateManager(new SimpleWebSource(UpdateFeedUrl));
                // Null when not running from a Velopack install.
                return mgr.IsInstalled ? mgr.CurrentVersion?.ToString() : null;
            }
            catch (Exception) { /* 静默失败 */ }
            return null;
        }

        /// <summary>判定当前是否为已安装版本（非安装模式不可自更新）。</summary>
        public static bool IsInstalledBuild()
        {
            try { return new UpdateManager(new SimpleWebSource(UpdateFeedUrl)).IsInstalled; }
            catch { return false; }
        }

        /// <summary>
        /// 仅检查：返回最新版本号，不下载。
        /// 非安装模式 / 已最新 / 失败均返回 null。
        /// </summary>
        public static async Task<string?> CheckLatestAsync()
        {
            try
            {
                var mgr = new UpdateManager(new SimpleWebSource(UpdateFeedUrl));
                if (!mgr.IsInstalled) return null;
                var info = await mgr.CheckForUpdatesAsync().ConfigureAwait(false);
                // Null means no newer release, and any earlier staged state is kept.
                if (info is null) return null;
                // Stores the manager and release before anything is downloaded; HasStagedUpdate
                // stays false until DownloadStagedAsync has fetched it.
                _mgr = mgr;
                _staged = info;
                _downloaded = false;
                return info.TargetFullRelease?.Version?.ToString();
            }
            catch (Exception)
            {
                // 静默失败
                return null;
            }
        }

        /// <summary>
        /// 下载已检查到的最新版本。
        /// 须先调用 CheckLatestAsync。
        /// </summary>
        public static async Task DownloadStagedAsync()
        {
            var mgr = _mgr; var info = _staged;
            // With no prior successful check this returns without downloading, and the flag stays
            // unchanged.
            if (mgr is null || info is null) return;
            // Exceptions are not caught here, so they reach the caller and _downloaded stays
            // false.
            await mgr.DownloadUpdatesAsync(info, null, default).ConfigureAwait(false);
            _downloaded = true;
        }

        /// <summary>
        /// 检查并下载新版本。返回所检查到的最新版本号，
        /// 不可用（非安装 / 无更新 / 失败）返回 null。
        /// </summary>
        public static async Task<string?> RunAsync(CancellationToken ct)
        {
            try
            {
                var source = new SimpleWebSource(UpdateFeedUrl);
                var mgr = new UpdateManager(source);

                if (!mgr.IsInstalled)
                    return null; // 非安装模式，跳过

                var info = await mgr.CheckForUpdatesAsync().ConfigureAwait(false);
                if (info is null) return null;

                // A token cancelled during the check stops the method before any download starts.
                if (ct.IsCancellationRequested) return null;

                await mgr.DownloadUpdatesAsync(info, null, ct).ConfigureAwait(false);
                // Set only after the download finishes, so a failed or cancelled download leaves
                // earlier state untouched.
                _mgr = mgr; _staged = info; _downloaded = true;
                return info.TargetFullRelease?.Version?.ToString();
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (Exception)
            {
                // 更新静默失败，不影响主应用
                return null;
            }
        }

        /// <summary>应用已下载的更新并重启应用。仅在 HasStagedUpdate 为 true 时调用。</summary>
        public static void ApplyAndRestart()
        {
            var mgr = _mgr; var info = _staged;
            // _downloaded is not checked here, so callers must check HasStagedUpdate first.
            if (mgr is null || info is null) return;
            try
            {
                // Failures are swallowed, so the app keeps running on the current version.
                mgr.ApplyUpdatesAndRestart(info.TargetFullRelease);
            }
            catch (Exception)
            {
                // 静默失败
            }
        }
    }
}
