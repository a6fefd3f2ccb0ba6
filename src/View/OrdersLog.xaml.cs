/*
 * Shows the signed-in member's order history in pages fetched from RendatiaServices, and lets the
 * user open an order's details or rate it. The field p holds the start index of the newest page
 * loaded. The older-orders button advances p by 10, and OnAppearing reloads every page up to it.
 * Settings.OrderPosition carries an order code across navigation: the rating tap stores it, and
 * loading page p scrolls to that row and clears it. Detail taps find named controls in the tapped
 * row's StackLayout and fill its nested ListView.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrdersLog : ContentPage
    {
        public List<OrdersLogModel> ordersLogs;
        public List<OrderDetailModel> orderDetails;

        readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        ObservableCollection<OrdersLogs> Items = new ObservableCollection<OrdersLogs>();

        /// <summary>
        /// Start index of the newest page loaded, always 1 plus a multiple of 10 as changed here.
        /// </summary>
        int p = 1;

        public OrdersLog()
        {
            InitializeComponent();

            BindingContext = this;
            IsBusy = false;
            this.Content.IsEnabled = true;

            this.Content.IsEnabled = false;
            IsBusy = true;

            // Cleared so that the first load has no stored order to scroll to.
            Settings.OrderPosition = "";

            btnOldOrder.IsVisible = false;

            // The cart image name is built from the item count; for example, 3 items gives
            // "b3.png".
            imgCart.Source = "b" + Settings.NumItems + ".png";

            IsBusy = false;
            this.Content.IsEnabled = true;
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // p is the start index of the last page loaded, stepping by 10 from 1, so this reloads
            // every page already shown, for example 1, 11 and 21 when p is 21. Each load is
            // awaited before the next starts, so the rows are added in page order.
            for (int i = 1; i <= p; i += 10)
            {
                await LoadMoreOrdersLogs(i);
            }
        }


        /// <summary>
        /// Rebuilds the toolbar from scratch: an app logo, a cart item labelled with the item count
        /// that opens ViewCart, and a spacer icon.
        /// </summary>
        private void SetToolbarItems()
        {
            this.ToolbarItems.Clear();

            ToolbarItem logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1,
            };
            this.ToolbarItems.Add(logo);

            this.ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }));

            ToolbarItem spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0,
            };
            this.ToolbarItems.Add(spaceView);

        }


        public async Task LoadMoreOrdersLogs(int startPage)
        {
            //prevent user from click again.
            this.Content.IsEnabled = false;
            IsBusy = true;

            // Page 1 starts a fresh list, so a full reload from OnAppearing doesn't duplicate
            // rows.
            if (startPage == 1) { Items.Clear(); }

            // With an empty member id nothing is fetched, and only the busy state is reset below.
            if (Settings.MemberId.Trim().Length > 0)
            {
                try
                {
                    ordersLogs = await _rendatiaServices.GetOrdersLogAsync(Settings.MemberId, startPage.ToString());

                    // Only the first element of the returned list is read, both for its rows and
                    // for its IsEnd flag.
                    foreach (OrdersLogs g in ordersLogs[0].Logs)
                    {
                        Items.Add(g);
                    }
                    lstOrders.ItemsSource = Items;

                    // IsEnd is a string and is compared to "true" exactly; any other value keeps
                    // the older-orders button visible.
                    if (ordersLogs[0].IsEnd == "true")
                    {
                        btnOldOrder.IsVisible = false;
                    }
                    else
                    {
                        btnOldOrder.IsVisible = true;
                    }
                }
                catch
                {
                    // An older page that was not loaded steps the counter back and shows the
                    // button again to retry it.
                    if (startPage == p && p > 1)
                    {
                        p -= 10;
                        btnOldOrder.IsVisible = true;
                    }

                    var popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(popup);

                    IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }


            IsBusy = false;
            this.Content.IsEnabled = true;




            // The scroll waits for the page equal to p, so during a multi-page reload it runs only
            // once every page is in Items.
            if (startPage == p && Settings.OrderPosition.Trim().Length > 0)
            {
                // The stored code is trimmed, lowercased and stripped of "bro-" before being
                // matched with Contains; if several rows match, the last one is used.
                var tmpItem = Items.Where(dg => dg.OrderId.Contains(Settings.OrderPosition.Trim().ToLower().Replace("bro-", ""))).LastOrDefault();
                if (tmpItem != null)
                {
                    lstOrders.ScrollTo(tmpItem, ScrollToPosition.Center, false);
                }
                Settings.OrderPosition = "";
                
            }
        }



        private void btnAddAddress_Clicked(object sender, EventArgs e)
        {
        }




        /// <summary>
        /// Fetches one order's lines into the given nested ListView and sizes it to fit.
        /// orderDetails is nulled first so a failed fetch leaves no stale lines in the field.
        /// </summary>
        public async void LoadOrderDetails(string oid, ListView lst)
        {
            //prevent user from click again.
            this.Content.IsEnabled = false;
            IsBusy = true;

            try
            {
                orderDetails = null;

                if (Settings.MemberId.Trim().Length > 0)
                {
                    orderDetails = await _rendatiaServices.GetOrderDetailAsync(oid);
                    lst.IsVisible = true;
                    lst.ItemsSource = orderDetails;
                    // Each line gets 125 units plus 30 in total; for example, 3 lines gives 3 *
                    // 125 + 30 = 405.
                    lst.HeightRequest = orderDetails.Count * 125 + 30;
                }
            }
            catch
            {
                var popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(popup);

                IsBusy = false;
                this.Content.IsEnabled = true;
            }

            IsBusy = false;
            this.Content.IsEnabled = true;

        }


        private async void btnOrderDetail_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a Label whose parent StackLayout holds controls named lblCode
                // and lstOrderDetails. A failed cast or lookup goes to the catch below.
                StackLayout layout = (StackLayout)((Label)sender).Parent;
                Label lblCode = (Label)layout.FindByName("lblCode");
                ListView lstDetail = (ListView)layout.FindByName("lstOrderDetails");

                // The order code is passed lowercased and without its "bro-" prefix, the same way
                // as for the scroll match and OrderRate.
                LoadOrderDetails(lblCode.Text.Trim().ToLower().Replace("bro-", ""), lstDetail);
            }
            catch
            {
                var popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(popup);

                IsBusy = false;
                this.Content.IsEnabled = true;
            }

        }


        private void btnOldOrder_Clicked(object sender, EventArgs e)
        {

            btnOldOrder.IsVisible = false;
            this.Content.IsEnabled = false;
            IsBusy = true;

            // Moves p to the next page's start index, for example from 11 to 21, before that page
            // is requested.
            p += 10;
            LoadMoreOrdersLogs(p);

            IsBusy = false;
            this.Content.IsEnabled = true;
        }



        private async void btnOrderRate_Tapped(object sender, EventArgs e)
        {
            StackLayout layout = (StackLayout)((Image)sender).Parent;
            Label lblIsRate = (Label)layout.FindByName("lblIsRate");
            Label lblOid = (Label)layout.FindByName("lblCode");

            // The code is stored even when the order can't be rated, so the next load of page p
            // scrolls to this row.
            Settings.OrderPosition = lblOid.Text;
            if (lblIsRate.Text.Trim().ToLower() == "true")
                await Navigation.PushAsync(new OrderRate(lblOid.Text.Trim().ToLower().Replace("bro-", "")));
        }

        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
