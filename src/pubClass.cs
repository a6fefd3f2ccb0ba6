using System;
using System.Globalization;
using Xamarin.Forms;

public class pubClass
{
    #region<URL>
    public class GetUrl
    {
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
        return da;
    }
    public static bool MiladiIsLeap(int tt)
    {

        if ((tt % 100 == 0 && tt % 400 == 0) ||
            (tt % 100 != 0 && tt % 4 == 0))
            return true;
        return false;
    }
    public static string CvtDate(DateTime Miladi, string kind, string element)
    {
        string retdat = "";
        int r;
        int d;
        int smm;
        int gl, gh, glb, shb;
        int[] arrg = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };
        int[] arrb = { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335 };
        int gg = Miladi.Month;
        int gm = Miladi.Day;
        int gshl = Miladi.Year;
        shb = 79;
        if (MiladiIsLeap(gshl))
        {
            gh = arrb[gg - 1] + gm;
        }
        else
        {
            gh = arrg[gg - 1] + gm;
        }

        if (MiladiIsLeap(gshl - 1))
            glb = 11;
        else
            glb = 10;
        if (gh > shb)
        {
            gh -= shb;
            if (gh <= 186)
            {
                r = gh % 31;
                if (r == 0)
                {
                    d = gh / 31;
                    smm = 31;
                }
                else
                {
                    d = gh / 31 + 1;
                    smm = gh % 31;
                }
                gl = gshl - 621;
            }
            else
            {
                gh -= 186;
                r = gh % 30;
                if (r == 0)
                {
                    d = (gh) / 30 + 6;
                    smm = 30;
                }
                else
                {
                    d = (gh) / 30 + 7;
                    smm = gh % 30;
                }
                gl = gshl - 621;
            }

        }
        else
        {
            gh += glb;
            r = gh % 30;
            if (r == 0)
            {
                d = (gh) / 30 + 9;
                smm = 30;
            }
            else
            {
                d = (gh) / 30 + 10;
                smm = gh % 30;
            }
            gl = gshl - 622;
        }

        string ms = "";
        if (d.ToString().Trim() == "1") { ms = "فروردين"; }
        if (d.ToString().Trim() == "2") { ms = "ارديبهشت"; }
        if (d.ToString().Trim() == "3") { ms = "خرداد"; }
        if (d.ToString().Trim() == "4") { ms = "تير"; }
        if (d.ToString().Trim() == "5") { ms = "مرداد"; }
        if (d.ToString().Trim() == "6") { ms = "شهريور"; }
        if (d.ToString().Trim() == "7") { ms = "مهر"; }
        if (d.ToString().Trim() == "8") { ms = "آبان"; }
        if (d.ToString().Trim() == "9") { ms = "آذر"; }
        if (d.ToString().Trim() == "10") { ms = "دي"; }
        if (d.ToString().Trim() == "11") { ms = "بهمن"; }
        if (d.ToString().Trim() == "12") { ms = "اسفند"; }

        string ws = "";
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Sat") { ws = "شنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Sun") { ws = "يکشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Mon") { ws = "دوشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Tue") { ws = "سه شنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Wed") { ws = "چهارشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Thu") { ws = "پنجشنبه"; }
        if (Miladi.DayOfWeek.ToString().Substring(0, 3) == "Fri") { ws = "جمعه"; }
        if (kind == "l") retdat = ws + " " + smm.ToString() + " " + ms + " " + gl.ToString();

        if (kind == "lt") retdat = ws + " " + smm.ToString() + " " + ms + " " + gl.ToString() + " - " + Miladi.ToString("HH:mm:ss");
        string sSmm, sD;
        sSmm = smm.ToString("00");
        sD = d.ToString("00");
        if (kind == "s")
        {
            if (smm.ToString().Length == 1) { sSmm = "0" + smm.ToString(); } else { sSmm = smm.ToString(); }
            if (d.ToString().Length == 1) { sD = "0" + d.ToString(); } else { sD = d.ToString(); }
            retdat = gl.ToString() + "/" + sD + "/" + sSmm;
        }
        if (kind == "st")
        {
            if (smm.ToString().Length == 1) { sSmm = "0" + smm.ToString(); } else { sSmm = smm.ToString(); }
            if (d.ToString().Length == 1) { sD = "0" + d.ToString(); } else { sD = d.ToString(); }
            retdat = gl.ToString() + "/" + sD + "/" + sSmm + " - " + Miladi.ToString("HH:mm:ss");
        }

        if (element.Trim().ToLower() == "yyyy") retdat = gl.ToString();
        if (element.Trim().ToLower() == "mm") retdat = sD;
        if (element.Trim().ToLower() == "dd") retdat = sSmm;
        if (element.Trim().ToLower() == "yy") retdat = gl.ToString().Substring(2, 2);
        if (element.Trim().ToLower() == "m") retdat = Convert.ToInt16(sD).ToString();
        if (element.Trim().ToLower() == "d") retdat = Convert.ToInt16(sSmm).ToString();
        return retdat;
    }
    #endregion
    #region<En-Fa>
    public static string Fa2En(string input)
    {
        int asci;
        string outd = "";
        int numl = input.Length;
        if (numl == 0) return input;
        for (int i = 0; i < numl; i++)
        {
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
        if (shamsi == string.Empty)
            return DateTime.Now;

        try
        {
            System.Globalization.PersianCalendar persianCalendar = new System.Globalization.PersianCalendar();
            DateTime objDate;
            string[] arr = shamsi.Split('/');
            objDate = persianCalendar.ToDateTime(Convert.ToInt32(arr[0]), Convert.ToInt32(arr[1]), Convert.ToInt32(arr[2]), 1, 1, 1, 1, 1);
            return Convert.ToDateTime(objDate.ToShortDateString());
        }
        catch
        {
            return DateTime.Now;
        }
    }
    #endregion

}
