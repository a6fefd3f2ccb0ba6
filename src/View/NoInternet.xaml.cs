/*
 * Offline screen that, on appearing without connectivity, pushes an internet alert popup. Its
 * retry button rechecks connectivity and, if still offline, shows the popup again. If online, it
 * routes by saved settings: logged in with a city set goes to the main page, logged in without a
 * city goes to city selection, and otherwise to login. Any exception during the retry opens an
 * error form page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvotix.Mobile.View.Account;
using Belvotix.Mobile.Helpers;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;

namespace Belvotix.Mobile.View
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoInternet : ContentPage
	{
		public NoInternet ()
		{
			InitializeComponent ();
		}
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so this page cannot be left with
            // the back button.
            return true;
        }
        protected override async void OnAppearing()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                MyAlertsInternet MyAlert = new MyAlertsInternet();
                await PopupNavigation.Instance.PushAsync(MyAlert, true);
            }
        }
        private async void btnTryConnection_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (Settings.Logination == true)
                    {
                        // A city id that is blank after trimming, or equal to "0", counts as
                        // unset.
                        if (Settings.Logination == true && Settings.CityId.Trim().Length != 0 && Settings.CityId.Trim() != "0")
                        {
                            await Navigation.PushModalAsync(new MainPage(""));
                        }
                        else
                        {
                            // For example, member id "ab-cd" becomes "abcd".
                            string UserId = Settings.MemberId.Trim().Replace("-", "");
                            await Navigation.PushModalAsync(new SetCity(UserId));
                        }
                    }
                    else
                    {
                        await Navigation.PushModalAsync(new Login());
                    }
                }
                else
                {
                    // Still offline: the popup is shown again over this page.
                    await PopupNavigation.Instance.PushAsync(new MyAlertsInternet(), true);
                }
            }
            catch (Exception ex)
            {
                // The whole ex.ToString() text, which includes the stack trace, is shown in the
                // form.
                await Navigation.PushModalAsync(new MyAlertsForm("خطا:", ex.ToString(), "سعی دوباره", "error"));
            }
        }
    }
}
