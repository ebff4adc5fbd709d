using BelmeTra.Common.Api;
using BelmeTra.Common.Settings;

namespace BraroVan.Document
{
    /// <summary>
    /// 后台同步 License ApiKey。
    ///
    /// 流程：
    /// 1. 拿 BelmeTraSettings 中存储的 AccessToken
    /// 2. 调 AuthApiClient.GetApiKeyAsync(token)
    /// 3. 成功 → 写入 LicenseStore.ApiKey
    /// 4. 失败 → 静默跳过（保持当前 ApiKey）
    /// </summary>
    internal static class LicenseApiKeySync
    {
        /// <summary>
        /// 尝试从 Server 拉取最新 ApiKey 并写入本地存储。
        /// </summary>
        /// <returns>true 表示 ApiKey 被更新；false 表示未更新（无 token / 网络失败 / ApiKey 未变）</returns>
        public static async Task<bool> RunAsync(CancellationToken ct)
        {
            try
            {
                var settings = BelmeTraSettings.Load();
                // With no stored settings or no valid token the server is never contacted and the
                // local key stays as it is.
                if (settings == null || !settings.HasValidToken)
                    return false;

                string? newApiKey;
                using (var client = new AuthApiClient(settings.AuthApiUrl))
                {
                    newApiKey = await client.GetApiKeyAsync(settings.AccessToken!, ct).ConfigureAwait(false);
                }

                // A blank reply from the server never overwrites the stored key.
                if (string.IsNullOrWhiteSpace(newApiKey))
                    return false;

                var store = new LicenseStore();
                store.Load();
                // Ordinal comparison, so a key that differs only in case still counts as changed
                // and is saved.
                if (string.Equals(store.ApiKey, newApiKey, StringComparison.Ordinal))
                    return false; // 未变化

                store.ApiKey = newApiKey;
                // The result of Save is the return value, so a failed write reports false even
                // though the key changed in memory.
                return store.Save();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>便捷查询接口：当前是否持有有效 SSO token（用于 UI 显示状态）。</summary>
        public static bool HasSsoSession()
        {
            try
            {
                return BelmeTraSettings.Load()?.HasValidToken ?? false;
            }
            catch
            {
                return false;
            }
        }
    }
}
