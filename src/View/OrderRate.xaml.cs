/*
 * Lets the user rate an order from one to five stars, add a description and post the rating
 * through the service. Each star handler resets all five star images to outline, fills the first
 * N, and writes N to lblRate after passing it through En2Fa. On submit, lblRate is converted back
 * with Fa2En and parsed as the rating. While the post is in flight, the content is disabled and
 * IsBusy is set. Status 138 shows a popup and leaves the page.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderRate : ContentPage
    {
        /// <summary>
        /// Each page instance creates its own service object, which is used for the single rating
        /// post.
        /// </summary>
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        /// <summary>
        /// Holds the latest response list from the service. Only its first element is read.
        /// </summary>
        public List<ResultsModel> resReg;

        /// <summary>
        /// Order id from the constructor. It is parsed with long.Parse on submit, so a non-numeric
        /// value throws and is handled by the catch block.
        /// </summary>
        private string orderId = "";

        public OrderRate(string oid)
        {
            InitializeComponent();
            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;

            Content.IsEnabled = false;
            IsBusy = true;
            
            // The cart image name comes from the cart count; for example, NumItems 3 gives
            // "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";

            orderId = oid;
            // The label starts at zero, so submitting before any star is tapped sends OrderRate 0.
            lblRate.Text = pubClass.En2Fa("0");

            IsBusy = false;
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Rebuilds the toolbar from scratch: a logo at priority 1, a cart item labelled with the
        /// item count that opens ViewCart, and a spacer icon at priority 0.
        /// </summary>
        private void SetToolbarItems()
        {
            this.ToolbarItems.Clear();

            ToolbarItem logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };

            this.ToolbarItems.Add(logo);

            this.ToolbarItems.Add(new ToolbarItem(Belvotix.Mobile.Helpers.Settings.NumItems.ToString(), "b" + Belvotix.Mobile.Helpers.Settings.NumItems.ToString() + ".png", async () => {
                await Navigation.PushAsync(new ViewCart()); }, ToolbarItemOrder.Default, 0));

            ToolbarItem spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            };

            this.ToolbarItems.Add(spaceView);
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so this page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private async void btnOrderRate_Clicked(object sender, EventArgs e)
        {
      
            try
            {
                // The model is built before the busy flags are set. A parse failure or a null
                // description text throws here and goes to the catch block while the content is
                // still enabled.
                OrderRateModel ordersModel = new OrderRateModel
                {
                    Token = pubClass.GetToken.BaseApiToken,
                    OrderId = long.Parse(orderId.Trim()),
                    OrderRate = int.Parse(pubClass.Fa2En(lblRate.Text.Trim())),
                    RateDesc = tbDesc.Text.Trim()
                };

                Content.IsEnabled = false;
                IsBusy = true;

                // The UI is re-enabled right after the await, before the status is checked, so the
                // user can act again while the popups show.
                resReg = await _rendatiaServices.PostOrderRateAsync(ordersModel);

                IsBusy = false;
                Content.IsEnabled = true;

                // Only the first result is checked. An empty list throws and shows the generic
                // error. Codes 101 and 137 offer a retry and keep the page open. Status codes
                // other than 101, 137 and 138 show nothing.
                if (resReg[0].status == "101" || resReg[0].status == "137")
                {

                    var alertPage = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(alertPage);
                }

                if (resReg[0].status == "138")
                {

                    var alertPage = new MyAlertsForm("خطا:", resReg[0].Message, "ادامه", "error");
                    await PopupNavigation.Instance.PushAsync(alertPage);

                    // After the status 138 popup, the page is popped off the navigation stack.
                    await Navigation.PopAsync();
                }
            }
            catch
            {
                var alertPage = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(alertPage);

                // Restores the UI in case the exception came from the service call, after the
                // content was disabled.
                IsBusy = false;
                Content.IsEnabled = true;

            }
        }

        /// <summary>
        /// Every star handler follows the same reset-then-fill pattern. For example, tapping Three
        /// after Five leaves stars four and five outlined and sets the label to 3 in converted
        /// digits.
        /// </summary>
        private void starBlankOne_Tapped(object sender, EventArgs e)
        {
            starBlankOne.Source = "star_outline.png";
            starBlankTwo.Source = "star_outline.png";
            starBlankThree.Source = "star_outline.png";
            starBlankFour.Source = "star_outline.png";
            starBlankFive.Source = "star_outline.png";

            starBlankOne.Source = "star_selected.png";

            lblRate.Text = pubClass.En2Fa("1");
        }

        private void starBlankTwo_Tapped(object sender, EventArgs e)
        {
            starBlankOne.Source = "star_outline.png";
            starBlankTwo.Source = "star_outline.png";
            starBlankThree.Source = "star_outline.png";
            starBlankFour.Source = "star_outline.png";
            starBlankFive.Source = "star_outline.png";

            starBlankOne.Source = "star_selected.png";
            starBlankTwo.Source = "star_selected.png";

            lblRate.Text = pubClass.En2Fa("2");
        }

        private void starBlankThree_Tapped(object sender, EventArgs e)
        {
            starBlankOne.Source = "star_outline.png";
            starBlankTwo.Source = "star_outline.png";
            starBlankThree.Source = "star_outline.png";
            starBlankFour.Source = "star_outline.png";
            starBlankFive.Source = "star_outline.png";

            starBlankOne.Source = "star_selected.png";
            starBlankTwo.Source = "star_selected.png";
            starBlankThree.Source = "star_selected.png";

            lblRate.Text = pubClass.En2Fa("3");
        }

        private void starBlankFour_Tapped(object sender, EventArgs e)
        {
            starBlankOne.Source = "star_outline.png";
            starBlankTwo.Source = "star_outline.png";
            starBlankThree.Source = "star_outline.png";
            starBlankFour.Source = "star_outline.png";
            starBlankFive.Source = "star_outline.png";

            starBlankOne.Source = "star_selected.png";
            starBlankTwo.Source = "star_selected.png";
            starBlankThree.Source = "star_selected.png";
            starBlankFour.Source = "star_selected.png";

            lblRate.Text = pubClass.En2Fa("4");
        }

        private void starBlankFive_Tapped(object sender, EventArgs e)
        {
            starBlankOne.Source = "star_outline.png";
            starBlankTwo.Source = "star_outline.png";
            starBlankThree.Source = "star_outline.png";
            starBlankFour.Source = "star_outline.png";
            starBlankFive.Source = "star_outline.png";

            starBlankOne.Source = "star_selected.png";
            starBlankTwo.Source = "star_selected.png";
            starBlankThree.Source = "star_selected.png";
            starBlankFour.Source = "star_selected.png";
            starBlankFive.Source = "star_selected.png";

            lblRate.Text = pubClass.En2Fa("5");
        }
        
        /// <summary>
        /// Opens the cart page on top of this one. The back button is still blocked when the user
        /// returns.
        /// </summary>
        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
