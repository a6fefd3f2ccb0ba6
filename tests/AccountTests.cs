/*
 * UI tests for the account pages: registering with SMS activation, logging in, resetting a
 * forgotten password, picking a service city, the agreement page and the menu's logout. Each test
 * drives the pages through the AppTest helpers, then checks both what the app shows and what the
 * server now holds by calling its API directly. The Member helper builds accounts straight on the
 * server, so a test can start from an inactive, active or cityless member without using the pages.
 * As the assertions read them, login status 109 means the right password of an active member, 108
 * a wrong password, 107 an unknown mobile and 110 a registered member that is not yet active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using AndroidPhone;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.View;
using Belvotix.Mobile.View.Account;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Belvotix.Mobile.Tests
{
    public class AccountTests : AppTest
    {
        /// <summary>
        /// Placeholder colour the pages give an empty required field after a refused submit.
        /// </summary>
        static readonly Color Red = Color.FromHex("#ff6557");

        /// <summary>A member on the server only (the settings untouched): registered, active unless asked, no city.</summary>
        static string Member(bool active = true)
        {
            // Registering leaves the member inactive and texts an activation code; confirming with
            // that code activates it. The mobile is posted as a number, so long.Parse drops the
            // string's leading zero.
            var mobile = TestServer.NewMobile();
            TestServer.Post("api/MemberRegister/Set", new { Firstname = "مینا", Lastname = "کریمی", Mobile = long.Parse(mobile), Password = "1234" });
            if (active) TestServer.Post("api/ConfirmRegister/Set", new { Mobile = long.Parse(mobile), Code = TestServer.Code(mobile) });
            return mobile;
        }

        /// <summary>
        /// Logs in on the server rather than through the app, so a test can read the status and
        /// member fields without changing the app's settings.
        /// </summary>
        static JObject ServerLogin(string mobile, string password) =>
            TestServer.Post("api/Login/Set", new { Mobile = long.Parse(mobile), Password = password });

        /// <summary>
        /// Register is reached the way a user reaches it, through Login's register button.
        /// </summary>
        static Register OpenRegister() { Click(WithText<Button>(Launch<Login>(), "ثبت نام")); return Page<Register>(); }

        static void FillRegister(Register page, string name, string famil, string mobile, string password)
        {
            Type(page, "tbName", name);
            Type(page, "tbFamil", famil);
            Type(page, "tbMobile", mobile);
            Type(page, "tbPassword", password);
        }

        static Active RegisterNew(string mobile)
        {
            var page = OpenRegister();
            FillRegister(page, "مینا", "کریمی", mobile, "1234");
            Click(page, "btnRegister");
            return Page<Active>();
        }

        static void TypeCode(Active page, string code)
        {
            // Types one digit into each box, tbNum1 to tbNum4, so the code needs at least four
            // characters or code[i] throws.
            for (int i = 0; i < 4; i++) Type(page, "tbNum" + (i + 1), code[i].ToString());
            Click(page, "btnActive");
        }

        /// <summary>Records every TranslationX the entry takes (the shake).</summary>
        static List<double> Moves(Entry entry)
        {
            var moves = new List<double>();
            // The handler is attached on the UI thread and appends the entry's offset on every
            // change, so the list fills while the shake animation runs.
            Phone.Invoke(() => entry.PropertyChanged += (s, e) => { if (e.PropertyName == "TranslationX") moves.Add(entry.TranslationX); });
            return moves;
        }

        [Fact]
        public void Register_posts_the_member_and_a_new_mobile_opens_Active_with_the_code_boxes()
        {
            var mobile = TestServer.NewMobile();
            var active = RegisterNew(mobile);

            Assert.True(Visible(active, "tbNum1") && Visible(active, "tbNum4") && Visible(active, "btnActive"));
            Assert.False(Visible(active, "btnResend"));
            // The label shows the mobile in Persian digits, as En2Fa writes it.
            Assert.Contains(pubClass.En2Fa(mobile), Named<Label>(active, "lblActive").Text);
            Assert.Matches(@"^\d{4}$", TestServer.Code(mobile));   // the code went out by SMS
            Assert.Equal("110", (string)ServerLogin(mobile, "1234")["status"]);   // registered with its password, not active yet
        }

        [Fact]
        public void Register_sends_a_known_mobile_to_Login_and_shakes_an_empty_field_without_posting()
        {
            var page = OpenRegister();
            var mobile = TestServer.NewMobile();
            var name = Named<Entry>(page, "tbName");
            var nameMoves = Moves(name);
            var familMoves = Moves(Named<Entry>(page, "tbFamil"));
            FillRegister(page, "", "کریمی", mobile, "1234");
            Click(page, "btnRegister");
            Popup<MyAlertsForm>();
            Assert.Contains("کلیه گزینه های فرم الزامی است", PopupText());
            // Only the empty name field shakes: its offset swings between -15 and 15 and comes
            // back to 0, while the filled family field never moves.
            Assert.Equal((-15, 15, 0), (nameMoves.Min(), nameMoves.Max(), nameMoves.Last()));
            Assert.Empty(familMoves);
            Assert.Equal(Red, name.PlaceholderColor);
            // Nothing reached the server: no code was texted, and the mobile is still unknown
            // (107).
            Assert.Equal(0, TestServer.SmsCount(mobile));
            Assert.Equal("107", (string)ServerLogin(mobile, "1234")["status"]);

            ClosePopup();
            // The seed's mobile is already registered, so Register returns to Login with the
            // already-registered message.
            FillRegister(page, "مینا", "کریمی", TestServer.SeedMobile, "1234");
            Click(page, "btnRegister");
            Page<Login>();
            Assert.Contains("قبلا ثبت نام کرده است", PopupText());
        }

        [Fact]
        public void Active_code_from_the_SMS_activates_the_member_and_opens_Login()
        {
            var mobile = TestServer.NewMobile();
            TypeCode(RegisterNew(mobile), TestServer.Code(mobile));
            Page<Login>();
            Assert.Equal("109", (string)ServerLogin(mobile, "1234")["status"]);
        }

        [Fact]
        public void Active_for_a_registered_mobile_offers_resend_rejects_a_wrong_code_and_takes_the_new_one()
        {
            // A registered member that was never activated: Register for this mobile shows only
            // the resend button, without the code boxes.
            var mobile = Member(active: false);
            var page = OpenRegister();
            FillRegister(page, "مینا", "کریمی", mobile, "1234");
            Click(page, "btnRegister");
            var active = Page<Active>();
            Assert.True(Visible(active, "btnResend"));
            Assert.False(Visible(active, "tbNum1") || Visible(active, "btnActive"));

            Click(active, "btnResend");
            // Making the member already texted one code, so skip: 1 is passed to read the newer
            // code the resend sent.
            var code = TestServer.Code(mobile, skip: 1);
            Until(() => Visible(active, "tbNum1") && Visible(active, "btnActive") && !Visible(active, "btnResend"), "the boxes after a resend");

            // Any other four-digit code: one less than the real one, so "0427" gives "0426", or
            // "1111" when the real code is "0000", which would otherwise give -1.
            TypeCode(active, code == "0000" ? "1111" : (int.Parse(code) - 1).ToString("0000"));
            Popup<MyAlertsForm>();
            Assert.Contains("کد فعال سازی اشتباه است", PopupText());
            // A wrong code keeps the user on the same Active page, where the right code is then
            // typed.
            Assert.Same(active, Phone.TopPage);
            ClosePopup();

            TypeCode(active, code);
            Page<Login>();
            Assert.Equal("109", (string)ServerLogin(mobile, "1234")["status"]);
        }

        [Fact]
        public void Login_stores_the_member_and_opens_MainPage()
        {
            Launch<Login>();
            LogIn(TestServer.SeedMobile, TestServer.SeedPassword);
            Page<Home>();
            // After login MainPage is the last page on the modal stack, with Home shown in it.
            Assert.IsType<MainPage>(Phone.ModalStack.Last());
            Assert.True(Settings.Logination);
            // The seed member's stored values, which the test expects as member 1 in city 11.
            Assert.Equal(("1", "11", "علی", "محمدی", TestServer.SeedMobile),
                (Settings.MemberId, Settings.CityId, Settings.FirstName, Settings.LastName, Settings.Mobile));
        }

        [Fact]
        public void Login_answers_each_server_status_and_sends_nothing_with_an_empty_field()
        {
            Launch<Login>();
            // A wrong password shows its popup, stays on Login and leaves the app logged out.
            var login = LogIn(TestServer.SeedMobile, "9999");
            Popup<MyAlertsForm>();
            Assert.Contains("رمز عبور اشتباه است", PopupText());
            Assert.Same(login, Phone.TopPage);
            Assert.False(Settings.Logination);

            Launch<Login>();
            // A mobile the server does not know is sent on to Register.
            LogIn(TestServer.NewMobile(), "1234");
            Page<Register>();

            Launch<Login>();
            // An inactive member is sent to Active with only the resend button.
            var sleeper = Member(active: false);
            LogIn(sleeper, "1234");
            Assert.True(Visible(Page<Active>(), "btnResend"));

            Launch<Login>();
            // A member without a city is sent to SetCity, with city 0 and its mobile stored in the
            // settings.
            var cityless = Member();
            LogIn(cityless, "1234");
            Page<SetCity>();
            Assert.Equal("0", Settings.CityId);
            Assert.Equal(cityless, Settings.Mobile);

            // Clears the login left by the cityless member before the last case.
            Settings.Logination = false;
            login = Launch<Login>();
            var password = Named<Entry>(login, "tbPassword");
            var moves = Moves(password);
            LogIn(TestServer.SeedMobile, "");
            // Waits until the password field has shaken and settled back at 0 before checking its
            // colour.
            Until(() => moves.Count > 0 && password.TranslationX == 0, "the password field shakes");
            Assert.Equal(Red, password.PlaceholderColor);
            // For a second neither a popup nor another page may appear, which is how the test sees
            // that the empty password posted nothing.
            Assert.False(Phone.WaitFor(() => Phone.TopPopup != null || Phone.TopPage != login, 1000), "nothing is sent: " + Phone.Describe());
        }

        [Fact]
        public void Forgot_opens_Reset_and_the_SMS_code_changes_the_password()
        {
            // This member has no city, so logging in with the new password below lands on SetCity.
            var mobile = Member();
            Click(WithText<Button>(Launch<Login>(), "فراموشی رمز عبور"));
            var forgot = Page<Forgot>();
            Type(forgot, "tbMobile", mobile);
            Click(WithText<Button>(forgot, "دریافت SMS"));
            var reset = Page<Reset>();
            // Reset carries over the mobile typed on Forgot.
            Assert.Equal(mobile, Named<Entry>(reset, "tbMobile").Text);

            Type(reset, "tbCode", TestServer.Code(mobile, skip: 1));
            Type(reset, "tbPassword", "5678");
            Click(WithText<Button>(reset, "ذخیره رمز جدید"));
            Page<Login>();
            Assert.Contains("رمز عبور شما تغییر کرد", PopupText());
            ClosePopup();

            LogIn(mobile, "5678");
            Page<SetCity>();
            // The old password is now refused as wrong (108).
            Assert.Equal("108", (string)ServerLogin(mobile, "1234")["status"]);
        }

        [Fact]
        public void Forgot_and_Reset_answer_a_wrong_code_an_unknown_mobile_and_an_empty_one()
        {
            var mobile = Member();
            Click(WithText<Button>(Launch<Login>(), "فراموشی رمز عبور"));
            var forgot = Page<Forgot>();
            // Three cases in turn: the mobile box empty, a mobile the server does not know, then a
            // known mobile with a wrong code.
            Click(WithText<Button>(forgot, "دریافت SMS"));
            Popup<MyAlertsForm>();
            Assert.Contains("درج شماره موبایل الزامی است", PopupText());
            ClosePopup();

            Type(forgot, "tbMobile", TestServer.NewMobile());
            Click(WithText<Button>(forgot, "دریافت SMS"));
            Page<Register>();
            Assert.Contains("لطفا ثبت نام کنید", PopupText());

            Click(WithText<Button>(Launch<Login>(), "فراموشی رمز عبور"));
            forgot = Page<Forgot>();
            Type(forgot, "tbMobile", mobile);
            Click(WithText<Button>(forgot, "دریافت SMS"));
            var reset = Page<Reset>();
            var code = TestServer.Code(mobile, skip: 1);
            // Any four digits but the real code: "0000", or "1111" when the real code is "0000".
            Type(reset, "tbCode", code == "0000" ? "1111" : "0000");
            Type(reset, "tbPassword", "5678");
            Click(WithText<Button>(reset, "ذخیره رمز جدید"));
            Popup<MyAlertsForm>();
            Assert.Contains("کد بازیابی اشتباه است", PopupText());
            Assert.Same(reset, Phone.TopPage);
            // The password is unchanged: the old one still logs in (109).
            Assert.Equal("109", (string)ServerLogin(mobile, "1234")["status"]);
        }

        static SetCity CitylessMember(out string mobile)
        {
            // Logs a new cityless member in on the server and writes the settings a login would
            // write, with city 0, then opens SetCity directly; mobile is assigned inside the call,
            // before Member's result is used.
            var login = ServerLogin(mobile = Member(), "1234");
            Settings.Logination = true;
            Settings.MemberId = (string)login["Memid"];
            Settings.CityId = "0";
            return Launch<SetCity>();
        }

        /// <summary>
        /// Reads the picker's items on the UI thread; the result is null until the page has loaded
        /// them, which the Until conditions allow for with ?.
        /// </summary>
        static IList<T> Items<T>(Picker picker) => Phone.Invoke(() => picker.ItemsSource?.Cast<T>().ToList());

        [Fact]
        public void SetCity_loads_provinces_then_the_picked_one_s_cities_and_saves_the_city()
        {
            var page = CitylessMember(out var mobile);
            var state = Named<Picker>(page, "ddlState");
            var city = Named<Picker>(page, "ddlCity");
            // The test expects two provinces in the seed, and cities 21 and 22 in province 2.
            Until(() => Items<ProvinceModel>(state)?.Count == 2, "the provinces load");
            // The index is found from the province id, so the test does not depend on the order of
            // the items.
            Phone.Invoke(() => state.SelectedIndex = Items<ProvinceModel>(state).ToList().FindIndex(p => p.ProvinceId == 2));
            Until(() => Items<CityModel>(city)?.Select(c => c.CityId).SequenceEqual(new[] { 21, 22 }) == true, "the cities of province 2 load");
            Phone.Invoke(() => city.SelectedIndex = 0);
            Click(WithText<Button>(page, "ثبت شهر سرویس دهی"));
            Page<Home>();
            Assert.Equal(("2", "21"), (Settings.ProvinceId, Settings.CityId));
            // The city is saved on the server too: a new login replies with Cityid 21.
            Assert.Equal("21", (string)ServerLogin(mobile, "1234")["Cityid"]);
        }

        [Fact]
        public void SetCity_without_both_picks_shows_the_popup_and_saves_nothing()
        {
            var page = CitylessMember(out var mobile);
            var state = Named<Picker>(page, "ddlState");
            Until(() => Items<ProvinceModel>(state)?.Count == 2, "the provinces load");
            // Nothing is picked yet, so the save is refused.
            Click(WithText<Button>(page, "ثبت شهر سرویس دهی"));
            Popup<MyAlertsForm>();
            Assert.Contains("کلیه گزینه های فرم الزامی است", PopupText());
            ClosePopup();

            // Only a province is picked and the city stays empty, so the save is refused the same
            // way.
            Phone.Invoke(() => state.SelectedIndex = 0);
            Until(() => Items<CityModel>(Named<Picker>(page, "ddlCity"))?.Count > 0, "the cities load");
            Click(WithText<Button>(page, "ثبت شهر سرویس دهی"));
            Popup<MyAlertsForm>();
            Assert.Same(page, Phone.TopPage);
            // Neither the app nor the server has a city after the refused saves.
            Assert.Equal(("0", "0"), (Settings.CityId, (string)ServerLogin(mobile, "1234")["Cityid"]));
        }

        [Fact]
        public void Agreement_link_opens_Agree_whose_button_returns_to_Register()
        {
            var register = OpenRegister();
            // The agreement link is the first Label on Register that has a gesture recognizer.
            Tap(Phone.Invoke(() => All(register).OfType<Label>().First(l => l.GestureRecognizers.Count > 0)));
            var agree = Page<Agree>();
            Click(WithText<Button>(agree, "بازگشت"));
            // Back opens a new Register page rather than returning to the earlier one.
            Assert.NotSame(register, Page<Register>());
        }

        [Fact]
        public void Menu_shows_the_name_and_balance_and_logout_clears_the_member_and_opens_Login()
        {
            // The settings are written as a login would write them, with the names from the
            // server's login reply, so Home opens without going through Login.
            var seed = ServerLogin(TestServer.SeedMobile, TestServer.SeedPassword);
            Settings.Logination = true;
            Settings.MemberId = "1";
            Settings.CityId = "11";
            Settings.FirstName = (string)seed["Fname"];
            Settings.LastName = (string)seed["Lname"];
            Launch<Home>();
            var main = (MainPage)Phone.App.MainPage;
            string credit;
            using (var http = new HttpClient())
                credit = (string)JObject.Parse(http.GetStringAsync(TestServer.Address + "api/Credit/Get/1").Result)["Credit"];
            // The menu shows the balance in Persian digits between parentheses.
            Until(() => Named<Label>(main, "lblCredit").Text == "(" + pubClass.En2Fa(credit) + ")", "the balance from Credit/Get");
            Assert.Equal("علی محمدی", Named<Label>(main, "lblUsername").Text);

            Tap(WithText<Label>(main, "خروج از نمونه"));
            Page<Login>();
            Assert.False(Settings.Logination);
            // Logout empties all four member settings as well as the login flag.
            Assert.Equal(("", "", "", ""), (Settings.MemberId, Settings.CityId, Settings.FirstName, Settings.LastName));
            Launch<Login>();
        }
    }
}
