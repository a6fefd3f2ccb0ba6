/*
 * Checks pubClass's text and calendar helpers: swapping Latin and Persian digits, taking parts of
 * a Persian date, and turning Persian date text into a Gregorian DateTime.
 */
using System;
using System.Linq;
using Xunit;

namespace Belvotix.Mobile.Tests
{
    public class PubClassTests
    {
        [Fact]
        public void Digits_turn_Persian_and_back()
        {
            Assert.Equal("۰۹۱۲۳۴۵۶۷۸۹", pubClass.En2Fa("09123456789"));
            // Only the digits change; letters and the hyphen stay as they are.
            Assert.Equal("BRO-۱۰۰۱", pubClass.En2Fa("BRO-1001"));
            Assert.Equal("۴۲", pubClass.En2Fa(42));
            Assert.Equal("09123456789", pubClass.Fa2En("۰۹۱۲۳۴۵۶۷۸۹"));
            // Arabic forms of ye and kaf become the Persian ones.
            Assert.Equal("کی", pubClass.Fa2En("كي"));
            Assert.Equal("", pubClass.Fa2En(""));
        }

        [Fact]
        public void Persian_month_and_day_come_padded_or_plain_whatever_the_kind()
        {
            // 2026/12/13 is 1405/09/22.
            var date = new DateTime(2026, 12, 13);
            // The parts mm and dd come zero-padded and m and d plain, each asked with kind l; an
            // empty part with kind s gives the whole date.
            Assert.Equal(new[] { "09", "22", "9", "22", "1405/09/22" },
                new[] { "mm", "dd", "m", "d", "" }.Select(e => pubClass.CvtDate(date, e == "" ? "s" : "l", e)));
        }

        [Fact]
        public void Persian_date_converts_to_Gregorian_and_bad_text_to_now()
        {
            Assert.Equal(new DateTime(2021, 3, 21), pubClass.convert2miladi("1400/01/01"));
            Assert.Equal(new DateTime(2026, 12, 13), pubClass.convert2miladi("1405/09/22"));
            // Text that cannot be read as a Persian date yields the current time, checked to
            // within a minute.
            foreach (var bad in new[] { "", "1400/13", "abc" })
                Assert.True((DateTime.Now - pubClass.convert2miladi(bad)).Duration() < TimeSpan.FromMinutes(1));
        }
    }
}
