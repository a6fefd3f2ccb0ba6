/*
 * Shared static helpers with no state, so they can be called in any order. They hold configuration
 * strings (API address, token, error text, app name), a local server URL for each platform, date
 * formatting, and conversions between Gregorian and Solar Hijri dates and between Persian and
 * ASCII digits. CvtDate counts the Gregorian day of the year and shifts it around the start of the
 * Persian year to get the Persian month and day. convert2miladi goes the other way through the
 * framework's PersianCalendar.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

public class pubClass
{
    #region<URL>
    public class GetUrl
    {
        /// <summary>
        /// When the environment variable is set, it overrides the default address; only null falls
        /// back, so a set but empty value is returned as is.
        /// </summary>
        public static string BaseApiAddress { get { return Environment.GetEnvironmentVariable("BASE_API_ADDRESS") ?? "http://api.service.example/"; } }
    }
    #endregion
    #region<Token>
    public class GetToken
    {
        public static string BaseApiToken { get { return "YOUR_API_TOKEN"; } }
    }
    #endregion
    #region<Error>
    //-------------------------//
    //:::::::::ERROR:::::::::://
    //-------------------------//
    public class GetPublicError
    {
        /// <summary>
        /// The embedded \n is replaced by the platform newline, so the two-line message breaks
        /// correctly on each OS.
        /// </summary>
        public static string PublicError { get { return "خطا در فرآیند انجام درخواست؛\nلطفا دوباره سعی کنید".Replace("\n", System.Environment.NewLine); } }
    }
    #endregion
    #region<App Name>
    //------------------------//
    //:::::::::APPNAME:::::::://
    //------------------------//
    public class GetNameApp
    {
        public static string BaseAppName { get { return "بخار"; } }
        public static string BaseAppIcon { get { return "logo.png"; } }
    }
    #endregion
    #region<server url>
    //---------------------//
    //:::::::SERVER:::::::://
    //---------------------//
    public static string ServerUrl()
    {
        // ret stays null on platforms other than Android and iOS, so callers get null there.
        string ret = null;
        if (Device.RuntimePlatform == Device.Android)
        {
            ret = "http://10.0.2.2:5001/";
        }
        else if (Device.RuntimePlatform == Device.iOS)
        {
            ret = "http://localhost:5001/";
        }

        return ret;
    }
    #endregion

    #region<date time>
    /// <summary>
    /// yyyy/mm/dd hh:MM:ss
    /// </summary>
    /// <returns>string-yyyy/mm/dd hh:MM:ss</returns>
    public static string GetDate(DateTime dat) {
        //---------------YEAR
        string da = dat.Year.ToString();
        //-----------------MONTH
        if (dat.Month.ToString().Length < 2)
            da += "/0" + dat.Month.ToString();
        else
            da += "/" + dat.Month.ToString();
        //------------------DAY
        if (dat.Day.ToString().Length < 2)
            da += "/0" + dat.Day.ToString();
        else
            da += "/" + dat.Day.ToString();
        //-----------------HOUR
        if (dat.Hour.ToString().Length < 2)
            da += " 0" + dat.Hour.ToString();
        else
            da += " " + dat.Hour.ToString();
        //---------------MINUTE
        if (dat.Minute.ToString().Length < 2)
            da += ":0" + dat.Minute.ToString();
        else
            da += ":" + dat.Minute.ToString();
        //---------------SEC
        if (dat.Second.ToString().Length < 2)
            da += ":0" + dat.Second.ToString();
        else
            da += ":" + dat.Second.ToString();
        // Every part under two digits gets a leading zero, so month 3, day 5, hour 7 gives "/03/05
        // 07", the same as a yyyy/MM/dd HH:mm:ss pattern for four-digit years.
        return da;
    }
    public static bool MiladiIsLeap(int year)
    {

        // Century years must divide by 400, other years by 4: 1900 is not leap, while 2000 and
        // 2024 are.
        if ((year % 100 == 0 && year % 400 == 0) ||
            (year % 100 != 0 && year % 4 == 0))
            return true;
        return false;
    }
    public static string CvtDate(DateTime Miladi, string kind, string element)
    {
        string result = "";
        int r;
        int persianMonth;
        int persianDay;
        int persianYear, dayOfYear, deyDaysBeforeJanuary, daysBeforeNowruz;
        // Cumulative days before each Gregorian month, indexed by month minus one; the leap table
        // is one higher from March onward.
        int[] daysBeforeMonth = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };
        int[] daysBeforeMonthLeap = { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335 };
        int miladiMonth = Miladi.Month;
        int miladiDay = Miladi.Day;
        int miladiYear = Miladi.Year;
        // A dayOfYear above this fixed threshold falls in the new Persian year; the threshold does
        // not move in Gregorian leap years.
        daysBeforeNowruz = 79;
        if (MiladiIsLeap(miladiYear))
        {
            dayOfYear = daysBeforeMonthLeap[miladiMonth - 1] + miladiDay;
        }
        else
        {
            dayOfYear = daysBeforeMonth[miladiMonth - 1] + miladiDay;
        }

        // This is the number of Persian month-10 days already past on 1 January: 11 after a leap
        // Gregorian year, else 10. The pre-new-year branch adds it.
        if (MiladiIsLeap(miladiYear - 1))
            deyDaysBeforeJanuary = 11;
        else
            deyDaysBeforeJanuary = 10;
        if (dayOfYear > daysBeforeNowruz)
        {
            dayOfYear -= daysBeforeNowruz;
            // The first six Persian months have 31 days, 186 in all. dayOfYear 100 becomes 21,
            // giving month 1, day 21. A shifted value of 62 leaves r at 0, so it maps to month 2,
            // day 31, not month 3, day 0.
            if (dayOfYear <= 186)
            {
                r = dayOfYear % 31;
                if (r == 0)
                {
                    persianMonth = dayOfYear / 31;
                    persianDay = 31;
                }
                else
                {
                    persianMonth = dayOfYear / 31 + 1;
                    persianDay = dayOfYear % 31;
                }
                // The Persian year is the Gregorian year minus 621 after the new year and minus
                // 622 before it.
                persianYear = miladiYear - 621;
            }
            else
            {
                // After removing the first 186 days, the rest is split into 30-day months from
                // month 7. A value of 30 gives month 7, day 30; a value of 31 gives month 8, day
                // 1.
                dayOfYear -= 186;
                r = dayOfYear % 30;
                if (r == 0)
                {
                    persianMonth = (dayOfYear) / 30 + 6;
                    persianDay = 30;
                }
                else
                {
                    persianMonth = (dayOfYear) / 30 + 7;
                    persianDay = dayOfYear % 30;
                }
                persianYear = miladiYear - 621;
            }

        }
        else
        {
            // Before the new year the date is in the last Persian months, counted in 30-day blocks
            // from month 10. For example, dayOfYear 25 plus 10 is 35, which gives month 11, day 5.
            dayOfYear += deyDaysBeforeJanuary;
            r = dayOfYear % 30;
            if (r == 0)
            {
                persianMonth = (dayOfYear) / 30 + 9;
                persianDay = 30;
            }
            else
            {
                persianMonth = (dayOfYear) / 30 + 10;
                persianDay = dayOfYear % 30;
            }
            persianYear = miladiYear - 622;
        }

        // The month is matched through its string form; a number outside 1 to 12 leaves monthName
        // empty.
        string monthName = "";
        if (persianMonth.ToString().Trim() == "1") { monthName = "فروردين"; }
        if (persianMonth.ToString().Trim() == "2") { monthName = "ارديبهشت"; }
        if (persianMonth.ToString().Trim() == "3") { monthName = "خرداد"; }
        if (persianMonth.ToString().Trim() == "4") { monthName = "تير"; }
        if (persianMonth.ToString().Trim() == "5") { monthName = "مرداد"; }
        if (persianMonth.ToString().Trim() == "6") { monthName = "شهريور"; }
        if (persianMonth.ToString().Trim() == "7") { monthName = "مهر"; }
        if (persianMonth.ToString().Trim() == "8") { monthName = "آبان"; }
        if (persianMonth.ToString().Trim() == "9") { monthName = "آذر"; }
        if (persianMonth.ToString().Trim() == "10") { monthName = "دي"; }
        if (persianMonth.ToString().Trim() == "11") { monthName = "بهمن"; }
        if (persianMonth.ToString().Trim() == "12") { monthName = "اسفند"; }

        string weekdayName = "";
        // The first three letters of the English DayOfWeek name select the Persian weekday name.
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Sat") { weekdayName = "شنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Sun") { weekdayName = "يکشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Mon") { weekdayName = "دوشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Tue") { weekdayName = "سه شنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Wed") { weekdayName = "چهارشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Thu") { weekdayName = "پنجشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Fri") { weekdayName = "جمعه"; }
        // kind picks the layout. "l" is weekday, day, month name and year; "lt" adds the 24-hour
        // time; "s" is numeric year/month/day; "st" adds the time. Any other kind leaves result
        // empty unless element sets it.
        if (kind == "l") result = weekdayName + " " + persianDay.ToString() + " " + monthName + " " + persianYear.ToString();

        if (kind == "lt") result = weekdayName + " " + persianDay.ToString() + " " + monthName + " " + persianYear.ToString() + " - " + Miladi.ToString("HH:mm:ss");
        string dayText, monthText;
        // These two-digit texts are computed for every kind, so element "mm" and "dd" work without
        // "s" or "st". The padding inside those branches gives the same values.
        dayText = persianDay.ToString("00");
        monthText = persianMonth.ToString("00");
        if (kind == "s")
        {
            if (persianDay.ToString().Length == 1) { dayText = "0" + persianDay.ToString(); } else { dayText = persianDay.ToString(); }
            if (persianMonth.ToString().Length == 1) { monthText = "0" + persianMonth.ToString(); } else { monthText = persianMonth.ToString(); }
            result = persianYear.ToString() + "/" + monthText + "/" + dayText;
        }
        if (kind == "st")
        {
            if (persianDay.ToString().Length == 1) { dayText = "0" + persianDay.ToString(); } else { dayText = persianDay.ToString(); }
            if (persianMonth.ToString().Length == 1) { monthText = "0" + persianMonth.ToString(); } else { monthText = persianMonth.ToString(); }
            result = persianYear.ToString() + "/" + monthText + "/" + dayText + " - " + Miladi.ToString("HH:mm:ss");
        }

        // A matching element code overrides whatever kind produced. "yy" takes characters 2 and 3
        // of the year, and "m" and "d" drop the leading zero, so "05" becomes "5".
        if (element.Trim().ToLower() == "yyyy") result = persianYear.ToString();
        if (element.Trim().ToLower() == "mm") result = monthText;
        if (element.Trim().ToLower() == "dd") result = dayText;
        if (element.Trim().ToLower() == "yy") result = persianYear.ToString().Substring(2, 2);
        if (element.Trim().ToLower() == "m") result = Convert.ToInt16(monthText).ToString();
        if (element.Trim().ToLower() == "d") result = Convert.ToInt16(dayText).ToString();
        return result;
    }
    #endregion
    #region<En-Fa>
    /// <summary>
    /// Maps each character on its own. Persian digits 1776 to 1785 minus 1728 become ASCII 48 to
    /// 57, '0' to '9'. The apostrophe becomes a backtick, Arabic yeh, teh marbuta and kaf become
    /// Persian yeh, heh and keheh, and code 8234 becomes a space. An empty string is returned
    /// unchanged.
    /// </summary>
    public static string Fa2En(string input)
    {
        int asci;
        string outd = "";
        int numl = input.Length;
        if (numl == 0) return input;
        for (int i = 0; i < numl; i++)
        {
            // Convert.ToChar on a one-character substring gives that char, held here as its
            // integer code for the range checks.
            asci = Convert.ToChar(input.Substring(i, 1));

            if (((asci >= 1776) && (asci <= 1785)))
            {
                outd += (Convert.ToString(Convert.ToChar(asci - 1728)));
            }
            else if (asci == 39)//'
            {
                outd += (Convert.ToString(Convert.ToChar(0x60)));

            }
            else if (asci == 1610)//ي
            {

                outd += (Convert.ToString(Convert.ToChar(1740)));
            }
            else if (asci == 1577)//ة
            {
                outd += (Convert.ToString(Convert.ToChar(1607)));
            }
            else if (asci == 1603)//ك
            {
                outd += (Convert.ToString(Convert.ToChar(1705)));
            }
            else if (asci == 8234)
            {
                outd += (Convert.ToString(Convert.ToChar(0x20)));
            }
            else
            {
                outd += (Convert.ToChar(asci)).ToString();
            }
        }
        return outd;
    }
    //---------------------------
    public static string En2Fa(object input)
    {
        string outd = "";
        string inp = "";
        inp = Convert.ToString(input);
        int inn;
        int numl = inp.Length;
        if (numl == 0) return inp;
        for (int i = 0; i < numl; i++)
        {
            //----------------
            inn = Convert.ToChar(inp.Substring(i, 1));
            // Adding 1728 to ASCII digits 48 to 57 gives Persian digits 1776 to 1785, the reverse
            // of Fa2En; '7' (55) becomes 1783.
            if ((inn >= 48) && (inn <= 57))
            {
                outd += (Convert.ToString(Convert.ToChar(inn + 1728)));
            }
            else
            {
                outd += (Convert.ToChar(inn)).ToString();
            }
        }
        return outd;
    }
    #endregion

    #region<Date Cnvert>
    public static DateTime convert2miladi(string shamsi)
    {
        // An empty string returns the current time. A null input passes this check, fails in
        // Split, and the catch also returns the current time.
        if (shamsi == string.Empty)
            return DateTime.Now;

        try
        {
            System.Globalization.PersianCalendar persianCalendar = new System.Globalization.PersianCalendar();
            DateTime objDate;
            string[] arr = shamsi.Split('/');
            // Expects year/month/day separated by slashes. A missing part, a non-numeric part or
            // an invalid Persian date throws, and the catch returns DateTime.Now.
            objDate = persianCalendar.ToDateTime(Convert.ToInt32(arr[0]), Convert.ToInt32(arr[1]), Convert.ToInt32(arr[2]), 1, 1, 1, 1, 1);
            // Round-tripping through the short date string drops the 01:01:01 time and leaves
            // midnight of that day; both steps use the current culture's date format.
            return Convert.ToDateTime(objDate.ToShortDateString());
        }
        catch
        {
            return DateTime.Now;
        }
    }
    #endregion

}
