/*
 * Lets a member pick a delivery address, day and time slot, then saves the choice in Settings and
 * opens order review. The constructor starts two async loads that fill the address and day pickers
 * from RendatiaServices. Days are fetched for the date passed in and kept in dDay, so choosing a
 * day can fill the time picker with that day's dTime entries. The time picker stays hidden until a
 * day is chosen. The next-level button writes the Dst settings only when all three pickers have a
 * selection.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestinationLocation : ContentPage
    {
        public List<AddressModel> addresses;
        /// <summary>
        /// Days returned for sDate, in the same order as ddlDestinationDay's items, so a picker
        /// index maps straight into this list.
        /// </summary>
        public List<DestinationDeliveryModel> dDay;

        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();

        string sDate = "";

        public DestinationLocation(string dat)
        {
            InitializeComponent();
            // Cleared on entry; btnAddAddress_Clicked sets it to "destination" just before opening
            // AddressMap.
            Settings.typePageAddAddress = "";
            this.sDate = dat;
            BindingContext = this;
            this.IsBusy = false;
            this.Content.IsEnabled = true;
            this.Content.IsEnabled = false;
            this.IsBusy = true;
            // Cart image name is built from the item count, e.g. 3 items gives "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            ddlDestinationTime.IsVisible = false;
            LoadAddresses();
            LoadSourceDestinationDay();
            this.IsBusy = false;
            this.Content.IsEnabled = true;
        }

        private void SetToolbarItems()
        {
            this.ToolbarItems.Clear();
            var logo = new ToolbarItem { Icon = pubClass.GetNameApp.BaseAppIcon, Priority = 1 };
            this.ToolbarItems.Add(logo);
            this.ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await this.Navigation.PushAsync(new ViewCart());
            }, ToolbarItemOrder.Default, 0));
            var spaceView = new ToolbarItem { Icon = "space64.png", Priority = 0 };
            this.ToolbarItems.Add(spaceView);
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public async void LoadAddresses()
        {
            // When the member id is empty or only whitespace, nothing is requested and the picker
            // keeps no items.
            if (Settings.MemberId.Trim().Length > 0)
            {
                try
                {
                    addresses = await _rendatiaServices.GetAddressAsync(Settings.MemberId);
                    ddlAddress.ItemsSource = addresses;
                }
                catch
                {
                    // Any exception from the request shows a generic error popup and re-enables
                    // the page content.
                    MyAlertsForm popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(popup);
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
        }

        public async void LoadSourceDestinationDay()
        {
            // Same member check as LoadAddresses, although the request itself only uses sDate.
            if (Settings.MemberId.Trim().Length > 0)
            {
                try
                {
                    dDay = await _rendatiaServices.GetDestinationDeliveryAsync(sDate);
                    ddlDestinationDay.ItemsSource = dDay;
                }
                catch
                {
                    MyAlertsForm popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(popup);
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
        }
        
        private void ddlDestinationDay_SelectedIndexChanged(object sender, EventArgs e)
        {
            ddlDestinationTime.IsVisible = true;
            // SelectedIndex indexes dDay directly, e.g. picking the second day shows dDay[1].dTime
            // as the time slots.
            ddlDestinationTime.ItemsSource = dDay[ddlDestinationDay.SelectedIndex].dTime;
        }

        private async void btnAddAddress_Clicked(object sender, EventArgs e)
        {
            Settings.typePageAddAddress = "destination";
            await Navigation.PushAsync(new AddressMap());
        }

        private async void btnNextLevel_Clicked(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 means that picker has no selection; all three must be chosen
            // before continuing.
            if (ddlAddress.SelectedIndex != -1 && ddlDestinationDay.SelectedIndex != -1 && ddlDestinationTime.SelectedIndex != -1)
            {
                AddressModel adrs = ddlAddress.SelectedItem as AddressModel;
                DestinationDeliveryModel dst = ddlDestinationDay.SelectedItem as DestinationDeliveryModel;
                DestinationTime tim = ddlDestinationTime.SelectedItem as DestinationTime;                

                // These Settings values carry the chosen address id, address text, date and hour
                // on to ReviewOrder and later pages.
                Settings.DstAddId = adrs.LId;
                Settings.DstAddress = adrs.Address;
                Settings.DstDate = dst.EnDate; 
                Settings.DstTime = tim.hTime;

                await Navigation.PushAsync(new ReviewOrder());
            }
            else
            {
                MyAlertsForm popup = new MyAlertsForm("خطا:", "آدرس و تاریخ و ساعت دریافت اقلام باید انتخاب شوند", "انتخاب ...", "error");
                await PopupNavigation.Instance.PushAsync(popup);
            }
        }

        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ViewCart());
        }
    }
}
