using System;
using System.Collections;
using System.IO;
using System.Linq;
using AndroidPhone;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.View;
using Belvotix.Mobile.View.Account;
using Plugin.Messaging;
using Xamarin.Forms;
using Xunit;

namespace Belvotix.Mobile.Tests
{
    public class MemberTests : AppTest, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this runs once
        /// per test.
        /// </summary>
        public void Dispose()
        {
            // Cleared so a later test that taps the photo does not pick up this test's file.
            Environment.SetEnvironmentVariable("PICKED_PHOTO", null);
            // Fails any test after which the phone holds recorded errors, even if its own asserts
            // passed.
            Assert.Empty(Phone.Errors);
        }

        /// <summary>Orders for the member in the settings, as the order pages make them: cart, then pay (cash or credit).</summary>
        static void Orders(int count, bool credit = false, int address = 0, int prod = 101, string services = "1")
        {
            // An address of 0 means none was given, so a new favourite address is saved for MemId
            // and its LocId is used as both source and destination. MemId parses
            // Settings.MemberId, so the settings must name the member before this runs.
            if (address == 0)
                address = (int)TestServer.Post("api/SaveFavAddress/Set", new { MemId, ZoneId = 111, Title = "خانه", Address = "تهران، خیابان آزادی" })["LocId"];
            // The first source slot is taken; every order in the loop reuses the same date and
            // time.
            var src = TestServer.Get("api/SourceDelivery/Get")[0];
            // The time is the first hTime of the slot's sTime list.
            string srcDate = (string)src["EnDate"], srcTime = (string)src["sTime"][0]["hTime"];
            // The destination route is built from the source slot. A date written with slashes
            // becomes dashes, and only the first five characters of the time are kept with the
            // colon turned into a dash, so "08:00-10:00" gives "08-00".
            var dst = TestServer.Get("api/DestinationDelivery/Get/" + srcDate.Replace("/", "-") + " " + srcTime.Substring(0, 5).Replace(":", "-"))[0];
            // Each pass makes exactly one order holding one cart item, so count is the number of
            // orders and, for credit payments, of ledger debits.
            for (int i = 0; i < count; i++)
            {
                // The cart must be filled before paying, since the payment route takes the
                // member's cart.
                TestServer.Post("api/AddToCart/Set", new { MemId, ProdId = prod, SerIds = services });
                // Did is sent as 0 on every order.
                var paid = TestServer.Post(credit ? "api/PayCredit/Set" : "api/PayCash/Set", new { MemId, SrcAddId = address, DstAddId = address,
                    SrcDate = srcDate, SrcTime = srcTime, DstDate = (string)dst["EnDate"], DstTime = (string)dst["dTime"][0]["hTime"], Did = 0 });
                // The test expects status "123" from a credit payment and "124" from a cash one,
                // and stops at the first order that returns anything else.
                Assert.Equal(credit ? "123" : "124", (string)paid["status"]);
            }
        }

        /// <summary>Taps the side menu's entry with this text (the app started on Home).</summary>
        static void Menu(string entry)
        {
            // The app's MainPage must be a MainPage, so this only works after launching on Home;
            // Master holds the side menu.
            var main = Phone.Invoke(() => (MainPage)Phone.App.MainPage);
            // WithText throws if no label in the menu has exactly this text, and Tap uses that
            // label's first TapGestureRecognizer.
            Tap(WithText<Label>(main.Master, entry));
        }

        /// <summary>
        /// A list not yet loaded has a null ItemsSource; the empty array lets Until compare Count
        /// without a null check.
        /// </summary>
        static IList Source(ListView list) => Phone.Invoke(() => (IList)list.ItemsSource) ?? new object[0];

        /// <summary>
        /// Assumes each row's template is a ViewCell and that row i has already been created by the
        /// list.
        /// </summary>
        static Xamarin.Forms.View Row(ListView list, int i) =>
            Phone.Invoke(() => ((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[i]).View);

        [Fact]
        public void Wallet_shows_the_balance_and_pay_opens_the_top_up_page_with_the_grouped_amount()
        {
            // A fresh member has no payments, so the balance starts at zero.
            TestServer.SignUp();
            Launch<Home>();
            Menu("کیف پول");
            var page = Page<Credit>();
            // The balance label shows Persian digits with the currency word.
            Until(() => Named<Label>(page, "lblCurrentCredit").Text == "۰ تومان", "the balance");
            Type(page, "tbAmount", "50000");
            // Typing "50000" is reformatted in place into grouped Persian digits.
            Assert.Equal("۵۰,۰۰۰", Named<Entry>(page, "tbAmount").Text);
            Click(page, "btnCredit");
            var uri = Phone.OpenedUris.Last().ToString();
            // The URI still carries the plain digits 50000, so the grouping and digit change apply
            // only to the display.
            Assert.StartsWith("http://payment.shop.example/creditcharge/post-data?MemId=" + MemId + "&Amount=50000&Fullname=", uri);
            // No popup means the amount was accepted.
            Assert.Null(Phone.TopPopup);

            Click(page, "btnOldTransactions");
            var log = Page<TransactionsLog>();
            // A member with no credit payments has an empty ledger, and the older button stays
            // hidden when there is nothing more to load.
            Until(() => Source(Named<ListView>(log, "lstTransactions")).Count == 0 && !Visible(log, "btnOldTransactions"), "an empty ledger, no older button");
        }

        [Fact]
        public void Wallet_refuses_an_empty_or_zero_amount()
        {
            TestServer.SignUp();
            var page = Launch<Credit>("credit");
            // The empty text, a zero and a lone minus sign are each refused with the same popup.
            foreach (var amount in new[] { "", "0", "-" })
            {
                Type(page, "tbAmount", amount);
                Click(page, "btnCredit");
                PopupSays("مبلغ وارد شده نامعتبر است!");
            }
            // No refused amount opened a payment URI.
            Assert.Empty(Phone.OpenedUris);
        }

        [Fact]
        public void Transactions_list_the_ledger_newest_first_and_older_appends_the_next_page()
        {
            // Member 2 of the seed (1,000,000 credit) is this test's alone: only credit payments write a ledger.
            Settings.Logination = true; Settings.MemberId = "2"; Settings.CityId = "11"; Settings.Mobile = "09120000002";
            // Ten credit payments for product 301 with service 15, at the member's seeded address
            // 2.
            Orders(10, credit: true, address: 2, prod: 301, services: "15");
            var credit = Launch<Credit>("credit");
            // The seed holds 1,000,000 and each payment costs 20,000, so 10 × 20,000 leaves
            // 800,000.
            Until(() => Named<Label>(credit, "lblCurrentCredit").Text == "۸۰۰,۰۰۰ تومان", "the balance after ten payments");
            Click(credit, "btnOldTransactions");
            var page = Page<TransactionsLog>();
            var list = Named<ListView>(page, "lstTransactions");
            // The ledger holds eleven entries, the ten debits and the opening charge, so the first
            // page shows ten and offers the older button.
            Until(() => Source(list).Count == 10 && Visible(page, "btnOldTransactions"), "the first page of ten and the older button");
            var first = (TransactionsLogs)Source(list)[0];
            // Only the first 17 characters of the description are compared, because the order
            // number after the prefix differs per run. Ledger amounts use Latin digits with
            // commas, unlike the balance label.
            Assert.Equal(("پرداخت سفارش BRO-", "برداشت", "20,000"), (first.TransDesc.Substring(0, 17), first.TransType, first.Amount));

            Click(page, "btnOldTransactions");
            // The eleventh entry is appended below the ten already shown rather than replacing
            // them, and the button hides because no more remain.
            Until(() => Source(list).Count == 11 && !Visible(page, "btnOldTransactions"), "the last page appended");
            var last = (TransactionsLogs)Source(list)[10];
            // The oldest entry is the opening charge of 1,000,000.
            Assert.Equal(("شارژ کیف پول", "واریز", "1,000,000"), (last.TransDesc, last.TransType, last.Amount));
        }

        [Fact]
        public void Past_orders_page_by_ten_and_more_details_lists_the_items()
        {
            TestServer.SignUp();
            // Ten orders of product 101, then one newer order of product 102 with service 8,
            // eleven in all.
            Orders(10);
            Orders(1, prod: 102, services: "8");
            Launch<Home>();
            Menu("سفارش های پیشین");
            var page = Page<OrdersLog>();
            var list = Named<ListView>(page, "lstOrders");
            Until(() => Source(list).Count == 10 && Visible(page, "btnOldOrder"), "the first ten orders");
            // Substring(4) drops the four-character prefix ("BRO-" in the other tests) so the rest
            // parses as a number.
            var ids = Source(list).Cast<OrdersLogs>().Select(o => int.Parse(o.OrderId.Substring(4))).ToList();
            // The first page must already be sorted newest first.
            Assert.Equal(ids.OrderByDescending(i => i), ids);

            Click(page, "btnOldOrder");
            Until(() => Source(list).Count == 11 && !Visible(page, "btnOldOrder"), "the oldest order appended");
            // The appended order's id is one below the smallest shown, so the server numbers this
            // member's orders consecutively and none is skipped between pages.
            Assert.Equal(ids.Min() - 1, int.Parse(((OrdersLogs)Source(list)[10]).OrderId.Substring(4)));

            // Row 0 is the newest order, the single product 102 order made last.
            var row = Row(list, 0);
            var details = Named<ListView>(row, "lstOrderDetails");
            Tap(WithText<Label>(row, "جزئیات بیشتر"));
            // The details list loads on tap and becomes visible only then.
            Until(() => Source(details).Count == 1 && details.IsVisible, "the order's items");
            var item = (OrderDetailModel)Source(details)[0];
            // ProdCount comes back as a string.
            Assert.Equal(("کت و شلوار", "1", "خشکشویی"), (item.Title, item.ProdCount, item.SerDetail));
        }

        [Fact]
        public void Past_orders_already_shown_reload_in_their_order_when_the_page_returns()
        {
            TestServer.SignUp();
            Orders(25);
            Launch<Home>();
            Menu("سفارش های پیشین");
            var page = Page<OrdersLog>();
            var list = Named<ListView>(page, "lstOrders");
            // Ids is read again after each reload so it can be compared with the ids first seen.
            int[] Ids() => Source(list).Cast<OrdersLogs>().Select(o => int.Parse(o.OrderId.Substring(4))).ToArray();
            foreach (var count in new[] { 10, 20, 25 })
            {
                // The button stays visible while fewer than 25 are shown: 10 and 20 show it, 25
                // hides it.
                Until(() => Source(list).Count == count && Visible(page, "btnOldOrder") == count < 25, count + " orders");
                if (count < 25) Click(page, "btnOldOrder");
            }
            var ids = Ids();
            Assert.Equal(ids.OrderByDescending(i => i), ids);
            // Each pass rates the next row, top to bottom, with five stars.
            for (int rated = 1; rated <= 3; rated++) // each rating returns to the page, which reloads its three pages
            {
                // In a row, the first Image with any gesture recognizer is the one that opens the
                // rating page.
                Tap(Phone.Invoke(() => All(Row(list, rated - 1)).OfType<Image>().First(i => i.GestureRecognizers.Count > 0)));
                var rate = Page<OrderRate>();
                Tap(Named<Image>(rate, "starBlankFive"));
                Click(rate, "btnOrderRate");
                PopupSays("امتیاز شما ثبت شد.");
                // After a rating the page reloads all three pages. The number of orders whose
                // IsRate is false must equal the number rated so far, and all 25 must still be
                // there.
                Until(() => Source(list).Count == 25 && Source(list).Cast<OrdersLogs>().Count(o => !o.IsRate) == rated, "the pages reloaded");
                // The reload keeps the same ids in the same order.
                Assert.Equal(ids, Ids());
            }
        }

        /// <summary>
        /// Expects the member to have exactly one order. The list is handed out so the caller can
        /// watch the log after the rating page closes.
        /// </summary>
        static OrderRate OpenRate(out ListView list)
        {
            Launch<Home>();
            Menu("سفارش های پیشین");
            var log = Page<OrdersLog>();
            // The local l is needed because an out parameter cannot be captured by the lambdas
            // below.
            var l = list = Named<ListView>(log, "lstOrders");
            Until(() => Source(l).Count == 1, "the order");
            Tap(Phone.Invoke(() => All(Row(l, 0)).OfType<Image>().First(i => i.GestureRecognizers.Count > 0)));
            return Page<OrderRate>();
        }

        [Fact]
        public void Rating_an_order_posts_the_stars_and_the_log_shows_it()
        {
            TestServer.SignUp();
            Orders(1);
            var page = OpenRate(out var list);
            Tap(Named<Image>(page, "starBlankFive"));
            Tap(Named<Image>(page, "starBlankTwo"));
            // Tapping five stars and then two leaves the rating at two, so the last tap wins.
            Assert.Equal("۲", Named<Label>(page, "lblRate").Text);
            // Only the stars up to the chosen one show the selected image.
            Assert.Equal(new[] { true, true, false, false, false }, new[] { "One", "Two", "Three", "Four", "Five" }
                .Select(n => Phone.Invoke(() => ((FileImageSource)Named<Image>(page, "starBlank" + n).Source).File == "star_selected.png")));
            Tap(Named<Image>(page, "starBlankFour"));
            Type(page, "tbDesc", "خوب بود");
            Click(page, "btnOrderRate");
            PopupSays("امتیاز شما ثبت شد.");
            Page<OrdersLog>();
            // The log row now carries OrderRate 4 from the last tap, and its IsRate is false.
            Until(() => Source(list).Count == 1 && Source(list)[0] is OrdersLogs { OrderRate: 4, IsRate: false }, "the log shows the rating");
            // A rated order's image opens nothing.
            Tap(Phone.Invoke(() => All(Row(list, 0)).OfType<Image>().First(i => i.GestureRecognizers.Count > 0)));
            // Waits half a second and expects no rating page to appear.
            Assert.False(Phone.WaitFor(() => Phone.TopPage is OrderRate, 500));
        }

        [Fact]
        public void Rating_without_a_star_or_twice_shows_the_server_message_and_stays()
        {
            TestServer.SignUp();
            Orders(1);
            var page = OpenRate(out var list);
            Click(page, "btnOrderRate");
            // With no star chosen, the popup shows the server's message, not a check made in the
            // app.
            PopupSays("لطفا امتیاز 1 تا 5 را انتخاب کنید.");
            var id = ((OrdersLogs)Source(list)[0]).OrderId;
            // Rates the same order with five stars straight through the server, which the test
            // expects to answer "138", so the app's next attempt is refused.
            Assert.Equal("138", (string)TestServer.Post("api/SubmitOrderRate/Set", new { OrderId = long.Parse(id.Substring(4)), OrderRate = 5, RateDesc = "" })["status"]);
            Tap(Named<Image>(page, "starBlankThree"));
            Click(page, "btnOrderRate");
            PopupSays("این سفارش قبلا امتیاز گرفته است.");
            // The refusal leaves the rating page open.
            Assert.Same(page, Phone.TopPage);
        }

        [Fact]
        public void Messages_page_by_ten_newest_first()
        {
            TestServer.SignUp();
            // Each order adds a message, and a new member already has a welcome one, so eleven
            // orders give twelve messages.
            Orders(11);
            Launch<Home>();
            Menu("پیام های من");
            var page = Page<NotificationsList>();
            var list = Named<ListView>(page, "lstNotifications");
            Until(() => Source(list).Count == 10 && Visible(page, "btnOldNotifications"), "the first ten messages");
            // Newest first, so the top message belongs to an order.
            Assert.StartsWith("ثبت سفارش BRO-", ((Notifications)Source(list)[0]).Title);
            Click(page, "btnOldNotifications");
            Until(() => Source(list).Count == 12 && !Visible(page, "btnOldNotifications"), "the last two appended");
            // The welcome message is the oldest and comes last.
            Assert.Equal("خوش آمدید", ((Notifications)Source(list)[11]).Title);
            // Twelve distinct IDs show the second page repeats nothing from the first.
            Assert.Equal(12, Source(list).Cast<Notifications>().Select(n => n.ID).Distinct().Count());
        }

        [Fact]
        public void Unread_messages_are_reported_then_marked_read()
        {
            TestServer.SignUp();
            // Calls the app's service class directly, without any page.
            var services = new RendatiaServices();
            var check = services.GetCheckNotificationAsync(Settings.MemberId).Result.Single();
            Assert.True(check.HasMsg);
            Assert.Equal("خوش آمدید", check.Items.Single().Title);
            // Expected status is "140"; after it no unread message remains.
            var read = services.PostNotifyReadAsync(new NotifyReadModel { Token = pubClass.GetToken.BaseApiToken, MemId = MemId }).Result.Single();
            Assert.Equal("140", read.status);
            check = services.GetCheckNotificationAsync(Settings.MemberId).Result.Single();
            Assert.False(check.HasMsg);
            Assert.Empty(check.Items);
        }

        static Profile OpenProfile(string mobile)
        {
            Launch<Home>();
            // The menu entry for the profile is the member's first and last name.
            Menu(Settings.FirstName + " " + Settings.LastName);
            var page = Page<Profile>();
            // The mobile field is filled with Persian digits once the profile has loaded, which
            // marks the load as done.
            Until(() => Named<Entry>(page, "tbMobile").Text == pubClass.En2Fa(mobile), "the profile loaded");
            return page;
        }

        [Fact]
        public void Profile_saves_gender_name_email_and_Persian_birth_date()
        {
            var mobile = TestServer.SignUp();
            var page = OpenProfile(mobile);
            // A new member's gender label reads "true".
            Assert.Equal(("علی", "رضایی", "true"), (Named<Entry>(page, "tbName").Text, Named<Entry>(page, "tbFamil").Text, Named<Label>(page, "lblGender").Text));
            Click(page, "btnFemale");
            Type(page, "tbName", "مریم");
            Type(page, "tbFamil", "احمدی");
            Type(page, "tbEmail", "maryam@example.com");
            // The birth date is typed in the Persian calendar and must come back unchanged.
            Type(page, "tbBirthDate", "1370/05/12");
            Click(page, "btnUpdateProfile");
            PopupSays("اطلاعات کاربری شما بروز رسانی شد.");

            // A new Profile built on the UI thread loads again from the server, which shows the
            // values were saved and not just kept in the old page.
            var again = Phone.Invoke(() => new Profile());
            Until(() => Named<Entry>(again, "tbName").Text == "مریم", "the saved profile loaded");
            // Choosing female turns the gender label to "false".
            Assert.Equal(("احمدی", "maryam@example.com", "1370/05/12", "false"), (Named<Entry>(again, "tbFamil").Text,
                Named<Entry>(again, "tbEmail").Text, Named<Entry>(again, "tbBirthDate").Text, Named<Label>(again, "lblGender").Text));
        }

        [Fact]
        public void Profile_saved_with_an_empty_birth_date_keeps_it_empty()
        {
            var mobile = TestServer.SignUp();
            var page = OpenProfile(mobile);
            Type(page, "tbName", "مریم");
            Click(page, "btnUpdateProfile");
            PopupSays("اطلاعات کاربری شما بروز رسانی شد.");
            var saved = TestServer.Get("api/Profile/Get/" + MemId);
            // A profile saved with no birth date stores an empty string on the server.
            Assert.Equal(("مریم", ""), ((string)saved["Firstname"], (string)saved["BirthDate"]));
        }

        [Fact]
        public void Password_change_shows_the_server_messages_and_the_new_one_logs_in()
        {
            var mobile = TestServer.SignUp();
            var page = OpenProfile(mobile);
            void Change(string old, string pw, string message)
            {
                Type(page, "tbCurrentPw", old);
                Type(page, "tbNewPw1", pw);
                Type(page, "tbNewPw2", pw);
                Click(page, "btnUpdatePassword");
                PopupSays(message);
            }
            Change("9999", "5678", "رمز عبور فعلی اشتباه است.");
            // A two-character password is refused, since new passwords must be 4 to 6 characters
            // and both copies must match.
            Change("1234", "56", "رمز جدید و تکرار آن باید یکسان و 4 تا 6 کاراکتر باشند.");
            Change("1234", "5678", "رمز عبور شما تغییر کرد.");
            string Login(string pw) => (string)TestServer.Post("api/Login/Set", new { Mobile = long.Parse(mobile), Password = pw })["status"];
            // The test expects "109" for the new password and "108" for the old one.
            Assert.Equal(("109", "108"), (Login("5678"), Login("1234")));
        }

        [Fact]
        public void Profile_changes_the_service_city_and_uploads_the_picked_photo()
        {
            var mobile = TestServer.SignUp();
            var page = OpenProfile(mobile);
            var photo = Path.Combine(Path.GetTempPath(), "belvotix-photo-" + Guid.NewGuid() + ".png");
            // A small file whose exact bytes are later compared with what the image source
            // fetches.
            var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
            File.WriteAllBytes(photo, bytes);
            // PICKED_PHOTO points at the file before imgUser is tapped; Dispose clears it.
            Environment.SetEnvironmentVariable("PICKED_PHOTO", photo);
            Tap(Named<Xamarin.Forms.View>(page, "imgUser"));
            // Waits for the upload by polling the server's profile until Photo is no longer empty.
            Until(() => (string)TestServer.Get("api/Profile/Get/" + MemId)["Photo"] != "", "the photo uploaded");
            var address = (string)TestServer.Get("api/Profile/Get/" + MemId)["Photo"];
            Assert.Null(Phone.TopPopup);

            var state = Named<Picker>(page, "ddlState");
            var city = Named<Picker>(page, "ddlCity");
            // Two provinces are offered.
            Until(() => state.Items.Count == 2, "the provinces");
            // Picking the second province loads its cities, the first of which has id 21.
            Phone.Invoke(() => state.SelectedIndex = 1);
            Until(() => city.ItemsSource is System.Collections.Generic.List<CityModel> c && c[0].CityId == 21, "the cities of Alborz");
            Phone.Invoke(() => city.SelectedIndex = 0);
            Click(page, "btnSaveCity");
            PopupSays("اطلاعات با موفقیت ذخیره شد.");
            Page<Home>();
            // Saving updates the settings as well as the server. SignUp derives the province as
            // cityId / 10, so 21 belongs to province 2.
            Assert.Equal(("2", "21"), (Settings.ProvinceId, Settings.CityId));
            // The next login reports the new city.
            Assert.Equal("21", (string)TestServer.Post("api/Login/Set", new { Mobile = long.Parse(mobile), Password = "1234" })["Cityid"]);

            // Reopened, Profile shows the uploaded photo from its address, fetched through the phone's image cache;
            // after logging out and in again, and after a restart with that login, the side menu shows it.
            UriImageSource Shown(Page shown) => Phone.Invoke(() => (UriImageSource)Named<Image>(shown, "imgUser").Source);
            page = OpenProfile(mobile);
            Assert.Equal(address, Shown(page).Uri.ToString());
            using (var fetched = new MemoryStream())
            {
                // GetStreamAsync runs on the UI thread and returns a task whose Result is read
                // here; the bytes must match those written.
                Phone.Invoke(() => Shown(page).GetStreamAsync()).Result.CopyTo(fetched);
                Assert.Equal(bytes, fetched.ToArray());
            }
            Menu("خروج از نمونه");
            Page<Login>();
            LogIn(mobile, "1234");
            Page<Home>();
            // After logging in again, Home is reached through the modal stack, whose last page
            // carries the side menu image.
            Assert.Equal(address, Shown((Page)Phone.ModalStack.Last()).Uri.ToString());
            Launch<Home>();
            // A fresh launch with the stored login shows the photo on the app's main page.
            Assert.Equal(address, Shown(Phone.App.MainPage).Uri.ToString());
            Assert.Null(Phone.TopPopup);
        }

        [Fact]
        public void Profile_empty_fields_and_a_too_large_photo_show_their_popups()
        {
            var mobile = TestServer.SignUp();
            var page = OpenProfile(mobile);
            // A single space counts as empty, so the profile is not saved.
            Type(page, "tbFamil", " ");
            Click(page, "btnUpdateProfile");
            PopupSays("درج اطلاعات صحیح برای نام و نام خانواگی الزامی است!");
            Type(page, "tbCurrentPw", "1234");
            Click(page, "btnUpdatePassword");
            // Only the current password is filled, so the form is refused.
            PopupSays("درج اطلاعات صحیح برای کلیه موارد الزامی است!");
            Click(page, "btnSaveCity");
            // No province or city is chosen.
            PopupSays("درج اطلاعات صحیح برای کلیه گزینه های فرم الزامی است!");

            var photo = Path.Combine(Path.GetTempPath(), "belvotix-photo-" + Guid.NewGuid() + ".jpg");
            // 1,048,577 bytes, one byte over 1 MB, so the size check refuses it.
            File.WriteAllBytes(photo, new byte[1024 * 1024 + 1]);
            Environment.SetEnvironmentVariable("PICKED_PHOTO", photo);
            Tap(Named<Xamarin.Forms.View>(page, "imgUser"));
            PopupSays("حجم تصویر بیش از 1 مگابایت است.");
            // The last name on the server is unchanged, so neither refused form nor the large
            // photo changed the profile.
            Assert.Equal("رضایی", (string)TestServer.Get("api/Profile/Get/" + MemId)["Lastname"]);
        }

        [Fact]
        public void Share_buttons_open_the_links_with_the_member_invite_link()
        {
            var mobile = TestServer.SignUp();
            var page = Launch<Share>("share");
            // The embedded web page is given the member's id.
            Assert.Equal("https://belvotix.example/share.aspx?Id=" + MemId, ((UrlWebViewSource)Named<WebView>(page, "webPageShare").Source).Url);
            foreach (var button in new[] { "btnCommenting", "btnTelegram", "btnEnvelope", "btnWhatsapp" })
                Click(page, button);
            var opened = Phone.OpenedUris.Select(u => Uri.UnescapeDataString(u.ToString())).ToList();
            // One URI per button, in the order clicked.
            Assert.Equal(new[] { "sms", "tg", "mailto", "whatsapp" }, Phone.OpenedUris.Select(u => u.Scheme));
            // Each link, unescaped, ends with the invite address followed by the mobile as the
            // user typed it.
            Assert.All(opened, u => Assert.EndsWith("https://www.belvotix.example/member-invite/" + mobile, u));

            // The share web page's own links go to the phone too, and nothing else is caught.
            var web = Named<WebView>(page, "webPageShare");
            foreach (var (url, caught) in new[] { ("whatsapp://send?text=hi", true), ("https://belvotix.example/rules.aspx", false) })
            {
                // Navigating is sent by hand; Cancel shows whether the page caught the link.
                var e = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url);
                Phone.Invoke(() => web.SendNavigating(e));
                // A whatsapp link is cancelled and handed to the phone, while an https link is
                // left to the web view.
                Assert.Equal(caught, e.Cancel);
            }
            // Four from the buttons plus the one caught link.
            Assert.Equal(5, Phone.OpenedUris.Count);
        }

        [Fact]
        public void Side_menu_opens_each_page_and_support_dials()
        {
            TestServer.SignUp();
            Launch<Home>();
            var main = Phone.Invoke(() => (MainPage)Phone.App.MainPage);
            // The menu shows the balance in parentheses with Persian digits.
            Until(() => Named<Label>(main, "lblCredit").Text == "(۰ تومان)", "the balance in the menu");
            Menu("سفارش های پیشین"); Page<OrdersLog>();
            Menu("آدرس های منتخب"); Page<AddressList>();
            Menu("کیف پول"); Page<Credit>();
            Menu("پیام های من"); Page<NotificationsList>();
            Menu("علی رضایی"); Page<Profile>();
            Menu("معرفی به دوستان"); Page<Share>();
            Menu("ثبت سفارش"); Page<Home>();
            // Going back to Home leaves a single page in the detail navigation instead of stacking
            // pages.
            Assert.Equal(1, Phone.Invoke(() => main.Detail.Navigation.NavigationStack.Count));
            // Each menu tap closes the side menu.
            Assert.False(Phone.Invoke(() => main.IsPresented));

            // Counting first lets the check below see only the number dialled by this tap.
            var dialled = CrossMessaging.Current.PhoneDialer.Dialled.Count;
            Menu("پشتیبانی");
            Assert.Equal("+982100000000", CrossMessaging.Current.PhoneDialer.Dialled.Skip(dialled).Single());
        }
    }
}
