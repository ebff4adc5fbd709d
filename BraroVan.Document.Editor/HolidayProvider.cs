/*
 * Builds a date-to-name holiday table for a year. Any culture whose name starts with "zh" gets
 * Chinese holidays, and every other culture, null included, gets a set of US holidays. Each table
 * is built once per language and year and then served from a locked cache, which GetHolidayName
 * also reads. GetLunarDayLabel bypasses the cache and labels a single date by its lunar day or
 * month.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BraroVan.Document.Editor;

/// <summary>
/// Small, dependency-free holiday calendar.
/// Not exhaustive (no regional/lunar-variant edge cases) — it covers the
/// major fixed, floating, and Lunar-New-Year-derived holidays.
/// </summary>
public static class HolidayProvider
{
    /// <summary>
    /// Keys look like "zh|2025" or "en|2025", and entries are never removed, so one table stays per
    /// language and year requested.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<DateTime, string>> _cache = new();

    public static IReadOnlyDictionary<DateTime, string> GetHolidays(int year, CultureInfo culture)
    {
        bool zh = culture != null && culture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
        string key = (zh ? "zh" : "en") + "|" + year;
        // The lock makes check, build and store a single step, so concurrent callers never build
        // the same key twice or corrupt the dictionary.
        lock (_cache)
        {
            if (_cache.TryGetValue(key, out var hit)) return hit;
            var built = zh ? BuildChinese(year) : BuildWestern(year);
            _cache[key] = built;
            return built;
        }
    }

    /// <summary>
    /// Looks up date.Date, so a time-of-day part does not stop a match against the midnight keys.
    /// </summary>
    public static string? GetHolidayName(DateTime date, CultureInfo culture)
        => GetHolidays(date.Year, culture).TryGetValue(date.Date, out var name) ? name : null;

    private static Dictionary<DateTime, string> BuildChinese(int year)
    {
        var dict = new Dictionary<DateTime, string>();
        void Add(DateTime? date, string name)
        {
            // Null dates from failed conversions are skipped, and the first name stored for a date
            // wins, so call order decides which name is kept on a clash.
            if (date.HasValue && !dict.ContainsKey(date.Value.Date)) dict[date.Value.Date] = name;
        }

        Add(new DateTime(year, 1, 1), "元旦");
        Add(new DateTime(year, 5, 1), "劳动节");
        Add(new DateTime(year, 10, 1), "国庆节");
        Add(QingMing(year), "清明节");

        var spring = FromLunar(year, 1, 1);
        Add(spring, "春节");
        if (spring.HasValue) Add(spring.Value.AddDays(-1), "除夕");
        Add(FromLunar(year, 5, 5), "端午节");
        Add(FromLunar(year, 8, 15), "中秋节");

        return dict;
    }

    private static DateTime? FromLunar(int year, int lunarMonth, int lunarDay)
    {
        try
        {
            var cal = new ChineseLunisolarCalendar();
            int leap = cal.GetLeapMonth(year);
            int m = lunarMonth;
            // The calendar numbers months 1–13 in a leap year, placing the leap month right after
            // the month it repeats. With GetLeapMonth = 7, lunar month 8 becomes 9 while month 5
            // stays 5.
            if (leap > 0 && m >= leap) m += 1;
            return cal.ToDateTime(year, m, lunarDay, 0, 0, 0, 0);
        }
        catch
        {
            return null;
        }
    }

    // Qing Ming is typically April 4 or 5; closed-form approximation.
    private static DateTime? QingMing(int year)
    {
        if (year < 2000 || year > 2099) return null;
        int y = year % 100;
        // Example for 2024: y = 24, (int)(5.8128 + 4.81) = 10, and 24 / 4 = 6, so the result is
        // April 4.
        int day = (int)(y * 0.2422 + 4.81) - y / 4;
        return new DateTime(year, 4, day);
    }

    private static Dictionary<DateTime, string> BuildWestern(int year)
    {
        return new Dictionary<DateTime, string>
        {
            [new DateTime(year, 1, 1)] = "New Year's Day",
            [new DateTime(year, 7, 4)] = "Independence Day",
            [new DateTime(year, 11, 11)] = "Veterans Day",
            [new DateTime(year, 12, 25)] = "Christmas Day",
            [NthWeekday(year, 1, DayOfWeek.Monday, 3)] = "Martin Luther King Jr. Day",
            [NthWeekday(year, 2, DayOfWeek.Monday, 3)] = "Presidents' Day",
            [LastWeekday(year, 5, DayOfWeek.Monday)] = "Memorial Day",
            [NthWeekday(year, 9, DayOfWeek.Monday, 1)] = "Labor Day",
            [NthWeekday(year, 11, DayOfWeek.Thursday, 4)] = "Thanksgiving",
        };
    }

    private static DateTime NthWeekday(int year, int month, DayOfWeek dow, int n)
    {
        var first = new DateTime(year, month, 1);
        // Counts days from the 1st to the first wanted weekday. For Thanksgiving 2024 the 1st is a
        // Friday, so the offset is (4-5+7)%7 = 6, giving Nov 7, and Nov 7 + 21 = Nov 28.
        int offset = ((int)dow - (int)first.DayOfWeek + 7) % 7;
        return first.AddDays(offset + 7 * (n - 1));
    }

    private static DateTime LastWeekday(int year, int month, DayOfWeek dow)
    {
        var last = new DateTime(year, month, DateTime.DaysInMonth(year, month));
        // Steps back from the month's last day. May 2024 ends on a Friday, so the offset is
        // (5-1+7)%7 = 4, giving May 27.
        int offset = ((int)last.DayOfWeek - (int)dow + 7) % 7;
        return last.AddDays(-offset);
    }

    private static readonly string[] _lunarDays =
    {
        "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十",
        "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
        "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十"
    };

    private static readonly string[] _lunarMonths =
    {
        "正月", "二月", "三月", "四月", "五月", "六月", "七月", "八月", "九月", "十月", "冬月", "腊月"
    };

    public static string? GetLunarDayLabel(DateTime date, CultureInfo culture)
    {
        if (culture == null || !culture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase)) return null;
        try
        {
            var cal = new ChineseLunisolarCalendar();
            int year = cal.GetYear(date);
            int month = cal.GetMonth(date);
            int day = cal.GetDayOfMonth(date);
            int leapMonth = cal.GetLeapMonth(year);
            bool isLeap = leapMonth > 0 && month == leapMonth;
            // Reverses the leap shift in FromLunar, so a leap month takes the label of the month
            // it repeats; isLeap, captured before the shift, adds the leap prefix.
            if (leapMonth > 0 && month >= leapMonth) month -= 1;
            if (month is < 1 or > 12 || day is < 1 or > 30) return null;
            // The first day of a month shows the month name, and every other day shows its day
            // name.
            return day == 1 ? (isLeap ? "闰" : "") + _lunarMonths[month - 1] : _lunarDays[day - 1];
        }
        catch
        {
            return null;
        }
    }
}
