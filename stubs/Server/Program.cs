// Stand-in for the service's API server, which can't be had here: a small working replacement.
// ASP.NET Core minimal API, state in memory (Store.cs), seeded from seed.json, listening where --urls says:
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--Token YOUR_API_TOKEN] [--Seed other.json]
// GET replies are plain JSON; POST replies are one ResultsModel written as a JSON string (see Api.Reply).
// SMS go to the console as "SMS to <mobile>: <text>". Billing (bank page, wallet top-up) is outside.
using System.Net;
using Server;
using static Server.Api;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.Logging.AddConsole();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
var app = builder.Build();
string token = app.Configuration["Token"] ?? "YOUR_API_TOKEN";
var db = Db.Load(app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
var S = db.S;

// Every handler runs under one lock; GET replies are serialized inside it.
void Get(string path, Func<Func<string, string>, object?> f) => app.MapGet(path, (HttpRequest r) =>
{
    string V(string k) => En(r.RouteValues[k]?.ToString() ?? "").Trim();
    lock (db) return f(V) is { } o ? Json(o) : Results.NotFound();
});
void Post(string path, Func<Body, Dictionary<string, object?>> f) => app.MapPost(path, async (HttpRequest r) =>
{
    var b = await Body.Read(r);
    if (b.S("Token") != token) return Reply(R("101", "توکن دسترسی نامعتبر است."));
    lock (db) return Reply(f(b));
});
const string NoMember = "کاربر یافت نشد.";
string PhotoUrl(Member m, string baseUrl) => m.Photo is null ? "" : $"{baseUrl}/api/Photo/{m.Id}?v={m.PhotoVer}";

// ---------------- account ----------------
Post("/api/MemberRegister/Set", b =>
{
    var mob = Mobile(b.S("Mobile"));
    string fn = b.S("Firstname").Trim(), ln = b.S("Lastname").Trim(), pw = b.S("Password");
    if (mob is null) return R("101", "شماره موبایل معتبر نیست.");
    if (fn == "" || ln == "") return R("101", "نام و نام خانوادگی الزامی است.");
    if (!PwOk(pw)) return R("101", "رمز عبور باید 4 تا 6 کاراکتر باشد.");
    var m = db.ByMobile(mob);
    if (m is { Active: true }) return R("102", "این شماره موبایل قبلا ثبت نام کرده است. لطفا وارد شوید.");
    if (m is not null) return R("104", "این شماره قبلا ثبت شده ولی فعال نشده است. کد فعال سازی را دوباره دریافت کنید.");
    m = db.NewMember(mob, fn, ln, pw);
    db.SendCode(m, b.S("Mobile"), false);
    return R("103", "کد فعال سازی به شماره موبایل شما پیامک شد.", ("code", "SMS"));
});
Post("/api/ConfirmRegister/Set", b =>
{
    var m = db.ByMobile(Mobile(b.S("Mobile")));
    if (m?.ActCode is null || m.ActCode != En(b.S("Code")).Trim() || DateTime.Now - m.ActAt > TimeSpan.FromMinutes(10))
        return R("105", "کد فعال سازی اشتباه است یا منقضی شده است.");
    m.Active = true; m.ActCode = null;
    return R("106", "حساب کاربری شما فعال شد. لطفا وارد شوید.");
});
Post("/api/SendUltraCode/Set", b =>
{
    var m = db.ByMobile(Mobile(b.S("Mobile")));
    if (m is null) return R("101", "این شماره موبایل ثبت نام نکرده است.");
    db.SendCode(m, b.S("Mobile"), false);
    return R("139", "کد فعال سازی جدید پیامک شد.");
});
Post("/api/Login/Set", b =>
{
    var m = db.ByMobile(Mobile(b.S("Mobile")));
    if (m is null) return R("107", "کاربری با این شماره موبایل یافت نشد. لطفا ثبت نام کنید.");
    if (m.Password != b.S("Password")) return R("108", "رمز عبور اشتباه است.");
    if (!m.Active) return R("110", "حساب کاربری شما هنوز فعال نشده است.");
    return R("109", "خوش آمدید.", ("Memid", m.Id.ToString()), ("Cityid", m.CityId.ToString()), ("Fname", m.Firstname),
        ("Lname", m.Lastname), ("Photo", PhotoUrl(m, b.Base)));
});
Post("/api/ForgetPassword/Set", b =>
{
    var m = db.ByMobile(Mobile(b.S("Mobile")));
    if (m is null) return R("111", "کاربری با این شماره موبایل یافت نشد. لطفا ثبت نام کنید.");
    if (m.ResetCode is not null && DateTime.Now - m.ResetAt < TimeSpan.FromMinutes(2))
        return R("113", "کد بازیابی که به تازگی پیامک شده هنوز معتبر است.");
    db.SendCode(m, b.S("Mobile"), true);
    return R("112", "کد بازیابی رمز عبور پیامک شد.");
});
Post("/api/ResetPassword/Set", b =>
{
    var m = db.ByMobile(Mobile(b.S("Mobile")));
    if (m?.ResetCode is null || m.ResetCode != En(b.S("Code")).Trim() || DateTime.Now - m.ResetAt > TimeSpan.FromMinutes(10))
        return R("114", "کد بازیابی اشتباه است یا منقضی شده است.");
    if (!PwOk(b.S("Password"))) return R("101", "رمز عبور باید 4 تا 6 کاراکتر باشد.");
    m.Password = b.S("Password"); m.ResetCode = null; m.Active = true;   // the SMS proved the mobile
    return R("115", "رمز عبور شما تغییر کرد. لطفا وارد شوید.");
});
Get("/api/ProvinceList/Get", V => S.Provinces.Select(p => new { ProvinceId = p.Id, ProvinceTitle = p.Title }).ToList());
Get("/api/CityList/Get/{id}", V => (S.Provinces.Find(p => p.Id.ToString() == V("id"))?.Cities ?? new())
    .Select(c => new { CityId = c.Id, CityTitle = c.Title }).ToList());
Post("/api/ServiceCity/Set", b =>
{
    var m = db.Mem(b.L("MemId"));
    if (m is null) return R("101", NoMember);
    var p = S.Provinces.Find(x => x.Id == b.L("ProvinceId"));
    if (p?.Cities.Find(c => c.Id == b.L("CityId")) is not { } c) return R("117", "این شهر در استان انتخاب شده نیست.");
    m.ProvinceId = p.Id; m.CityId = c.Id;
    return R("116", "شهر شما ثبت شد.", ("Cityid", c.Id.ToString()));
});
Get("/api/Credit/Get/{mem}", V => db.Mem(V("mem")) is { } m ? new { Credit = N(m.Credit) + " تومان" } : null);

// ---------------- catalogue and cart ----------------
Get("/api/CategoryList/Get", V => S.Categories.Select(c => new { CatId = c.Id, c.Title, c.Photo, Active = c.Default ? "active" : "" }).ToList());
Get("/api/ProductList/Get/{cat}", V => (S.Categories.Find(c => c.Id.ToString() == V("cat"))?.Products ?? new())
    .Select(p => new { ProdId = p.Id, CatId = int.Parse(V("cat")), p.Title, p.Photo }).ToList());
Get("/api/ProductServices/Get/{prod}", V => long.TryParse(V("prod"), out var id) && db.Prod(id) is { } p
    ? p.Variants.Select(v => new { PdId = v.Id.ToString(), PdTitle = v.Title,
        Services = v.Services.Select(s => new { s.Id, s.SId, s.Title, s.Price, DisabledServices = s.Disabled }).ToList() }).ToList()
    : null);
Post("/api/AddToCart/Set", b =>
{
    var m = db.Mem(b.L("MemId"));
    if (m is null) return R("101", NoMember);
    var ids = En(b.S("SerIds")).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Select(x => int.TryParse(x, out var n) ? n : -1).Distinct().ToList();
    var p = db.Prod(b.L("ProdId"));
    var v = p?.Variants.Find(v => ids.Count > 0 && ids.All(i => v.Services.Any(s => s.Id == i)));
    if (p is null || v is null) return R("119", "هیچ خدمت معتبری برای این محصول انتخاب نشده است.");
    var svcs = v.Services.Where(s => ids.Contains(s.Id)).ToList();
    foreach (var s in svcs)
        if (svcs.FirstOrDefault(t => t != s && s.Disabled.Contains("," + t.SId + ",")) is { } t)
            return R("119", $"خدمت {s.Title} با خدمت {t.Title} قابل انتخاب نیست.");
    var line = m.Cart.Find(l => l.V == v && l.S.Select(s => s.Id).OrderBy(i => i).SequenceEqual(svcs.Select(s => s.Id)));
    if (line is not null) line.Count++;
    else m.Cart.Add(new Line { Id = db.NewLineId(), P = p, V = v, S = svcs });
    return R("118", "به سبد خرید اضافه شد.", ("CartCount", db.CartCount(m)));
});
Get("/api/ViewCart/Get/{mem}", V => db.Mem(V("mem")) is { } m ? new
{
    Items = m.Cart.Select(l => new { l.Id, ProdId = l.P.Id, ProdSerId = string.Join(",", l.S.Select(s => s.Id)), l.P.Photo, l.Title,
        Price = N(l.Amount), ProdCount = l.Count, ServiceDetail = l.Detail }).ToList(),
    TotalAmount = N(db.Bill(m).Total)
} : null);
Post("/api/UpdateCartItem/Set", b =>
{
    var m = b.L("MemId") > 0 ? db.Mem(b.L("MemId")) : db.Members.Find(x => x.Cart.Any(l => l.Id == b.L("ItemId")));
    var line = m?.Cart.Find(l => l.Id == b.L("ItemId"));
    if (m is null || line is null) return R("121", "این مورد در سبد خرید شما نیست.");
    switch (b.S("Type").Trim().ToLowerInvariant())
    {
        case "plus": line.Count++; break;
        case "minus": if (--line.Count <= 0) m.Cart.Remove(line); break;
        case "delitem": m.Cart.Remove(line); break;
        default: return R("101", "نوع تغییر معتبر نیست.");
    }
    return R("120", "سبد خرید بروز شد.", ("CartCount", db.CartCount(m)));
});
Get("/api/ReviewOrder/Get/{mem}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var (t, d, g, p) = db.Bill(m);
    return new[] { new { CartCount = db.CartCount(m).ToString(), TotalAmount = N(t), DeliveryPrice = N(d), Gift = N(g), PayAmount = N(p),
        Description = $"هزینه ارسال {N(S.Delivery.Price)} تومان است و برای سفارش های از {N(S.Delivery.FreeFrom)} تومان رایگان. " +
                      $"سفارش های از {N(S.Gift.From)} تومان {S.Gift.Percent} درصد هدیه دارند (تا {N(S.Gift.Max)} تومان)." } };
});

// ---------------- addresses, times, payment ----------------
Get("/api/AddressList/Get/{mem}", V => db.Mem(V("mem")) is { } m
    ? m.Addresses.Select(a => new { LId = a.Id, a.ZoneId, a.Title, Address = a.Text, IsDisable = !db.Serves(m, a.ZoneId), a.Lat, a.Lng, ServiceType = "" }).ToList()
    : null);
Get("/api/ViewZones/Get/{city}", V => S.Provinces.SelectMany(p => p.Cities).FirstOrDefault(c => c.Id.ToString() == V("city")) is { } c
    ? c.Zones.Select(z => new { z.Id, ZoneTitle = z.Title, IsDisable = z.Disabled }).ToList()
    : new());
Post("/api/SaveFavAddress/Set", b =>
{
    var m = db.Mem(b.L("MemId"));
    if (m is null) return R("101", NoMember);
    string title = b.S("Title").Trim(), text = b.S("Address").Trim();
    if (title == "" || text == "") return R("127", "عنوان و متن آدرس الزامی است.");
    if (!db.Serves(m, (int)b.L("ZoneId"))) return R("127", "این منطقه در شهر شما تحت پوشش نیست.");
    var a = new Address { Id = db.NewAddrId(), ZoneId = (int)b.L("ZoneId"), Title = title, Text = text, Tel = b.S("TelNO").Trim(),
        Lat = b.S("Lat"), Lng = b.S("Lng") };
    m.Addresses.Add(a);
    return R("128", "آدرس شما ذخیره شد.", ("LocId", a.Id));
});
Post("/api/DeleteFavAddress/Set", b =>
{
    var m = db.Members.Find(x => (b.L("MemId") == 0 || x.Id == b.L("MemId")) && x.Addresses.Any(a => a.Id == b.L("LocId")));
    if (m is null) return R("101", "آدرس یافت نشد.");
    m.Addresses.RemoveAll(a => a.Id == b.L("LocId"));
    return R("129", "آدرس حذف شد.");
});
Get("/api/SourceDelivery/Get", V => db.SourceDays().Select(d => new { EnDate = EnDate(d.Item1), FaDate = FaDay(d.Item1),
    sTime = d.Item2.Select(s => new { hId = s.Item1, hTime = s.Item2 }).ToList() }).ToList());
Get("/api/DestinationDelivery/Get/{pick}", V => DateTime.TryParseExact(V("pick"), "yyyy-MM-dd HH-mm", System.Globalization.CultureInfo.InvariantCulture,
        System.Globalization.DateTimeStyles.None, out var pick)
    ? db.DestDays(pick).Select(d => new { EnDate = EnDate(d.Item1), FaDate = FaDay(d.Item1),
        dTime = d.Item2.Select(s => new { hId = s.Item1, hTime = s.Item2 }).ToList() }).ToList()
    : null);
Get("/api/ViewPayTypes/Get/{mem}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var p = db.Bill(m).Pay; bool low = m.Credit < p;
    object T(int id, string title, string desc, string icon, bool ok, string type, string color) => new { Id = id, Title = title, Description = desc,
        Font_Icon = icon, IsPayment = ok, PayType = type, PayAmount = N(p), IsDisable = ok ? "false" : "true", Color = color };
    return new { BankId = 1, BankType = "ملت", pt = new[] {
        T(0, "پرداخت از اعتبار", $"اعتبار شما: {N(m.Credit)} تومان", "fa-wallet", !low, "credit", low ? "#999999" : "#28a745"),
        T(1, "پرداخت آنلاین", "درگاه بانک", "fa-credit-card", true, "online", "#007bff"),
        T(3, "پرداخت نقدی", "پرداخت هنگام دریافت اقلام", "fa-money", true, "cash", "#17a2b8") } };
});
Get("/api/SubmitDiscount/Get/{code}/{mem}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var p = db.Bill(m).Pay;
    var d = S.Discounts.Find(x => string.Equals(x.Code, V("code"), StringComparison.OrdinalIgnoreCase));
    if (p == 0) return new[] { new { Result = "سبد خرید شما خالی است.", DisCount = N(0), Title = "", DId = 0 } };
    if (d is null) return new[] { new { Result = "کد تخفیف معتبر نیست.", DisCount = N(p), Title = "", DId = 0 } };
    return new[] { new { Result = "کد تخفیف اعمال شد.", DisCount = N(p - Db.Off(d, p)), d.Title, DId = d.Id } };
});
Dictionary<string, object?> Pay(Body b, bool credit)
{
    var m = db.Mem(b.L("MemId"));
    if (m is null) return R("101", NoMember);
    if (m.Cart.Count == 0) return R("122", "سبد خرید شما خالی است.");
    var src = m.Addresses.Find(a => a.Id == b.L("SrcAddId"));
    var dst = m.Addresses.Find(a => a.Id == b.L("DstAddId"));
    var ss = db.Slot(b.S("SrcDate"), b.S("SrcTime"));
    var ds = db.Slot(b.S("DstDate"), b.S("DstTime"));
    if (src is null || dst is null || !db.Serves(m, src.ZoneId) || !db.Serves(m, dst.ZoneId) || ss is null || ds is null
        || ss <= DateTime.Now || ss.Value.Date >= DateTime.Today.AddDays(S.DaysAhead)
        || ds < ss.Value.AddHours(S.ProcessHours) || ds.Value.Date >= ss.Value.Date.AddDays(S.DaysAhead))
        return R("126", "آدرس یا زمان دریافت و تحویل معتبر نیست. لطفا دوباره انتخاب کنید.");
    var (t, d, g, p) = db.Bill(m);
    var disc = b.L("Did") > 0 ? S.Discounts.Find(x => x.Id == b.L("Did")) : null;
    long off = disc is null ? 0 : Db.Off(disc, p);
    p -= off;
    if (credit && m.Credit < p) return R("125", $"اعتبار شما کافی نیست. اعتبار: {N(m.Credit)} تومان، مبلغ سفارش: {N(p)} تومان.");
    var o = new Order { No = db.NewOrderNo(), M = m, At = DateTime.Now, Src = src, Dst = dst, SrcAt = ss.Value, DstAt = ds.Value,
        SrcTime = b.S("SrcTime").Trim(), DstTime = b.S("DstTime").Trim(), PayTitle = credit ? "پرداخت از اعتبار" : "پرداخت نقدی",
        Lines = m.Cart, Total = t, Delivery = d, Gift = g, Off = off, Pay = p };
    db.Orders.Add(o);
    m.Cart = new();
    if (credit) { m.Credit -= p; m.Ledger.Add(new Entry { At = o.At, Desc = $"پرداخت سفارش {o.Id}", Amount = -p }); }
    db.Notify(m, $"ثبت سفارش {o.Id}", $"سفارش شما با شماره {o.Id} ثبت شد. دریافت اقلام: {FaDay(o.SrcAt)} ساعت {o.SrcTime}", o.At, "order");
    return R(credit ? "123" : "124", credit ? "سفارش شما ثبت شد و مبلغ آن از اعتبار شما کسر شد." : "سفارش شما ثبت شد. مبلغ هنگام دریافت اقلام پرداخت می شود.",
        ("OrderId", o.Id), ("CartCount", 0));
}
Post("/api/PayCredit/Set", b => Pay(b, true));
Post("/api/PayCash/Set", b => Pay(b, false));
Get("/api/OrderSubmited/{id}", V =>
{
    if (db.FindOrder(V("id")) is not { } o) return null;
    string H(string s) => WebUtility.HtmlEncode(s);
    var items = string.Concat(o.Lines.Select(l => $"<li>{H(l.Title)} ({l.Count}): {H(l.Detail)} - {N(l.Amount)} تومان</li>"));
    var html = $"<html><body dir=rtl><h3>سفارش شما با موفقیت ثبت شد</h3><p>شماره سفارش: {o.Id}</p>" +
        $"<p>دریافت اقلام: {FaDay(o.SrcAt)} ساعت {H(o.SrcTime)}<br>{H(o.Src.Text)}</p><p>تحویل اقلام: {FaDay(o.DstAt)} ساعت {H(o.DstTime)}<br>{H(o.Dst.Text)}</p>" +
        $"<ul>{items}</ul><p>جمع: {N(o.Total)} تومان، ارسال: {N(o.Delivery)} تومان، هدیه: {N(o.Gift)} تومان، تخفیف: {N(o.Off)} تومان</p>" +
        $"<p><b>مبلغ قابل پرداخت: {N(o.Pay)} تومان ({o.PayTitle})</b></p></body></html>";
    return new[] { new { Message = html } };
});

// ---------------- member: logs, messages, profile ----------------
Get("/api/OrdersLog/Get/{mem}/{start}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var (pg, end) = Page(db.Orders.Where(o => o.M == m).OrderByDescending(o => o.No), V("start"));
    return new { IsEnd = end, Logs = pg.Select(o => new { OrderDate = FaT(o.At), OrderId = o.Id, IsRate = o.Rate == 0, OrderRate = o.Rate,
        SrcAddress = o.Src.Text, SrcDate = FaDay(o.SrcAt), o.SrcTime, DstAddress = o.Dst.Text, DstDate = FaDay(o.DstAt), o.DstTime,
        PayAmount = N(o.Pay), o.PayTitle, StatusTitle = "ثبت شده", SrcExpert = "تعیین نشده", DstExpert = "تعیین نشده", IsShowRate = true }).ToList() };
});
Get("/api/OrderDetail/Get/{id}", V => db.FindOrder(V("id")) is { } o
    ? o.Lines.Select(l => new { l.P.Photo, l.Title, ProdCount = l.Count.ToString(), Amount = N(l.Amount), SerDetail = l.Detail }).ToList()
    : null);
Post("/api/SubmitOrderRate/Set", b =>
{
    var o = db.FindOrder(b.S("OrderId"));
    if (o is null || o.Rate > 0) return R("137", o is null ? "سفارش یافت نشد." : "این سفارش قبلا امتیاز گرفته است.");
    if (b.L("OrderRate") is < 1 or > 5) return R("101", "لطفا امتیاز 1 تا 5 را انتخاب کنید.");
    o.Rate = (int)b.L("OrderRate"); o.RateDesc = b.S("RateDesc").Trim();
    return R("138", "امتیاز شما ثبت شد. سپاس از شما");
});
Get("/api/TransactionsLog/Get/{mem}/{start}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var (pg, end) = Page(Enumerable.Reverse(m.Ledger), V("start"));
    return new { IsEnd = end, Logs = pg.Select(e => new { TransDesc = e.Desc, InsDate = FaT(e.At), TransType = e.Amount >= 0 ? "واریز" : "برداشت",
        Amount = N(Math.Abs(e.Amount)), Color = e.Amount >= 0 ? "#28a745" : "#dc3545" }).ToList() };
});
Get("/api/NotificationsByMemId/Get/{mem}/{start}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var (pg, end) = Page(m.Notes.OrderByDescending(n => n.Id), V("start"));
    return new { IsEnd = end, List = pg.Select(n => new { ID = n.Id.ToString(), MType = n.Type, n.Title, Description = n.Text, MessageCustomerID = n.Guid,
        RecieverMemberID = m.Id.ToString(), IsGlobal = "false", IsSeen = n.Seen ? "true" : "false", InsDate = FaT(n.At) }).ToList() };
});
Get("/api/CheckNotification/Get/{mem}", V =>
{
    if (db.Mem(V("mem")) is not { } m) return null;
    var unread = m.Notes.Where(n => !n.Seen).OrderByDescending(n => n.Id).ToList();
    return new[] { new { HasMsg = unread.Count > 0, Items = unread.Select(n => new { n.Title, Description = n.Text, MsgDate = FaT(n.At) }).ToList() } };
});
Post("/api/NotifyRead/Set", b =>
{
    if (db.Mem(b.L("MemId")) is not { } m) return R("101", NoMember);
    m.Notes.ForEach(n => n.Seen = true);
    return R("140", "پیام ها خوانده شدند.");
});
app.MapGet("/api/Profile/Get/{mem}", (HttpRequest r, string mem) =>
{
    lock (db) return db.Mem(mem) is { } m ? Json(new { MemId = m.Id, m.IsMale, m.Firstname, m.Lastname, m.Email,
        BirthDate = m.BirthDate is { } bd ? Fa(bd) : "", Photo = PhotoUrl(m, $"{r.Scheme}://{r.Host}"), m.Mobile }) : Results.NotFound();
});
Post("/api/UpdateProfile/Set", b =>
{
    if (db.Mem(b.L("MemId")) is not { } m) return R("101", NoMember);
    string fn = b.S("Firstname").Trim(), ln = b.S("Lastname").Trim(), email = b.S("Email").Trim(), birth = b.S("BirthDate").Trim();
    if (fn == "" || ln == "") return R("101", "نام و نام خانوادگی الزامی است.");
    if (email != "" && !System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return R("101", "ایمیل معتبر نیست.");
    var bd = birth == "" ? null : Birth(birth);
    if (birth != "" && bd is null) return R("101", "تاریخ تولد معتبر نیست.");
    m.Firstname = fn; m.Lastname = ln; m.Email = email; m.BirthDate = bd; m.IsMale = b.S("IsMale") != "false";
    return R("131", "اطلاعات کاربری شما بروز رسانی شد.", ("Fname", fn), ("Lname", ln));
});
Post("/api/UpdatePassword/Set", b =>
{
    if (db.Mem(b.L("MemId")) is not { } m) return R("101", NoMember);
    if (b.S("OldPassword") != m.Password) return R("132", "رمز عبور فعلی اشتباه است.");
    if (b.S("NewPassword") != b.S("ConfirmPassword") || !PwOk(b.S("NewPassword")))
        return R("133", "رمز جدید و تکرار آن باید یکسان و 4 تا 6 کاراکتر باشند.");
    m.Password = b.S("NewPassword");
    return R("134", "رمز عبور شما تغییر کرد.");
});
Post("/api/ChangeProfilePhoto/Set", b =>
{
    if (db.Mem(b.L("MemId")) is not { } m) return R("101", NoMember);
    var bytes = b.Bytes("Photo");
    if (bytes is null || bytes.Length == 0) return R("135", "تصویری ارسال نشده است.");
    if (bytes.Length > 1024 * 1024) return R("136", "حجم تصویر بیش از 1 مگابایت است.");
    m.Photo = bytes; m.PhotoVer++;
    return R("130", "تصویر پروفایل شما ذخیره شد.", ("Photo", PhotoUrl(m, b.Base)));
});
// The picture itself, at the address Login, Profile and ChangeProfilePhoto give as Photo.
app.MapGet("/api/Photo/{mem}", (string mem) =>
{
    lock (db)
    {
        if (db.Mem(mem)?.Photo is not { } p) return Results.NotFound();
        var type = p is [0xFF, 0xD8, ..] ? "image/jpeg" : p is [0x89, 0x50, ..] ? "image/png" : p is [0x47, 0x49, ..] ? "image/gif" : "application/octet-stream";
        return Results.File(p, type);
    }
});

app.Run();
