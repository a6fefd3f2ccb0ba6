/*
 * Shows the member's shopping cart, lets the user delete an item or raise or lower its quantity,
 * and continues to the next page only when the shown total is not zero. Each time the page
 * appears, the cart is fetched from the service and fills the list and the total label. Each edit
 * is posted to the service. On a success status, the stored item count and cart image are updated
 * and the cart is reloaded. Content.IsEnabled and IsBusy are switched together around service
 * calls to block input while a call runs, and failures appear as popup alerts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Belvotix.Mobile;
using Belvotix.Mobile.Helpers;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewCart : ContentPage
    {
        /// <summary>
        /// Holds the last cart response. Only its first element is read, for the items and the
        /// total.
        /// </summary>
        public List<ViewCartModel> ViewCarts;
        public List<ReviewOrderModel> ReviewOrder;

        /// <summary>
        /// Holds the result of the last cart edit. Only the first element's status, message and
        /// cart count are read.
        /// </summary>
        public List<ResultsModel> resReg;

        readonly RendatiaServices _rendatiaServices = new RendatiaServices();

        public ViewCart()
        {
            InitializeComponent();
            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;

            Content.IsEnabled = false;
            IsBusy = true;

            // The cart image name comes from the stored item count, so 3 items gives "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";

            IsBusy = false;
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so that button does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Not awaited, so the page shows at once and the list and total fill in when the call
            // completes.
            LoadViewCart();
        }

        /// <summary>
        /// Clears first so that repeated calls do not stack duplicate items. The cart icon uses the
        /// same "b" + count + ".png" naming as imgCart.
        /// </summary>
        void SetToolbarItems()
        {
            ToolbarItems.Clear();
            var logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };
            ToolbarItems.Add(logo);

            var cart = new ToolbarItem
            {
                Icon = "b" + Settings.NumItems.ToString() + ".png",
                Priority = 0
            };
            ToolbarItems.Add(cart);

            var spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            };
            ToolbarItems.Add(spaceView);
        }


        /// <summary>
        /// With a blank or whitespace-only MemberId no request is made and the page is only
        /// re-enabled. On any failure an alert is shown and input is re-enabled before returning.
        /// </summary>
        public async Task LoadViewCart()
        {
            Content.IsEnabled = false;
            IsBusy = true;

            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    ViewCarts = await _rendatiaServices.GetViewCartAsync(Settings.MemberId);

                    // An empty response list throws here and lands in the catch, showing the
                    // generic error.
                    lvViewCard.ItemsSource = ViewCarts[0].Items;

                    lblTotalAmount.Text = pubClass.En2Fa(ViewCarts[0].TotalAmount);
                }
                catch (Exception exc)
                {
                    MyAlertsForm myAlert = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(myAlert, true);

                    IsBusy = false;
                    Content.IsEnabled = true;

                    return;
                }
            }

            IsBusy = false;
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Sets the total and the stored item count from the first review-order entry. A CartCount
        /// that is not an integer throws into the catch like a failed request.
        /// </summary>
        public async void LoadReviewOrder()
        {
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    ReviewOrder = await _rendatiaServices.GetReviewOrderAsync(Settings.MemberId);

                    lblTotalAmount.Text = pubClass.En2Fa(ReviewOrder[0].TotalAmount);

                    Settings.NumItems = int.Parse(ReviewOrder[0].CartCount);
                }
                catch (Exception exc)
                {
                    MyAlertsForm myAlert = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(myAlert, true);

                    IsBusy = false;
                    Content.IsEnabled = true;

                    return;
                }
            }
        }

        void btnDelete_Clicked(object sender, EventArgs e)
        {
            // Each handler expects the tapped Image to sit directly in a StackLayout that also
            // holds labels named lblCode and lblNums. Any other layout makes a cast or a lookup
            // fail.
            var StackLayout = (StackLayout)((Image)sender).Parent;

            var lblCode = (Label)StackLayout.FindByName("lblCode");

            var lblNums = (Label)StackLayout.FindByName("lblNums");

            // The kind strings "delitem", "plus" and "minus" are sent as the update Type.
            EditCart(lblCode.Text.Trim(), "delitem", lblNums.Text.Trim());
        }


        void btnAdd_Clicked(object sender, EventArgs e)
        {
            var StackLayout = (StackLayout)((Image)sender).Parent;

            var lblCode = (Label)StackLayout.FindByName("lblCode");

            var lblNums = (Label)StackLayout.FindByName("lblNums");

            EditCart(lblCode.Text.Trim(), "plus", lblNums.Text.Trim());
        }

        void btnRemove_Clicked(object sender, EventArgs e)
        {
            var StackLayout = (StackLayout)((Image)sender).Parent;

            var lblCode = (Label)StackLayout.FindByName("lblCode");

            var lblNums = (Label)StackLayout.FindByName("lblNums");

            EditCart(lblCode.Text.Trim(), "minus", lblNums.Text.Trim());
        }

        /// <summary>
        /// Both MemberId and itemId are parsed inside the try, so a non-numeric value shows the
        /// generic error alert instead of crashing. An empty item id or kind skips the request and
        /// shows a "nothing selected" alert.
        /// </summary>
        async void EditCart(string itemId, string kind, string num)
        {
            if (itemId.Trim().Length != 0 && kind.Trim().Length != 0)
            {
                try
                {
                    var editCart = new UpdateCartModel
                    {
                        Token = pubClass.GetToken.BaseApiToken,

                        MemId = long.Parse(Settings.MemberId.Trim()),

                        ItemId = int.Parse(itemId.Trim()),

                        Type = kind
                    };
                    Content.IsEnabled = false;
                    IsBusy = true;

                    resReg = await _rendatiaServices.PostUpdateCartAsync(editCart);

                    IsBusy = false;
                    Content.IsEnabled = true;

                    // Statuses 101 and 121 show the server's own message. 120 is the success path,
                    // and any other status leaves the page unchanged.
                    if (resReg[0].status == "101" || resReg[0].status == "121")
                    {
                        MyAlertsForm myAlert = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(myAlert, true);
                    }


                    if (resReg[0].status == "120")
                    {
                        Content.IsEnabled = false;
                        IsBusy = true;

                        // For example, CartCount 4 stores 4 and sets the image to "b4.png",
                        // keeping it in step with the reloaded list.
                        Settings.NumItems = resReg[0].CartCount;
                        imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";

                        // The reload is awaited, so the busy flags below are cleared only once the
                        // list and the total have been reloaded.
                        await LoadViewCart();

                        IsBusy = false;
                        Content.IsEnabled = true;
                    }
                }
                catch (Exception exc)
                {
                    MyAlertsForm myAlert = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(myAlert, true);

                    IsBusy = false;
                    Content.IsEnabled = true;

                    return;
                }
            }
            else
            {
                MyAlertsForm myAlert = new MyAlertsForm("خطا:", "هیچ خدماتی انتخاب نشده است!", "ادامه ...", "error");
                await PopupNavigation.Instance.PushAsync(myAlert, true);
            }
        }

        async void btnNextLevel_Clicked(object sender, EventArgs e)
        {
            // Strips the "تومان" suffix and the commas, converts the digits with Fa2En and parses
            // the result as a long. Only a non-zero total moves on, and empty text shows the
            // empty-cart alert.
            if ((lblTotalAmount.Text ?? "").Trim().Length != 0 && long.Parse(pubClass.Fa2En(lblTotalAmount.Text.Replace("تومان", "").Trim().Replace(",", ""))) != 0)
            {
                await Navigation.PushAsync(new SourceLocation());
            }
            else
            {
                MyAlertsForm myAlert = new MyAlertsForm("خطا:", "سبد خرید شما خالی است!", "ادامه ...", "error");
                await PopupNavigation.Instance.PushAsync(myAlert, true);
            }
        }

        async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            // Pushes a fresh ViewCart, which loads the cart again when it appears.
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
