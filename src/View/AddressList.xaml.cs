/*
 * Shows the signed-in member's saved addresses in a list and sends the user on to add or delete an
 * address or to open the cart. Addresses are fetched from the remote service each time the page
 * appears, and again whenever the App sends "OnCategoryCreated". Deleting passes the tapped row's
 * code to a confirmation popup, and adding goes to the map page. Each load disables the content
 * while it runs and enables it again afterwards.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressList : ContentPage
    {
        /// <summary>
        /// One service instance is shared by every load on this page.
        /// </summary>
        readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public List<AddressModel> addresses;
        public List<ResultsModel> resReg;

        public AddressList()
        {
            InitializeComponent();
            Settings.typePageAddAddress = "";

            // Each message from App runs LoadAddresses, so the list refreshes even when the page
            // does not reappear.
            MessagingCenter.Subscribe<App>(Application.Current, "OnCategoryCreated", (sender) =>
            {
                LoadAddresses();
            });

            this.BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;
            Content.IsEnabled = false;
            IsBusy = true;
            // The cart icon file is chosen by item count: with NumItems 3 the source becomes
            // "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            IsBusy = false;
            Content.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadAddresses();
        }

        /// <summary>
        /// Being async void, callers cannot await it, and each successful call replaces the list's
        /// ItemsSource with a fresh result.
        /// </summary>
        public async void LoadAddresses()
        {
            Content.IsEnabled = false;
            IsBusy = true;
            // With a blank MemberId no request is made, and the list keeps whatever items it
            // already showed.
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    addresses = await _rendatiaServices.GetAddressAsync(Settings.MemberId);
                    lstAddress.ItemsSource = addresses;
                }
                catch (Exception)
                {
                    // Any exception shows a generic error popup and leaves the previous list in
                    // place.
                    MyAlertsForm myAlerts = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(myAlerts);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }
            }
            // This runs after both success and failure, so the page is always re-enabled.
            IsBusy = false;
            Content.IsEnabled = true;
        }

        void SetToolbarItems()
        {
            // Clearing first keeps repeated calls from stacking duplicate toolbar items.
            this.ToolbarItems.Clear();
            ToolbarItem logo = new ToolbarItem() { Icon = pubClass.GetNameApp.BaseAppIcon, Priority = 1 };
            this.ToolbarItems.Add(logo);

            this.ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }, ToolbarItemOrder.Default, 0));
            ToolbarItem spaceView = new ToolbarItem() { Icon = "space64.png", Priority = 0 };
            this.ToolbarItems.Add(spaceView);
        }

        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            // The casts expect an Image whose parent StackLayout holds a Label named lblCode with
            // the address code; any other layout throws here.
            Label lblCode = ((StackLayout)((Image)sender).Parent).FindByName<Label>("lblCode");
            // A blank code shows an error popup instead of the delete confirmation.
            if (lblCode.Text.Trim().Length != 0)
            {
                MyAlertsDeleteAddress myAlerts = new MyAlertsDeleteAddress(lblCode.Text.Trim());
                await PopupNavigation.Instance.PushAsync(myAlerts);
            }
            else
            {
                MyAlertsForm myAlerts = new MyAlertsForm("خطا:", "هیچ آدرسی انتخاب نشده است!", "ادامه ...", "error");
                await PopupNavigation.Instance.PushAsync(myAlerts);
            }
        }

        async void btnAddAddress_Clicked(object sender, EventArgs e)
        {
            // The "list" marker is set before navigating so AddressAdd, reached through AddressMap,
            // can tell it was opened from this page; the constructor resets it to empty.
            Settings.typePageAddAddress = "list";
            await Navigation.PushAsync(new AddressMap());
        }

        async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }

    }

}
