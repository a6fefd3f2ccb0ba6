/*
 * Shows the order summary for the current member. The constructor sets the cart image from the
 * stored item count and then starts LoadReviewOrder, which fetches the bill and fills the labels
 * from its first row. The fetched list is kept in ReviewOrderEnd, so the next-step button can pass
 * the first row's PayAmount on to PaymentOrder. While that list is null or empty, the button does
 * nothing.
 */
using System.Collections.Generic;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReviewOrder : ContentPage
	{
        public List<ReviewOrderModel> ReviewOrderEnd;

        readonly RendatiaServices _rendatiaServices = new RendatiaServices();

        public ReviewOrder()
		{
			InitializeComponent();

            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;

            Content.IsEnabled = false;
            IsBusy = true;

            // The image name is built from the count, e.g. NumItems 3 gives "b3.png".
            imgCart.Source = "b" + Settings.NumItems + ".png";

            IsBusy = false;
            Content.IsEnabled = true;

            // LoadReviewOrder is async void and not awaited; it sets the busy state for the fetch
            // and clears it when the bill has arrived, so it is started after the lines above.
            LoadReviewOrder();
        }

        public async void LoadReviewOrder()
        {
            Content.IsEnabled = false;
            IsBusy = true;

            // An empty or whitespace MemberId skips the fetch and leaves ReviewOrderEnd null.
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    ReviewOrderEnd = await _rendatiaServices.GetReviewOrderAsync(Settings.MemberId);

                    // Only the first row is read, so an empty list throws here and lands in the
                    // catch.
                    lblCount.Text = pubClass.En2Fa(ReviewOrderEnd[0].CartCount);
                    lblTotalPrice.Text = pubClass.En2Fa(ReviewOrderEnd[0].TotalAmount) + " تومان";
                    lblService.Text = pubClass.En2Fa(ReviewOrderEnd[0].DeliveryPrice) + " تومان";
                    lblGift.Text = pubClass.En2Fa(ReviewOrderEnd[0].Gift) + " تومان";
                    lblAmount.Text = pubClass.En2Fa(ReviewOrderEnd[0].PayAmount) + " تومان";
                }
                catch
                {
                    // A failure in the service call or in the indexing shows the same generic
                    // error popup, and the labels keep their earlier text.
                    var _myAlerts = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(_myAlerts);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }
            }

            // Reached on both the success and the error path, so the page is re-enabled either
            // way.
            IsBusy = false;
            Content.IsEnabled = true;
        }

        private void SetToolbarItems()
        {
            ToolbarItems.Clear();

            var logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };
            ToolbarItems.Add(logo);

            // The label and icon follow the cart count, and tapping the item opens the cart.
            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }, ToolbarItemOrder.Primary));

            var spaceView = new ToolbarItem { Icon = "space64.png", Priority = 0 };
            ToolbarItems.Add(spaceView);
        }

        async void btnNextLevel_Clicked(object sender, System.EventArgs e)
        {
            // Stops taps that come before the bill arrives or after an empty result.
            if (ReviewOrderEnd == null || ReviewOrderEnd.Count == 0)
                return;

            await Navigation.PushAsync(new PaymentOrder(ReviewOrderEnd[0].PayAmount));
        }

        async void btnImgCart_Clicked(object sender, System.EventArgs e)
        {

            await Navigation.PushAsync(new ViewCart());
        }
    }
}
