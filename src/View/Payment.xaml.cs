/*
 * Shows a payment web page in a WebView, next to a cart image picked from the stored item count.
 * Some navigations are sent to the device's external browser instead of the WebView. The hardware
 * back button is blocked, and tapping the cart image opens the cart view.
 */
using Belvotix.Mobile.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payment : ContentPage
    {
        public Payment(string url)
        {
            InitializeComponent();
            // The file name is built from the count. For example, 3 items gives "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            webPage.HeightRequest = 620;
            webPage.Source = url;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the back button cannot leave this
            // page.
            return true;
        }

        private void SetToolbarItems()
        {
            ToolbarItems.Clear();

            ToolbarItem logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };

            ToolbarItems.Add(logo);

            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () => await Navigation.PushAsync(new ViewCart()), 0, 0));

            ToolbarItem spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            };
            ToolbarItems.Add(spaceView);

        }

        private void webPage_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.ToLower().Contains("shaparak"))
            {
                try
                {
                    // Any exception from opening the URL is ignored, and the navigation is still
                    // cancelled below.
                    Device.OpenUri(new Uri(e.Url));
                }
                catch (Exception)
                {
                }

                // Cancelling stops the WebView from also loading the URL it has just handed to the
                // device.
                e.Cancel = true;
            }
        }

        async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
