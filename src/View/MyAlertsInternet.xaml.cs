/*
 * Popup that lets the user switch on Wi-Fi or mobile data through the platform's IDeviceState
 * service. If the switch succeeds, it shows a waiting message, disables both buttons and closes
 * itself.
 */
using System;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAlertsInternet : PopupPage
    {
        public MyAlertsInternet()
        {
            InitializeComponent();
        }

        async void btnWiFi_Clicked(System.Object sender, System.EventArgs e)
        {
            // If this returns false, nothing changes, and the popup stays open so the user can try
            // the other option.
            bool check = DependencyService.Get<IDeviceState>().TurnOnWiFi();
            if (check == true)
            {
                lblTitle.Text = "در حال اتصال به Wi-Fi";
                lblMessage.Text = "لطفا صبر کنید ...";
                // Both buttons are disabled before the await, so a tap while the popup is closing
                // cannot start a second switch or pop.
                btnWiFi.IsEnabled = false;
                btnMobileData.IsEnabled = false;
                await PopupNavigation.Instance.PopAsync();
            }
        }

        async void btnMobileData_Clicked(System.Object sender, System.EventArgs e)
        {
            // Same flow as the Wi-Fi handler, but for mobile data.
            bool check = DependencyService.Get<IDeviceState>().TurnOnMobileData();
            if (check == true)
            {
                lblTitle.Text = "در حال اتصال به اینترنت موبایل";
                lblMessage.Text = "لطفا صبر کنید ...";
                btnWiFi.IsEnabled = false;
                btnMobileData.IsEnabled = false;
                await PopupNavigation.Instance.PopAsync();
            }
        }


    }
}
