/*
 * Supplies a short list of well-known cities paired with IANA time zone ids. Each city is named in
 * Chinese when the UI language is Chinese and in English otherwise.
 */
using System;
using System.Collections.Generic;

namespace BraroVan.Document.Services
{
    public static class TimeZoneCatalog
    {
        /// <summary>
        /// Each entry holds an English name, a Chinese name and an IANA zone id; Common returns
        /// them in this order.
        /// </summary>
        static readonly (string en, string zh, string tz)[] _all =
        {
            ("New York", "纽约", "America/New_York"),
            ("Los Angeles", "洛杉矶", "America/Los_Angeles"),
            ("Chicago", "芝加哥", "America/Chicago"),
            ("Toronto", "多伦多", "America/Toronto"),
            ("São Paulo", "圣保罗", "America/Sao_Paulo"),
            ("London", "伦敦", "Europe/London"),
            ("Paris", "巴黎", "Europe/Paris"),
            ("Berlin", "柏林", "Europe/Berlin"),
            ("Moscow", "莫斯科", "Europe/Moscow"),
            ("Dubai", "迪拜", "Asia/Dubai"),
            ("Mumbai", "孟买", "Asia/Kolkata"),
            ("Beijing", "北京", "Asia/Shanghai"),
            ("Hong Kong", "香港", "Asia/Hong_Kong"),
            ("Singapore", "新加坡", "Asia/Singapore"),
            ("Tokyo", "东京", "Asia/Tokyo"),
            ("Sydney", "悉尼", "Australia/Sydney"),
            ("Auckland", "奥克兰", "Pacific/Auckland"),
        };

        public static List<(string name, string tz)> Common
        {
            get
            {
                // The culture is checked on each get and a new list is built, so a UI language
                // change shows up on the next read and callers may change the returned list
                // freely.
                bool zh = System.Globalization.CultureInfo.CurrentUICulture
                    .TwoLetterISOLanguageName.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
                var list = new List<(string name, string tz)>(_all.Length);
                foreach (var (en, zhName, tz) in _all)
                    list.Add((zh ? zhName : en, tz));
                return list;
            }
        }
    }
}
