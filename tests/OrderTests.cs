/*
 * Drives the app's order flow end to end against a test server: the address list and map, pick-up
 * and delivery choices, the bill, discount codes and the three pay types. Static helpers seed the
 * server with cart lines and saved addresses, then reach each page through the one before it, so
 * PaymentPage runs PickUpPage, DeliveryPage and ReviewPage in turn. Each Until waits for data a
 * page loads asynchronously before the next tap. Checks read back both the server's state and the
 * values the app keeps in Settings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using AndroidPhone;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.View;
using Naxam.Controls.Mapbox.Forms;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xunit;

namespace Belvotix.Mobile.Tests
{
    /// <summary>Addresses, pick-up and delivery, the bill, paying and the order's confirmation.</summary>
    public class OrderTests : AppTest
    {
        /// <summary>Lines put in the member's cart on the server, the count stored as the app stores it.</summary>
        static void Cart(params (int Prod, string Services)[] lines)
        {
            // Each line is posted on its own and NumItems is overwritten with the server's running
            // count, so after several lines it holds the count returned by the last post.
            foreach (var (prod, services) in lines)
                Settings.NumItems = (int)TestServer.Post("api/AddToCart/Set", new { MemId, ProdId = prod, SerIds = services })["CartCount"];
        }

        /// <summary>
        /// Saves an address in zone 111 whose text is a fixed prefix plus the title, and returns
        /// the server's LocId; the online-pay test relies on that prefix when it reads the address
        /// back from the bank URI.
        /// </summary>
        static int Address(string title) => (int)TestServer.Post("api/SaveFavAddress/Set",
            new { MemId, ZoneId = 111, Title = title, Address = "تهران، خیابان آزادی، " + title, TelNO = "", Lat = 35.7, Lng = 51.4 })["LocId"];

        /// <summary>
        /// Runs on the main thread and takes the first Image under root that shows that file; First
        /// throws if none is there yet.
        /// </summary>
        static Image ImageOf(Element root, string file) =>
            Phone.Invoke(() => All(root).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == file));

        static void Pick(Picker picker, int index)
        {
            // Waits for the items first, so the index is set only once that item exists.
            Until(() => picker.ItemsSource?.Count > index, "the picker's items");
            Phone.Invoke(() => picker.SelectedIndex = index);
        }

        static void PickAddress(Page page, int id)
        {
            var picker = Named<Picker>(page, "ddlAddress");
            // Matches on LId rather than on position, and waits until that id is among the offered
            // addresses.
            Until(() => picker.ItemsSource?.Cast<AddressModel>().Any(a => a.LId == id) == true, "the address " + id + " offered");
            Phone.Invoke(() => picker.SelectedIndex = picker.ItemsSource.Cast<AddressModel>().ToList().FindIndex(a => a.LId == id));
        }

        /// <summary>The plus beside the address picker, the map's confirm, a new address saved: the page that asked, anew.</summary>
        static T AddAddressFrom<T>(T page, string title, string text) where T : Page
        {
            // The plus opens the map, whose confirm leads to the address form; zone index 0 is the
            // first zone offered.
            Tap(ImageOf(page, "plus.png"));
            Click(Page<AddressMap>(), "btnAddressValid");
            var add = Page<AddressAdd>();
            Pick(Named<Picker>(add, "ddlZones"), 0);
            Type(add, "tbTitle", title);
            Type(add, "tbAddress", text);
            Click(add, "btnAddressSave");
            PopupSays("آدرس شما ذخیره شد.");
            // Once the address is saved, the page that asked is replaced by a fresh instance, so
            // callers must go on with the returned page, not the one passed in.
            Until(() => Phone.TopPage is T other && other != page, "a new " + typeof(T).Name);
            return (T)Phone.TopPage;
        }

        /// <summary>Home, the cart icon, the cart's next button: the pick-up page.</summary>
        static SourceLocation PickUpPage()
        {
            var home = Launch<Home>();
            Tap(Named<Image>(home, "imgCart"));
            var cart = Page<ViewCart>();
            // The next button is pressed only after the total is filled in, that is, once the cart
            // has loaded.
            Until(() => !string.IsNullOrEmpty(Named<Label>(cart, "lblTotalAmount").Text), "the cart's total");
            Click(cart, "btnNextLevel");
            return Page<SourceLocation>();
        }

        static DestinationLocation DeliveryPage(int address)
        {
            var src = PickUpPage();
            PickAddress(src, address);
            // Picks the first day and the first time offered; the delivery test reads this stored
            // pick-up from Settings.
            Pick(Named<Picker>(src, "ddlDeliveryDay"), 0);
            Pick(Named<Picker>(src, "ddlDeliveryTime"), 0);
            Click(src, "btnNextLevel");
            return Page<DestinationLocation>();
        }

        static ReviewOrder ReviewPage(int address)
        {
            var dst = DeliveryPage(address);
            // The delivery page has its own address picker, so the same address is chosen again
            // for delivery.
            PickAddress(dst, address);
            Pick(Named<Picker>(dst, "ddlDestinationDay"), 0);
            Pick(Named<Picker>(dst, "ddlDestinationTime"), 0);
            Click(dst, "btnNextLevel");
            return Page<ReviewOrder>();
        }

        static PaymentOrder PaymentPage(int address)
        {
            var review = ReviewPage(address);
            // The bill label fills asynchronously; waiting for it keeps the payment page from
            // opening before the amount exists.
            Until(() => !string.IsNullOrEmpty(Named<Label>(review, "lblAmount").Text), "the bill");
            Click(review, "btnNextLevel");
            return Page<PaymentOrder>();
        }

        static void PayBy(PaymentOrder pay, int typeId)
        {
            var picker = Named<Picker>(pay, "ddlPaymentType");
            // Waits until all three pay types are loaded, then selects by Id, not by position; the
            // tests use 0 for the wallet, 1 for online and 3 for cash.
            Until(() => picker.ItemsSource?.Count == 3, "the pay types");
            Phone.Invoke(() => picker.SelectedIndex = picker.ItemsSource.Cast<PayTypes>().ToList().FindIndex(t => t.Id == typeId));
            Click(pay, "btnNextLevel");
        }

        /// <summary>From the side menu: the member's addresses.</summary>
        static AddressList AddressesPage()
        {
            Launch<Home>();
            // The app's main page is a MasterDetailPage whose Master holds the side menu; the menu
            // entry is found by its label text.
            Tap(WithText<Label>(((MasterDetailPage)Phone.App.MainPage).Master, "آدرس های منتخب"));
            return Page<AddressList>();
        }

        /// <summary>
        /// Gives an empty array while nothing is bound, so Until can compare it without a null
        /// check.
        /// </summary>
        static int[] Listed(ListView list) => Phone.Invoke(() => list.ItemsSource?.Cast<AddressModel>().Select(a => a.LId).ToArray() ?? new int[0]);

        /// <summary>A label's text with Latin digits.</summary>
        static string En(string s) => pubClass.Fa2En(s ?? "");

        [Fact]
        public void Address_list_deletes_an_address_after_asking_and_opens_the_map_for_a_new_one()
        {
            TestServer.SignUp();
            int home = Address("خانه"), work = Address("محل کار");
            var page = AddressesPage();
            var list = Named<ListView>(page, "lstAddress");
            Until(() => Listed(list).SequenceEqual(new[] { home, work }), "the member's two addresses");

            // Looked up again on each call because the first row's cell changes once an address is
            // deleted.
            Image Trash() => Phone.Invoke(() => ImageOf(((ViewCell)list.TemplatedItems[0]).View, "trash.png"));
            Tap(Trash());
            Click(Popup<MyAlertsDeleteAddress>(), "btnCancel");
            Until(() => Phone.TopPopup == null, "no closes the question");
            // Checked on the server rather than in the list, to show that cancel sent no delete.
            Assert.Equal(2, TestServer.Get("api/AddressList/Get/" + MemId).Count());

            Tap(Trash());
            Click(Popup<MyAlertsDeleteAddress>(), "btnDelete");
            // After home is deleted, work is the only id left, both in the reloaded list and on
            // the server.
            Until(() => Phone.TopPopup == null && Listed(list).SequenceEqual(new[] { work }), "yes deletes the first and the list reloads");
            Assert.Equal(work, (int)TestServer.Get("api/AddressList/Get/" + MemId).Single()["LId"]);

            Click(page, "btnAddAddress");
            Page<AddressMap>();
            // Opening the map from the list records where the new address came from, in
            // typePageAddAddress.
            Assert.Equal("list", Settings.typePageAddAddress);
        }

        [Fact]
        public void Map_centres_on_the_phone_and_the_my_location_button_returns_there()
        {
            TestServer.SignUp();
            // The geolocator's position is set before the map opens, so the map's first centre can
            // be compared with it exactly.
            CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position { Latitude = 35.76, Longitude = 51.41 };
            Click(AddressesPage(), "btnAddAddress");
            var page = Page<AddressMap>();
            var map = Named<MapView>(page, "Map");
            bool AtPhone() => map.Center.Lat == 35.76 && map.Center.Long == 51.41;
            Until(AtPhone, "the map centred on the phone");

            Phone.Invoke(() => map.Center = new Position(35.70, 51.30)); // the user drags the map
            // The my-location image recentres the map on the phone after the centre was moved
            // away.
            Tap(ImageOf(page, "mylocation.png"));
            Until(AtPhone, "back on the phone's position");
        }

        [Fact]
        public void Map_outlives_a_failed_position_request()
        {
            TestServer.SignUp();
            Click(AddressesPage(), "btnAddAddress");
            var page = Page<AddressMap>();
            // The next position request throws; finally clears the failure so no later request
            // fails.
            CrossGeolocator.Current.Failure = new TimeoutException("no fix");
            try { Phone.Invoke(() => page.GetPosition()); }
            finally { CrossGeolocator.Current.Failure = null; }
            Phone.Invoke(() => { }); // what the request left on the main thread runs first
            // No recorded error and the map still on top show that the page absorbed the failed
            // request.
            Assert.Empty(Phone.Errors);
            Assert.Same(page, Phone.TopPage);
        }

        [Fact]
        public void New_address_from_the_map_is_saved_with_the_map_centre_and_missing_fields_are_refused()
        {
            TestServer.SignUp();
            Click(AddressesPage(), "btnAddAddress");
            var map = Named<MapView>(Page<AddressMap>(), "Map");
            var phone = CrossGeolocator.Current.Position;
            // Waits for the map to settle on the phone's position first, so the centre set below
            // is the last one before the confirm.
            Until(() => map.Center.Lat == phone.Latitude && map.Center.Long == phone.Longitude, "the map on the phone");
            Phone.Invoke(() => map.Center = new Position(35.7125, 51.3975)); // the user drags the pin onto the address
            Click(Page<AddressMap>(), "btnAddressValid");
            var page = Page<AddressAdd>();
            var zones = Named<Picker>(page, "ddlZones");
            // Zones load for the member's city; indexes 0 to 2 hold the ids 111, 112 and 113 in
            // that order.
            Until(() => zones.ItemsSource?.Cast<ViewZonesModel>().Select(z => z.Id).SequenceEqual(new[] { 111, 112, 113 }) == true, "the zones of the member's city");

            Type(page, "tbTitle", "خانه");
            Type(page, "tbAddress", "تهران، خیابان انقلاب، پلاک 5");
            Click(page, "btnAddressSave");
            // No zone is picked yet, so the save is refused with the fields-required message even
            // though title and address are filled.
            PopupSays("درج اطلاعات به طور کامل الزامی است!");

            Phone.Invoke(() => zones.SelectedIndex = 2); // a zone not served
            Click(page, "btnAddressSave");
            // Index 2 is zone 113, refused as outside the city's coverage, and the form stays
            // open.
            PopupSays("این منطقه در شهر شما تحت پوشش نیست.");
            Assert.Same(page, Phone.TopPage);

            Phone.Invoke(() => zones.SelectedIndex = 1);
            // A title of spaces only counts as missing.
            Type(page, "tbTitle", "  ");
            Click(page, "btnAddressSave");
            PopupSays("درج اطلاعات به طور کامل الزامی است!");

            Type(page, "tbTitle", "خانه");
            Type(page, "tbTel", "02188888888");
            // Index 1 is zone 112; with title, address and phone filled, the save succeeds and
            // returns to the address list.
            Click(page, "btnAddressSave");
            PopupSays("آدرس شما ذخیره شد.");
            var list = Page<AddressList>();
            var saved = TestServer.Get("api/AddressList/Get/" + MemId).Single();
            Assert.Equal(("خانه", 112), ((string)saved["Title"], (int)saved["ZoneId"]));
            // The server returns Lat and Lng as strings; they are parsed with the invariant
            // culture and compared to four decimals against the centre set on the map.
            Assert.Equal(35.7125, double.Parse((string)saved["Lat"], CultureInfo.InvariantCulture), 4);
            Assert.Equal(51.3975, double.Parse((string)saved["Lng"], CultureInfo.InvariantCulture), 4);
            Until(() => Listed(Named<ListView>(list, "lstAddress")).Length == 1, "the list shows it");
        }

        [Fact]
        public void Pick_up_stores_the_address_day_and_time_and_a_missing_choice_is_refused()
        {
            TestServer.SignUp();
            Cart((101, "1,3"));
            var src = PickUpPage();
            Pick(Named<Picker>(src, "ddlDeliveryDay"), 0);
            Pick(Named<Picker>(src, "ddlDeliveryTime"), 0);
            Click(src, "btnNextLevel");
            // Day and time were picked but no address exists yet, so going on is refused.
            PopupSays("آدرس و تاریخ و ساعت دریافت اقلام باید انتخاب شوند");

            // A member with no address adds one from here and comes back to the pick-up.
            src = AddAddressFrom(src, "خانه", "تهران، خیابان انقلاب، پلاک 5");

            int id = (int)TestServer.Get("api/AddressList/Get/" + MemId).Single()["LId"];
            PickAddress(src, id);
            Pick(Named<Picker>(src, "ddlDeliveryDay"), 1);
            Pick(Named<Picker>(src, "ddlDeliveryTime"), 0);
            Click(src, "btnNextLevel");
            Page<DestinationLocation>();
            // Server day 1 with its time 0 matches the picks above; Settings must hold the address
            // id and text, that day's EnDate and its first hTime.
            var first = TestServer.Get("api/SourceDelivery/Get")[1];
            Assert.Equal((id, "تهران، خیابان انقلاب، پلاک 5", (string)first["EnDate"], (string)first["sTime"][0]["hTime"]),
                (Settings.SrcAddId, Settings.SrcAddress, Settings.SrcDate, Settings.SrcTime));
        }

        [Fact]
        public void Delivery_offers_times_after_the_pick_up_and_stores_the_choice()
        {
            TestServer.SignUp();
            Cart((101, "1,3"));
            int home = Address("خانه");
            var dst = DeliveryPage(home);
            // Rebuilds the stored pick-up moment from SrcDate and the first five characters of
            // SrcTime, read as yyyy/MM/dd HH:mm; the first delivery time is built the same way
            // below.
            var pickUp = DateTime.ParseExact(Settings.SrcDate + " " + Settings.SrcTime.Substring(0, 5), "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
            var days = Named<Picker>(dst, "ddlDestinationDay");
            Until(() => days.ItemsSource?.Count > 0, "the delivery days");
            var firstDay = Phone.Invoke(() => (DestinationDeliveryModel)days.ItemsSource[0]);
            var earliest = DateTime.ParseExact(firstDay.EnDate + " " + firstDay.dTime[0].hTime.Substring(0, 5), "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
            // The earliest delivery offered must come at least 24 hours after the pick-up.
            Assert.True(earliest >= pickUp.AddHours(24), $"delivery {earliest} only a day after the pick-up {pickUp}");

            Click(dst, "btnNextLevel");
            // With nothing chosen, the delivery page refuses with the same message as the pick-up
            // page.
            PopupSays("آدرس و تاریخ و ساعت دریافت اقلام باید انتخاب شوند");

            // The delivery goes to another address, added from here.
            dst = AddAddressFrom(dst, "محل کار", "تهران، خیابان آزادی، پلاک 9");

            // The new address is the last one the server lists, after home.
            int work = (int)TestServer.Get("api/AddressList/Get/" + MemId).Last()["LId"];
            PickAddress(dst, work);
            Pick(Named<Picker>(dst, "ddlDestinationDay"), 0);
            Pick(Named<Picker>(dst, "ddlDestinationTime"), 0);
            Click(dst, "btnNextLevel");
            Page<ReviewOrder>();
            Assert.Equal((work, "تهران، خیابان آزادی، پلاک 9", firstDay.EnDate, firstDay.dTime[0].hTime),
                (Settings.DstAddId, Settings.DstAddress, Settings.DstDate, Settings.DstTime));
        }

        [Fact]
        public void Review_shows_the_bill_and_confirm_opens_payment_with_its_amount()
        {
            TestServer.SignUp();
            Cart((201, "10"), (102, "8")); // 60,000 + 45,000: delivery 10,000, a 5% gift
            var review = ReviewPage(Address("خانه"));
            string L(string name) => En(Named<Label>(review, name).Text);
            Until(() => L("lblAmount") != "", "the bill");
            // lblCount counts the two cart lines. The total is 60,000 + 45,000 = 105,000, the gift
            // is 5% of it, 5,250, and the amount is 105,000 + 10,000 − 5,250 = 109,750. Labels are
            // read through En so that the digits compare as Latin.
            Assert.Equal(new[] { "2", "105,000 تومان", "10,000 تومان", "5,250 تومان", "109,750 تومان" },
                new[] { "lblCount", "lblTotalPrice", "lblService", "lblGift", "lblAmount" }.Select(L));

            Click(review, "btnNextLevel");
            // The payment page shows the same amount that the review billed.
            Assert.Equal("109,750 تومان", En(Named<Label>(Page<PaymentOrder>(), "lblAmount").Text));
        }

        [Fact]
        public void Discount_code_lowers_the_amount_and_an_empty_one_is_refused()
        {
            TestServer.SignUp();
            Cart((201, "10"), (102, "8"));
            var pay = PaymentPage(Address("خانه"));
            var amount = Named<Label>(pay, "lblAmount");

            Click(pay, "btnTakhfif");
            // Pressing the discount button with no code is refused.
            PopupSays("هیچ کد تخفیفی وارد نشده است.");

            Type(pay, "tbTakhfifCode", "off10");
            Click(pay, "btnTakhfif");
            // off10 takes 10% off the whole 109,750, that is 10,975, leaving 98,775, and it stores
            // discount id 7 in Did.
            Until(() => En(amount.Text) == "98,775 تومان", "the amount less 10%");
            Assert.Equal(7, Settings.Did);

            Type(pay, "tbTakhfifCode", "NOPE"); // a wrong code takes the discount back
            Click(pay, "btnTakhfif");
            // A rejected code restores 109,750 and sets Did back to 0.
            Until(() => En(amount.Text) == "109,750 تومان", "the whole amount again");
            Assert.Equal(0, Settings.Did);
        }

        [Fact]
        public void Pay_online_opens_the_bank_page_only_and_a_refused_or_failed_payment_shows_its_message()
        {
            TestServer.SignUp();
            Cart((101, "1,3"));
            // The title contains an ampersand, which has to survive being put into the bank URI's
            // query.
            int home = Address("کوچه 5 & 6");
            var pay = PaymentPage(home);

            Click(pay, "btnNextLevel");
            // No pay type has been chosen yet.
            PopupSays("هیچ نوع پرداختی انتخاب نشده است!");

            PayBy(pay, 0); // the new member's wallet is empty
            PopupSays("اعتبار شما کافی نیست.");
            Assert.Same(pay, Phone.TopPage);

            PayBy(pay, 1);
            // Online payment opens exactly one external URI while the app stays on the payment
            // page.
            Until(() => Phone.OpenedUris.Count == 1, "the bank's page opened");
            var uri = Phone.OpenedUris[0].ToString();
            Assert.StartsWith("http://payment.shop.example/OnlinePay/GetDataFromApp.aspx?MemId=" + MemId + "&SrcAddId=" + home, uri);
            Assert.Contains("&DstAddId=" + home, uri);
            var query = HttpUtility.ParseQueryString(Phone.OpenedUris[0].Query);
            // Parsed back, SrcAddress equals the whole saved text, ampersand included, so the
            // value was escaped; DstAddress and DstTime equal what the app stored.
            Assert.Equal(("تهران، خیابان آزادی، کوچه 5 & 6", Settings.DstAddress, Settings.DstTime), (query["SrcAddress"], query["DstAddress"], query["DstTime"]));
            Assert.Same(pay, Phone.TopPage);
            Assert.Null(Phone.TopPopup);
            // No disabled content or busy flag is left behind while the member is away at the
            // bank.
            Assert.True(Phone.Invoke(() => pay.Content.IsEnabled && !pay.IsBusy), "the page is usable when the member comes back");
            // Nothing is settled yet: the server cart still holds the line, and SrcAddId and
            // NumItems are kept.
            Assert.Equal(("1", home, 1), ((string)TestServer.Get("api/ReviewOrder/Get/" + MemId)[0]["CartCount"], Settings.SrcAddId, Settings.NumItems));
            // The first page of the order log is also the last and holds no order.
            Assert.True((bool)TestServer.Get("api/OrdersLog/Get/" + MemId + "/1")["IsEnd"] && !TestServer.Get("api/OrdersLog/Get/" + MemId + "/1")["Logs"].Any());

            // A cash payment the server fails shows the error, not the credit reply before it.
            Environment.SetEnvironmentVariable("BASE_API_ADDRESS", TestServer.Address + "down/"); // the server answers 404
            try
            {
                // With the API base pointed at a path that answers 404, the cash payment's request
                // fails, and its failure message must be what is shown; finally restores the base
                // for the rest of the test and for later tests.
                PayBy(pay, 3);
                PopupSays("خطا در فرآیند انجام درخواست");
            }
            finally { Environment.SetEnvironmentVariable("BASE_API_ADDRESS", TestServer.Address); }
            Assert.Same(pay, Phone.TopPage);
        }

        [Fact]
        public void Pay_by_wallet_credit_makes_the_order_and_debits_the_wallet()
        {
            // Seed member 3 (200,000 in the wallet) is this test's alone.
            var login = TestServer.Post("api/Login/Set", new { Mobile = 9120000003L, Password = "1234" });
            (Settings.Logination, Settings.MemberId, Settings.CityId) = (true, (string)login["Memid"], "11");
            Cart((101, "1,3")); // 18,000 and 10,000 delivery
            // Pay type 0 is the wallet; the order's 28,000 is below the member's 200,000 credit.
            PayBy(PaymentPage(Address("خانه")), 0);

            Page<Realized>();
            // 200,000 − 28,000 = 172,000 stays in the wallet, and the one logged order was paid
            // 28,000.
            Assert.Equal("172,000 تومان", (string)TestServer.Get("api/Credit/Get/" + MemId)["Credit"]);
            Assert.Equal("28,000", (string)TestServer.Get("api/OrdersLog/Get/" + MemId + "/1")["Logs"].Single()["PayAmount"]);
            // A completed order resets the stored addresses and the cart count.
            Assert.Equal((0, 0, 0), (Settings.SrcAddId, Settings.DstAddId, Settings.NumItems));
        }

        [Fact]
        public void A_member_goes_from_an_empty_cart_to_a_confirmed_order_paid_in_cash()
        {
            TestServer.SignUp();
            Cart((201, "10"), (102, "8"));
            var pay = PaymentPage(Address("خانه"));
            // The code is typed in capitals here and is still accepted.
            Type(pay, "tbTakhfifCode", "OFF10");
            Click(pay, "btnTakhfif");
            // Did becoming 7 shows the discount took effect before paying.
            Until(() => Settings.Did == 7, "the code taken");

            PayBy(pay, 3);
            var done = Page<Realized>();
            var order = TestServer.Get("api/OrdersLog/Get/" + MemId + "/1")["Logs"].Single();
            // 98,775 is the 109,750 bill less 10%, so the discount carried into the order.
            Assert.Equal("98,775", (string)order["PayAmount"]);
            Assert.Equal(0, (int)TestServer.Get("api/ReviewOrder/Get/" + MemId)[0]["CartCount"]);
            // The server cart is emptied and every stored step of the order is reset to 0 or
            // empty.
            Assert.Equal((0, "", "", 0, "", 0, 0), (Settings.SrcAddId, Settings.SrcDate, Settings.SrcTime, Settings.DstAddId, Settings.DstTime, Settings.Did, Settings.NumItems));

            var web = Named<WebView>(done, "webPage");
            // The confirmation HTML must carry the order id the server logged.
            Until(() => (web.Source as HtmlWebViewSource)?.Html?.Contains("شماره سفارش: " + (string)order["OrderId"]) == true, "the order's confirmation");
            Click(done, "btnRealized");
            Page<Home>();
            // The confirm button returns to Home, and the last entry of the modal stack is a
            // MainPage.
            Assert.IsType<MainPage>(Phone.ModalStack.Last());
        }
    }
}
