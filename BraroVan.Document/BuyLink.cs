using BelmeTra.Common;
using System;

namespace BraroVan.Document;

/// <summary>
/// 构造器件「购买」按钮的目标链接——指向商店。
///   · <see cref="StoreHome"/> 拿店铺首页
///   · <see cref="ForFeature"/> 按器件能力拼搜索深链
/// </summary>
internal static class BuyLink
{
    /// <summary>商店首页。<paramref name="storeUrl"/> 为空（没配）则返回 null。</summary>
    public static string StoreHome(string storeUrl)
    {
        var u = Normalize(storeUrl);
        return u.Length > 0 ? u : null;
    }

    /// <summary>
    /// 按器件能力拼深链：store + /search?q=feature（URL 编码）；
    /// feature 为空则退化为商店首页。store 为空返回 null。
    /// </summary>
    public static string ForFeature(string storeUrl, string feature)
    {
        var u = Normalize(storeUrl);
        if (u.Length == 0) return null;
        if (string.IsNullOrWhiteSpace(feature)) return u;
        // The feature is trimmed and then URL-escaped, so "a b" becomes "a%20b" in the query.
        return u + "/search?q=" + Uri.EscapeDataString(feature.Trim());
    }

    /// <summary>补全协议、去掉尾部斜杠，便于拼接。空输入返回空串。</summary>
    private static string Normalize(string url)
    {
        var u = (url ?? string.Empty).Trim();
        if (u.Length == 0) return string.Empty;
        if (!u.Contains("://")) u = "https://" + u;
        return u.TrimEnd('/');
    }
}
