using System.Globalization;
using BraroVan.Document.Editor;
using Xunit;

// WinForms under Mono and the shared per-user config folder and database do not take parallel test classes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraroVan.Tests
{
    public class HolidayProviderTests
    {
        [Fact]
        public void ChineseNewYearAndItsEveComeFromTheLunarCalendar()
        {
            var zh = new CultureInfo("zh-CN");
            Assert.Equal("春节", HolidayProvider.GetHolidayName(new DateTime(2024, 2, 10), zh));
            Assert.Equal("除夕", HolidayProvider.GetHolidayName(new DateTime(2024, 2, 9), zh));
            Assert.Null(HolidayProvider.GetHolidayName(new DateTime(2024, 2, 10), new CultureInfo("en-US")));
        }
    }
}
