/*
 * Shows a page where a signed-in member picks a pickup address, a delivery day and a time slot.
 * The constructor starts two async loads that fill the address and day pickers from
 * RendatiaServices. Choosing a day fills the time picker from that day's slots. The next button
 * stores the three choices in Helpers.Settings and opens DestinationLocation with a date-time
 * label built from them.
 */
using Belvotix.Mobile.Class;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvotix.Mobile.Models;
using System.Net.NetworkInformation;
using Rg.Plugins.Popup.Services;
using Belvotix.Mobile.Services;
using static Belvotix.Mobile.Models.MessageModel;
using System.Net.Http;
using Belvotix.Mobile.Helpers;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourceLocation : ContentPage
    {
        public List<AddressModel> addresses;
        public List<SourceDeliveryModel> sDay;
        readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public SourceLocation()
        {
            this.InitializeComponent();
            // Cleared on entry; btnAddAddress_Clicked sets it to "source" before opening
            // AddressMap.
            Helpers.Settings.typePageAddAddress = "";
            this.BindingContext = this;
            IsBusy = false;
            this.Content.IsEnabled = true;
            this.Content.IsEnabled = false;
            IsBusy = true;

            // The cart icon file name carries the item count, so 3 items gives "b3.png".
            imgCart.Source = "b" + Helpers.Settings.NumItems.ToString() + ".png";
            ddlDeliveryTime.IsVisible = false;
            // Both loaders are async void and are not awaited, so the lines after them run before
            // the pickers are filled.
            LoadAddresses();
            LoadSourceDeliveryDay();
            IsBusy = false;
            this.Content.IsEnabled = true;
        }
        /// <summary>
        /// Builds three toolbar items: the app logo, a cart item labelled and iconed with the item
        /// count that opens ViewCart, and a spacer icon.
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
            ToolbarItems.Add(new ToolbarItem(Helpers.Settings.NumItems.ToString(), "b" + Helpers.Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }, ToolbarItemOrder.Default, 0));
            var spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            };
            ToolbarItems.Add(spaceView);
        }
        #region Back Messages
        /// <summary>
        /// Returning true cancels the hardware back button, so the user leaves this page only
        /// through its own navigation.
        /// </summary>
        protected override bool OnBackButtonPressed() //prevent navigate
        {
            return true; //return true to prevent navigate back
        }
        #endregion

        #region Access Member Services
        /// <summary>
        /// Runs only when MemberId is not blank after trimming. On a failed call it shows an error
        /// popup and re-enables the page content.
        /// </summary>
        public async void LoadAddresses()
        {
            if (Belvotix.Mobile.Helpers.Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    addresses = await _rendatiaServices.GetAddressAsync(Belvotix.Mobile.Helpers.Settings.MemberId);
                    ddlAddress.ItemsSource = addresses;
                }
                catch
                {
                    MyAlertsForm page = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(page);
                    IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// The list kept in sDay is read again by index when a day is picked, so it must stay in
        /// the same order as the day picker's items.
        /// </summary>
        public async void LoadSourceDeliveryDay()
        {
            if (Belvotix.Mobile.Helpers.Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    sDay = await _rendatiaServices.GetSourceDeliveryAsync();
                    ddlDeliveryDay.ItemsSource = sDay;
                }
                catch
                {
                    MyAlertsForm page = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(page);
                    IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
        }
        #endregion

        #region Loctaion Area
        private async void btnAddAddress_Clicked(object sender, EventArgs e)
        {
            Belvotix.Mobile.Helpers.Settings.typePageAddAddress = "source";
            await Navigation.PushAsync(new AddressMap());
        }


        /// <summary>
        /// Shows the time picker and fills it with the slots of the picked day. It looks the day up
        /// in sDay at the picker's index.
        /// </summary>
        private void ddlDeliveryDay_SelectedIndexChanged(object sender, EventArgs e)
        {
            ddlDeliveryTime.IsVisible = true;
            string selectedDate = (ddlDeliveryDay.SelectedItem as SourceDeliveryModel).EnDate.ToString();
            ddlDeliveryTime.ItemsSource = sDay[ddlDeliveryDay.SelectedIndex].sTime;

        }
        #endregion

        #region Next Level
        private async void btnNextLevel_Clicked(object sender, EventArgs e)
        {
            // An index of -1 means nothing is chosen. All three pickers must have a choice, or the
            // else branch shows an error popup.
            if (ddlDeliveryDay.SelectedIndex != -1 && ddlDeliveryTime.SelectedIndex != -1 && ddlAddress.SelectedIndex != -1)
            {
                AddressModel adDs = ddlAddress.SelectedItem as AddressModel;
                SourceDeliveryModel svDs = ddlDeliveryDay.SelectedItem as SourceDeliveryModel;
                SourceTime stDs= ddlDeliveryTime.SelectedItem as SourceTime;


                // These settings keep the pickup choice after this page is left behind.
                Helpers.Settings.SrcAddId = adDs.LId;
                Helpers.Settings.SrcAddress = adDs.Address;
                Helpers.Settings.SrcDate = svDs.EnDate;
                Helpers.Settings.SrcTime = stDs.hTime;


                // Slashes become dashes and the time is cut to its first five characters with
                // colons as dashes, so "Y/M/D" and "HH:MM:SS" give "Y-M-D HH-MM". hTime must be at
                // least five characters long, or Substring throws.
                await Navigation.PushAsync(new DestinationLocation(svDs.EnDate.Replace("/", "-") + " " + stDs.hTime.Substring(0, 5).Replace(":", "-")));
            }
            else
            {
                MyAlertsForm page = new MyAlertsForm("خطا:", "آدرس و تاریخ و ساعت دریافت اقلام باید انتخاب شوند", "انتخاب ...", "error");
                await PopupNavigation.Instance.PushAsync(page);
            }
        }
        #endregion

        /// <summary>
        /// Opens the cart page, the same target as the cart toolbar item.
        /// </summary>
        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
