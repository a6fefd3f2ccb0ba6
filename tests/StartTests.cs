/*
 * Launches the app under different connectivity and stored Settings and checks which page it opens
 * first, which pages deep links open, the device actions of the no-internet popup, and the
 * currency mask on an entry. Settings written in a test carry over to each later Launch in the
 * same test.
 */
using AndroidPhone;
using Belvotix.Mobile.Class;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.View;
using Belvotix.Mobile.View.Account;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

namespace Belvotix.Mobile.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void Start_picks_the_first_page_from_connectivity_and_the_stored_member()
        {
            // Being offline decides first: the no-internet page opens with its popup.
            CrossConnectivity.Current.IsConnected = false;
            Launch<NoInternet>();
            Popup<MyAlertsInternet>();

            CrossConnectivity.Current.IsConnected = true;
            Launch<Login>();

            // A logged-in member whose CityId is 0 is sent to choose a city, and a real city id
            // leads to Home.
            Settings.Logination = true;
            Settings.MemberId = "1";
            Settings.CityId = "0";
            Launch<SetCity>();

            Settings.CityId = "11";
            Launch<Home>();
            Assert.IsType<MainPage>(Phone.App.MainPage);
        }

        [Fact]
        public void Deep_links_open_their_page_over_Home()
        {
            TestServer.SignUp();
            Launch<Credit>("credit");
            Launch<Share>("share");
            // A payment link with a nonzero number opens the confirmation page; with 0, Home stays
            // on top.
            Launch<Realized>("payment-12");
            Launch<Home>("payment-0");
        }

        [Fact]
        public void No_internet_retry_goes_on_once_connected_and_the_popup_asks_the_phone()
        {
            CrossConnectivity.Current.IsConnected = false;
            var page = Launch<NoInternet>();
            var popup = Popup<MyAlertsInternet>();
            Click(popup, "btnWiFi");
            // Pressing Wi-Fi records the TurnOnWiFi device action, retitles the popup and closes
            // it.
            Until(() => Phone.TopPopup == null, "the popup closes once the phone turned Wi-Fi on");
            Assert.Equal("در حال اتصال به Wi-Fi", Named<Label>(popup, "lblTitle").Text);
            Assert.Contains("TurnOnWiFi", Phone.DeviceActions);

            Click(page, "btnTryConnection"); // still offline: the popup again
            Click(Popup<MyAlertsInternet>(), "btnMobileData");
            Until(() => Phone.TopPopup == null, "the popup closes once the phone turned mobile data on");
            Assert.Contains("TurnOnMobileData", Phone.DeviceActions);

            CrossConnectivity.Current.IsConnected = true;
            // Once connected, retry goes to Login, since no member is stored in this test.
            Click((Page)Phone.TopPage, "btnTryConnection");
            Page<Login>();
        }

        [Fact]
        public void Currency_mask_groups_the_amount_as_it_is_typed()
        {
            var entry = Phone.Invoke(() =>
            {
                var e = new Entry();
                e.Behaviors.Add(new CurrencyMaskBehavior());
                e.Text = "1500000";
                return e;
            });
            // The mask groups the amount by thousands and writes Persian digits, whether Latin or
            // Persian digits were typed.
            Assert.Equal("۱,۵۰۰,۰۰۰", entry.Text);
            Phone.Invoke(() => entry.Text = "۲۵۰۰");
            Assert.Equal("۲,۵۰۰", entry.Text);
        }
    }
}
