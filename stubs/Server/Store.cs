// Stand-in for the service's API server, which can't be had here: the in-memory store, the rules
// (prices, delivery slots, discounts) and the reply helpers. Program.cs holds the routes.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server;

public class Svc { public int Id, SId; public string Title = ""; public long Price; public string Disabled = ",0,"; }
public class Variant { public int Id; public string Title = ""; public List<Svc> Services = new(); }
public class Product { public int Id; public string Title = "", Photo = ""; public List<Variant> Variants = new(); }
public class Category { public int Id; public string Title = "", Photo = ""; public bool Default; public List<Product> Products = new(); }
public class Zone { public int Id; public string Title = ""; public bool Disabled; }
public class City { public int Id; public string Title = ""; public List<Zone> Zones = new(); }
public class Province { public int Id; public string Title = ""; public List<City> Cities = new(); }
public class Discount { public int Id, Percent; public long Max; public string Code = "", Title = ""; }
public class Rule { public long Price, FreeFrom, From, Max; public int Percent; }
public class Address { public int Id, ZoneId; public string Title = "", Text = "", Tel = "", Lat = "0", Lng = "0"; }
public class Entry { public DateTime At; public string Desc = ""; public long Amount; }
public class Note { public int Id; public DateTime At; public string Title = "", Text = "", Type = "system"; public bool Seen; public Guid Guid = Guid.NewGuid(); }

public class Line
{
    public int Id; public Product P = null!; public Variant V = null!; public List<Svc> S = new(); public int Count = 1;
    public long Amount => S.Sum(s => s.Price) * Count;
    public string Title => P.Title + (V.Title == "" ? "" : " (" + V.Title + ")");
    public string Detail => string.Join(",", S.Select(s => s.Title));
}

public class Member
{
    public long Id; public string Mobile = "", Password = "", Firstname = "", Lastname = "", Email = "";
    public bool Active, IsMale = true; public DateTime? BirthDate; public int ProvinceId, CityId; public long Credit;
    public List<Address> Addresses = new();
    [JsonIgnore] public byte[]? Photo; [JsonIgnore] public int PhotoVer;
    [JsonIgnore] public string? ActCode, ResetCode; [JsonIgnore] public DateTime ActAt, ResetAt;
    [JsonIgnore] public List<Line> Cart = new(); [JsonIgnore] public List<Entry> Ledger = new(); [JsonIgnore] public List<Note> Notes = new();
}

public class Order
{
    public int No; public Member M = null!; public DateTime At; public Address Src = null!, Dst = null!;
    public DateTime SrcAt, DstAt; public string SrcTime = "", DstTime = "", PayTitle = "", RateDesc = "";
    public List<Line> Lines = new(); public long Total, Delivery, Gift, Off, Pay; public int Rate;
    public string Id => "BRO-" + No;
}

public class Seed
{
    public List<string> Slots = new(); public int DaysAhead = 7, LeadHours = 2, ProcessHours = 24; public string ClosedDay = "Friday";
    public Rule Delivery = new(), Gift = new(); public List<Discount> Discounts = new();
    public List<Province> Provinces = new(); public List<Category> Categories = new(); public List<Member> Members = new();
}

public class Db
{
    public Seed S = new(); public List<Member> Members => S.Members; public List<Order> Orders = new();
    public List<(string To, string Text, DateTime At)> Sms = new();
    int nextAddr = 1, nextLine = 1, nextNote = 1, nextOrder = 1001;

    public static Db Load(string path)
    {
        var o = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true, NumberHandling = JsonNumberHandling.AllowReadingFromString };
        var db = new Db { S = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), o)! };
        db.nextAddr = db.Members.SelectMany(m => m.Addresses).Select(a => a.Id).DefaultIfEmpty(0).Max() + 1;
        foreach (var m in db.Members)
        {
            var at = DateTime.Now.AddDays(-1);
            if (m.Credit > 0) m.Ledger.Add(new Entry { At = at, Desc = "شارژ کیف پول", Amount = m.Credit });
            db.Notify(m, "خوش آمدید", "به بخار خوش آمدید. سفارش های خود را از همین برنامه ثبت و پیگیری کنید.", at);
        }
        return db;
    }

    public Member? ByMobile(string? mobile) => mobile is null ? null : Members.Find(m => Api.Mobile(m.Mobile) == mobile);
    public Member? Mem(string id) => long.TryParse(Api.En(id), out var n) ? Members.Find(m => m.Id == n) : null;
    public Member? Mem(long id) => Members.Find(m => m.Id == id);
    public Product? Prod(long id) => S.Categories.SelectMany(c => c.Products).FirstOrDefault(p => p.Id == id);
    public Order? FindOrder(string id) => int.TryParse(Api.En(id).Trim().ToUpperInvariant().Replace("BRO-", ""), out var n) ? Orders.Find(o => o.No == n) : null;
    public City? CityOf(Member m) => S.Provinces.Find(p => p.Id == m.ProvinceId)?.Cities.Find(c => c.Id == m.CityId);
    public bool Serves(Member m, int zoneId) => CityOf(m)?.Zones.Find(z => z.Id == zoneId) is { Disabled: false };

    public Member NewMember(string mobile, string fn, string ln, string pw)
    {
        var m = new Member { Id = Members.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, Mobile = mobile, Firstname = fn, Lastname = ln, Password = pw };
        Members.Add(m);
        Notify(m, "خوش آمدید", "به بخار خوش آمدید. سفارش های خود را از همین برنامه ثبت و پیگیری کنید.");
        return m;
    }

    /// <summary>The SMS gateway is outside: the message goes to the console and is kept here.</summary>
    public void SendCode(Member m, string to, bool reset)
    {
        var code = Random.Shared.Next(0, 10000).ToString("0000");
        if (reset) { m.ResetCode = code; m.ResetAt = DateTime.Now; } else { m.ActCode = code; m.ActAt = DateTime.Now; }
        var text = (reset ? "کد بازیابی رمز عبور شما در بخار: " : "کد فعال سازی شما در بخار: ") + code;
        Sms.Add((to, text, DateTime.Now));
        Console.WriteLine($"SMS to {to}: {text}");
    }

    public int NewAddrId() => nextAddr++;
    public int NewLineId() => nextLine++;
    public int NewOrderNo() => nextOrder++;
    public void Notify(Member m, string title, string text, DateTime? at = null, string type = "system") =>
        m.Notes.Add(new Note { Id = nextNote++, At = at ?? DateTime.Now, Title = title, Text = text, Type = type });

    public int CartCount(Member m) => m.Cart.Sum(l => l.Count);

    /// <summary>Cart total, delivery price and gift from the seed's rules; pay = total + delivery - gift.</summary>
    public (long Total, long Delivery, long Gift, long Pay) Bill(Member m)
    {
        long t = m.Cart.Sum(l => l.Amount);
        long d = t == 0 || t >= S.Delivery.FreeFrom ? 0 : S.Delivery.Price;
        long g = t > 0 && t >= S.Gift.From ? Math.Min(t * S.Gift.Percent / 100, S.Gift.Max) : 0;
        return (t, d, g, t + d - g);
    }
    public static long Off(Discount d, long pay) => Math.Min(pay * d.Percent / 100, d.Max);

    // ---- delivery slots ----
    static DateTime Start(DateTime day, string slot) => day.Date + TimeSpan.ParseExact(slot[..5], @"hh\:mm", CultureInfo.InvariantCulture);
    bool Closed(DateTime day) => day.DayOfWeek.ToString() == S.ClosedDay;

    /// <summary>Days from <paramref name="first"/> on, each with the slots starting at or after <paramref name="earliest"/>.</summary>
    public IEnumerable<(DateTime Day, List<(int Id, string Text)> Slots)> Days(DateTime first, DateTime earliest)
    {
        for (int i = 0; i < S.DaysAhead; i++)
        {
            var day = first.Date.AddDays(i);
            if (Closed(day)) continue;
            var slots = S.Slots.Select((s, k) => (Id: k + 1, Text: s)).Where(s => Start(day, s.Text) >= earliest).ToList();
            if (slots.Count > 0) yield return (day, slots);
        }
    }
    public IEnumerable<(DateTime, List<(int, string)>)> SourceDays() => Days(DateTime.Now, DateTime.Now.AddHours(S.LeadHours));
    public IEnumerable<(DateTime, List<(int, string)>)> DestDays(DateTime pick) => Days(pick, pick.AddHours(S.ProcessHours));

    /// <summary>The start of the slot named by an EnDate ("yyyy/MM/dd") and an hTime, or null.</summary>
    public DateTime? Slot(string date, string time)
    {
        if (!S.Slots.Contains(time.Trim()) || !DateTime.TryParseExact(Api.En(date).Trim().Replace("-", "/"), "yyyy/MM/dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || Closed(day)) return null;
        return Start(day, time.Trim());
    }
}

/// <summary>A POST body (JSON object written by Newtonsoft from the app's models): names case-insensitive, numbers or strings.</summary>
public class Body
{
    readonly Dictionary<string, JsonElement> d = new(StringComparer.OrdinalIgnoreCase);
    public string Base = "";
    public static async Task<Body> Read(HttpRequest r)
    {
        var b = new Body { Base = $"{r.Scheme}://{r.Host}" };
        try
        {
            using var doc = await JsonDocument.ParseAsync(r.Body);
            if (doc.RootElement.ValueKind == JsonValueKind.Object)
                foreach (var p in doc.RootElement.EnumerateObject()) b.d[p.Name] = p.Value.Clone();
        }
        catch (JsonException) { }
        return b;
    }
    public string S(string k) => !d.TryGetValue(k, out var e) ? "" : e.ValueKind switch
    {
        JsonValueKind.String => e.GetString() ?? "", JsonValueKind.Number => e.GetRawText(),
        JsonValueKind.True => "true", JsonValueKind.False => "false", _ => ""
    };
    public long L(string k) => long.TryParse(Api.En(S(k)).Trim(), out var v) ? v : 0;
    public byte[]? Bytes(string k)
    {
        if (!d.TryGetValue(k, out var e)) return null;
        if (e.ValueKind == JsonValueKind.String) return e.TryGetBytesFromBase64(out var b) ? b : null;
        try { return e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => x.GetByte()).ToArray() : null; } catch { return null; }
    }
}

public static class Api
{
    static readonly JsonSerializerOptions JO = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly PersianCalendar PC = new();
    const string Type = "application/json; charset=utf-8";

    public static IResult Json(object o) => Results.Text(JsonSerializer.Serialize(o, JO), Type);

    /// <summary>A POST reply: the ResultsModel JSON text, written again as a JSON string. Both are written by hand so
    /// that nothing is escaped but the inner quotes (an encoder would write ZWNJ, emoji... as \uXXXX, which the
    /// client's unwrapping breaks); values lose any quote, backslash or control character.</summary>
    public static IResult Reply(Dictionary<string, object?> r)
    {
        string Clean(object? v) => new(Convert.ToString(v, CultureInfo.InvariantCulture)!.Where(c => c >= ' ' && c != '"' && c != '\\').ToArray());
        var inner = "{" + string.Join(",", r.Select(kv => $"\"{kv.Key}\":" + (kv.Value is int or long ? Clean(kv.Value) : $"\"{Clean(kv.Value)}\""))) + "}";
        return Results.Text("\"" + inner.Replace("\"", "\\\"") + "\"", Type);
    }
    public static Dictionary<string, object?> R(string status, string message, params (string Key, object? Value)[] more)
    {
        var r = new Dictionary<string, object?> { ["status"] = status, ["Message"] = message };
        foreach (var (k, v) in more) r[k] = v;
        return r;
    }

    /// <summary>Persian and Arabic-Indic digits to ASCII.</summary>
    public static string En(string s) => new(s.Select(c => c is >= '۰' and <= '۹' ? (char)(c - '۰' + '0') : c is >= '٠' and <= '٩' ? (char)(c - '٠' + '0') : c).ToArray());
    /// <summary>"09121234567" for a mobile that arrives as 9121234567 (or with its 0), else null.</summary>
    public static string? Mobile(string raw)
    {
        var d = En(raw).Trim().TrimStart('0');
        return d.Length == 10 && d[0] == '9' && d.All(char.IsAsciiDigit) ? "0" + d : null;
    }
    public static bool PwOk(string pw) => pw.Length is >= 4 and <= 6;
    public static string N(long n) => n.ToString("N0", CultureInfo.InvariantCulture);
    public static string Fa(DateTime d) => $"{PC.GetYear(d):0000}/{PC.GetMonth(d):00}/{PC.GetDayOfMonth(d):00}";
    public static string FaT(DateTime d) => Fa(d) + " " + d.ToString("HH:mm", CultureInfo.InvariantCulture);
    static readonly string[] Week = { "یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه" };
    public static string FaDay(DateTime d) => Week[(int)d.DayOfWeek] + " " + Fa(d);
    public static string EnDate(DateTime d) => d.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

    /// <summary>The Gregorian date the profile page sends ("M-d-yyyy" or "yyyy-M-d" from ToShortDateString,
    /// or a Persian yyyy-MM-dd when the phone's culture is Persian).</summary>
    public static DateTime? Birth(string s)
    {
        var p = En(s).Trim().Split('-', '/', '.', ' ').Where(x => x != "").Select(x => int.TryParse(x, out var n) ? n : -1).ToArray();
        if (p.Length < 3 || p.Take(3).Any(n => n < 1)) return null;
        try
        {
            if (p[0] > 31) return p[0] < 1700 ? PC.ToDateTime(p[0], p[1], p[2], 0, 0, 0, 0) : new DateTime(p[0], p[1], p[2]);
            return p[0] > 12 ? new DateTime(p[2], p[1], p[0]) : new DateTime(p[2], p[0], p[1]);
        }
        catch (ArgumentOutOfRangeException) { return null; }
    }

    public static (List<T> Items, string IsEnd) Page<T>(IEnumerable<T> newestFirst, string start)
    {
        int s = int.TryParse(En(start), out var x) && x > 0 ? x : 1;
        var all = newestFirst.ToList();
        return (all.Skip(s - 1).Take(10).ToList(), s - 1 + 10 >= all.Count ? "true" : "false");
    }
}
